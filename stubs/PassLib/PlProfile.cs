// Stand-in for the host automation library's settings profile: the file that later profile reads and writes use.
namespace PassLib
{
    public static class PlProfile
    {
        public enum ProfileType
        {
            eSystemProfile,
        }

        public static string ProfileName { get; private set; }
        public static ProfileType Type { get; private set; }

        public static void SetProfileName(string name, ProfileType type)
        {
            ProfileName = name;
            Type = type;
        }
    }
}
