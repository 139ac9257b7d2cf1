// Stand-in for the host's target file helper (ModTargetFile): a target file is written to a temporary file
// first, and Finish puts it in place of the target.
namespace Pass.AddIn.Core
{
    public class ModTargetFile
    {
        public ModTargetFile(string targetFile)
        {
            TargetFileName = targetFile;
            TempFileName = targetFile + ".tmp";
        }

        public string TargetFileName { get; }
        public string TempFileName { get; }

        public void Finish()
        {
            if (!System.IO.File.Exists(TempFileName))
                return;
            System.IO.File.Copy(TempFileName, TargetFileName, true);
            System.IO.File.Delete(TempFileName);
        }
    }
}
