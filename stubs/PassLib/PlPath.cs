// Stand-in for the host automation library's path helpers (PassLib.PlPath), written from its callers.
namespace PassLib
{
    public static partial class PlPath
    {
        /// <summary>The path taken relative to the folder; an absolute path stays as it is.</summary>
        public static string MakeAbsolutePath(string folder, string path)
        {
            return IsAbsolutePath(path) ? path : System.IO.Path.GetFullPath(System.IO.Path.Combine(folder, path));
        }

        public static bool IsAbsolutePath(string path)
        {
            return !string.IsNullOrEmpty(path) && System.IO.Path.IsPathRooted(path);
        }

        /// <summary>The path of the file relative to the folder, or the file's full path when it lies outside.</summary>
        public static string GetRelativePath(string folder, string file)
        {
            string root = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string full = System.IO.Path.GetFullPath(file);
            return full.StartsWith(root, System.StringComparison.OrdinalIgnoreCase) ? full.Substring(root.Length) : full;
        }
    }
}
