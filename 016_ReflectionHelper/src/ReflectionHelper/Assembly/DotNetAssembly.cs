using DotNetCoreSupport.Common;
using Mono.Cecil;

namespace ReflectionHelper.Assembly
{
   /// <summary>
   /// DotNetAssembly represents an assembly (back then only CoreLib) for .net related tasks and can be used by WPF interface (except project assemblies like .net 2 or 3.5) and other library internal assemblies.
   /// </summary>
   public class DotNetAssembly : IDotNetAssembly
   {
      public string AssemblyPath
      {
         get;
         set;
      }

      public bool IsSystem
      {
         get;
         private set;
      }

      public AssemblyDefinition AssemblyDefinition;
      /// <summary>
      /// Lets callers avoid repeating a load that was already tried.
      /// </summary>
      internal bool LoadAttempt = false;

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="assemblyPath"></param>
      /// <param name="isSystem"></param>
      public DotNetAssembly(string assemblyPath, bool isSystem, string error = null)
      {
         AssemblyPath = assemblyPath;
         IsSystem = isSystem;

         Error = error;
      }

      public string Error
      {
         get;
         set;
      }
      /// <summary>
      /// An empty error string counts as no error.
      /// </summary>
      public bool IsError()
      {
         return !string.IsNullOrEmpty(Error);
      }
   }
}
