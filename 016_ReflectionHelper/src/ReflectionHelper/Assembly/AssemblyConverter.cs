/*
 * Rewrites a 64-bit (AMD64) assembly as a 32-bit (I386) copy and returns the path the caller
 * should use. Convert64AssemblyTo32 reads the module with a resolver backed by the shared
 * DotNetAssemblyManager.Definitions. Any other architecture gets the input path back unchanged.
 * The static TempFolder is shared by all instances, so SetTempFolder has to run before any
 * conversion whose output should land outside the source directory.
 */
using DotNetCoreSupport.Common;
using Mono.Cecil;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace ReflectionHelper.Assembly
{
   public class AssemblyConverter
   {
      static string TempFolder;

      public static void SetTempFolder(string folder)
      {
         TempFolder = folder;
      }

      public string Convert64AssemblyTo32(string fileName)
      {
         var parameters = new ReaderParameters
         {
            AssemblyResolver = new AssemblyResolverHelper(DotNetAssemblyManager.Definitions) // needed for "System.Envrionment"
         };
         var module = ModuleDefinition.ReadModule(fileName, parameters);

         // This flag is captured before the attributes are overwritten below. It is set when bit
         // value 16 or the ILLibrary flag is present.
         bool wasPe32Plus =
            ((int)module.Attributes & 16) == 16 ||
            (module.Attributes & ModuleAttributes.ILLibrary) == ModuleAttributes.ILLibrary;

         bool convertArchitecture = (module.Architecture == TargetArchitecture.AMD64);
         string msg = string.Format("{0} ({1}, {2})", fileName, module.Architecture.ToString(), module.Attributes.ToString());

         if (!convertArchitecture)
         {
            DotNetLog.Info("Convert64AssemblyTo32", string.Format("{0} ok", msg));
            return fileName;
         }

         string newFileName = GetNewFileName(fileName);

         module.Architecture = TargetArchitecture.I386;
         if (wasPe32Plus)
         {
            // The whole flag set is replaced by ILOnly, not just the checked bits.
            module.Attributes = ModuleAttributes.ILOnly;
         }

         module.Write(newFileName);

         DotNetLog.Info("Convert64AssemblyTo32", string.Format("{0} => {1}", msg, newFileName));
         return newFileName;
      }

      string GetNewFileName(string fileName)
      {
         // Example: "bin\a.dll" with no TempFolder yields "bin\32\a.dll", and with TempFolder
         // "tmp" it yields "tmp\32\a.dll". Inputs with the same file name from different folders
         // therefore share one target.
         string newFileDir = Path.Combine(string.IsNullOrEmpty(TempFolder) ? Path.GetDirectoryName(fileName) : TempFolder, "32");
         Directory.CreateDirectory(newFileDir);
         return Path.Combine(newFileDir, Path.GetFileName(fileName));
      }
   }
}
