// Stand-in for the host automation library's settings profile (PassLib.PlProfile): the profile file that
// the add-in's settings go to, as set by its callers.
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

        public static string ProfileName { get; private set; }
        public static ProfileType Type { get; private set; }

        public static void SetProfileName(string name, ProfileType type)
        {
            ProfileName = name;
            Type = type;
        }

        /// <summary>The profile file, of the type last set.</summary>
        public static void SetProfileName(string name)
        {
            ProfileName = name;
        }
    }
}
