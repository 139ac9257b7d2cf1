// Stand-in for the Windows management service (WMI) as reached through System.Management, whose
// searcher Mono does not implement. Answers the two WMI classes 044 asks for from this machine:
// Win32_Processor (Name) from /proc/cpuinfo, Win32_OperatingSystem (Caption) from /etc/os-release.
// Any other class, or a missing file, gives an empty result, as a WMI without that class would.
namespace System.Management
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var wmiClass = Regex.Match(this.queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
            var items = new List<ManagementObject>();
            if (wmiClass.Equals("Win32_Processor", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var name in ReadValues("/proc/cpuinfo", ':', "model name").Distinct())
                {
                    items.Add(new ManagementObject("Name", name));
                }
            }
            else if (wmiClass.Equals("Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var caption in ReadValues("/etc/os-release", '=', "PRETTY_NAME").Take(1))
                {
                    items.Add(new ManagementObject("Caption", caption.Trim('"')));
                }
            }

            return new ManagementObjectCollection(items);
        }

        private static IEnumerable<string> ReadValues(string path, char separator, string key)
        {
            if (!File.Exists(path))
            {
                return Enumerable.Empty<string>();
            }

            return File.ReadAllLines(path)
                .Select(line => line.Split(new[] { separator }, 2))
                .Where(parts => parts.Length == 2 && parts[0].Trim() == key)
                .Select(parts => parts[1].Trim());
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(string propertyName, object value)
        {
            this.properties[propertyName] = value;
        }

        public object GetPropertyValue(string propertyName)
        {
            object value;
            this.properties.TryGetValue(propertyName, out value);
            return value;
        }
    }
}
