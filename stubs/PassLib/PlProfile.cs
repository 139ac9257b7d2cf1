// Stand-in for the host automation library's PlProfile: the settings profile an add-in points at a file, read
// and written as "section/key=value" lines.
using System.Collections.Generic;
using System.IO;

namespace PassLib
{
    public static class PlProfile
    {
        public enum ProfileType
        {
            ptPassolo = 0,
            PtBinary = 1,
        }

        static string _file;
        static readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public static void SetProfileName(string file, ProfileType type)
        {
            _file = file;
            _values.Clear();
            if (!File.Exists(file))
                return;
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    _values[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
        }

        public static int GetInt(string section, string key)
        {
            string value;
            int result;
            return _values.TryGetValue(section + "/" + key, out value) && int.TryParse(value, out result) ? result : 0;
        }
    }
}
