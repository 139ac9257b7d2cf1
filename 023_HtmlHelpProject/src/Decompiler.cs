/*
 * Opens a CompoundStorage on the .chm file with the target folder, saves it, disposes it, returns
 * true.
 */
namespace HtmlHelpProject
{
	public class Decompiler
	{
		public static bool Decompile(string chmfile, string targetfolder)
		{
            using( CompoundStorage rootstorage=new CompoundStorage(chmfile, targetfolder))
            {
                rootstorage.Save();
            }
			return true;
		}
	}
}
