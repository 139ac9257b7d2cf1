// Stand-in for the host automation library's profile (PassLib.PlProfile): where add-ins keep their settings.
namespace PassLib
{
    public static class PlProfile
    {
        public enum ProfileType
        {
            PLP_REGISTRY_FILE = 1,
            eSystemProfile = 2,
        }

        /// <summary>The settings file the profile reads and writes, and its kind.</summary>
        public static string ProfileName { get; private set; }
        public static ProfileType Type { get; private set; }

        public static void SetProfileName(string name, ProfileType type)
        {
            ProfileName = name;
            Type = type;
        }
    }
}
