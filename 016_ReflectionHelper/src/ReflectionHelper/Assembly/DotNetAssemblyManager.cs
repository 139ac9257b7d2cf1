using DotNetCoreSupport.Common;
using Mono.Cecil;
using System;
using System.Linq;

namespace ReflectionHelper.Assembly
{
   /// <summary>
   /// Handles filenames (from loader) and file paths (from <class>AssemblyDefinitionManager</class>) of loaded assemblies. Define virtual methodes so a .net core wrapper can create it with other inheritance to IDotNetAssemblyManager of <namespace>DotNetCoreSupport.Common</namespace>
   /// </summary>
   public class DotNetAssemblyManager : IDotNetAssemblyManager
   {
      /// <summary>
      /// Static instance of the AssemblyDefinitionManager that contains all loaded definitions
      /// </summary>
      public static AssemblyDefinitionManager Definitions { get; } = new AssemblyDefinitionManager();
      static AssemblyConverter Converter;
      internal static DotNetErrors Errors;

      public static IDotNetXAssemblyLoader Loader
      {
         get;
         private set;
      }

      public static IDotNetAssemblyManager Instance = new DotNetAssemblyManager();

      /// <summary>
      /// Getter method for Loader of XSettings up to access to IDotNetAssemblyManager
      /// </summary>
      public IDotNetXAssemblyLoader GetLoader
      {
         get
         {
            return Loader;
         }
      }

      public IDotNetErrors GetMessages
      {
         get
         {
            return Errors;
         }
      }

      /// <summary>
      /// Definitions must be prepared before the loader is initialized, because loading uses them.
      /// </summary>
      internal static void Prepare(FrameworkVersion framework, IDotNetXAssemblyLoader loader)
      {
         Errors = new DotNetErrors();
         Definitions.Prepare(framework);
         Loader = loader;
         Converter = new AssemblyConverter();

         loader.Init(Instance);
         // The main file is loaded only when the framework DLLs are available.
         if (framework.DllsAvailable)
         {
            loader.LoadMainFile(Errors);
         }
      }

      public static void Reset()
      {
         Definitions.Reset();
      }

      public static void Done()
      {
         Loader?.Done();
      }

      public string Convert64AssemblyTo32(string fileName)
      {
         return Converter.Convert64AssemblyTo32(fileName);
      }

      public IDotNetAssembly FindAssembly(string fullName)
      {
         return Definitions.FindAssembly(fullName);
      }
   }
}
