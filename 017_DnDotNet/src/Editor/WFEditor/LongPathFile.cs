using System.IO;

namespace DnDotNet.Editor.WFEditor
{
	/// <summary>File access for paths longer than MAX_PATH: on Windows the path gets the \\?\ prefix.</summary>
	internal static class LongPathFile
	{
		private static string LongPath(string path)
		{
			if (Path.DirectorySeparatorChar == '\\' && path.Length >= 260 && !path.StartsWith(@"\\?\"))
				return @"\\?\" + Path.GetFullPath(path);
			return path;
		}

		internal static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share)
		{
			return new FileStream(LongPath(path), mode, access, share);
		}

		internal static void DeleteFile(string path)
		{
			File.Delete(LongPath(path));
		}
	}
}
