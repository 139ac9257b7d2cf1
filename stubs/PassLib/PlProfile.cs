// Stand-in for the host automation library's settings profile (PassLib.PlProfile): the profile file an add-in's
// settings go to, as set by its callers, read as "section/key=value" lines.
using System.Collections.Generic;
using System.IO;

namespace PassLib
{
    public static partial class PlProfile
    {
        /// <summary>Every kind of profile a caller names (one style per part; no mapping known).</summary>
        public enum ProfileType
        {
            AppData,
            INI,
            Key,
            Machine,
            PLP_REGISTRY_FILE,
            PtBinary,
            User,
            eSystemProfile,
            ptGlobalWorkgroup,
            ptPassolo,
        }

        static readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public static string ProfileName { get; private set; }
        public static ProfileType Type { get; private set; }

        public static void SetProfileName(string name, ProfileType type)
        {
            ProfileName = name;
            Type = type;
            _values.Clear();
            if (!File.Exists(name))
                return;
            foreach (string line in File.ReadAllLines(name))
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
