/*
 * The assembly name references live in static fields that every caller shares. InitDefaultAsm
 * fills them with built-in 3.5 or 4.0 names and then overrides them with the names the version
 * store's assembly actually references. GetAssembly hands them out by id, building the System and
 * mscorlib references lazily on first request.
 */
using DotNetCoreSupport.Common;
using Mono.Cecil;
using System;

namespace ReflectionHelper.Assembly
{
   /// <summary>
   /// DefaultAssemblies contains Mono.Cecil.AssemblyNameReference for CoreLib, PresentationCore and PresentationFramework
   /// </summary>
   public sealed class DefaultAssemblies
   {
      private const string PresentationFramework35Name = "PresentationFramework, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";

      private const string PresentationCore35Name = "PresentationCore, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";

      private const string WindowsBase35Name = "WindowsBase, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";

      private const string PresentationFramework4Name = "PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";

      private const string PresentationCore4Name = "PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";

      private const string WindowsBase4Name = "WindowsBase, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";

      private static AssemblyNameReference PresentationFramework;

      private static AssemblyNameReference PresentationCore;

      private static AssemblyNameReference WindowsBase;

      private static AssemblyNameReference System;

      private static AssemblyNameReference Mscorlib;

      /// <summary>
      /// Constructor
      /// </summary>
      DefaultAssemblies()
      {
         InitAsV4();
      }

      static void InitAsV4()
      {
         PresentationFramework = AssemblyNameReference.Parse(PresentationFramework4Name);
         PresentationCore = AssemblyNameReference.Parse(PresentationCore4Name);
         WindowsBase = AssemblyNameReference.Parse(WindowsBase4Name);
         // Left null so that GetAssembly builds the reference the first time it is asked for.
         System = null; // Not needed due Version transition of V4 to System V1.05.00.00
         Mscorlib = null; // Not needed due Version transition of V4 to System V1.05.00.00
      }

      static void InitAsV35()
      {
         PresentationFramework = AssemblyNameReference.Parse(PresentationFramework35Name);
         PresentationCore = AssemblyNameReference.Parse(PresentationCore35Name);
         WindowsBase = AssemblyNameReference.Parse(WindowsBase35Name);
         System = null;
         Mscorlib = null;
      }

      public static void InitDefaultAsm(FrameworkVersionStore verInfo, FrameworkVersion framework)
      {
         // Any version other than Framework35 gets the 4.0 defaults.
         if (framework.Version == DotNetVersion.Framework35)
         {
            InitAsV35();
         }
         else
         {
            InitAsV4();
         }

         if (null == verInfo.AssemblyDefinition)
         {
            return;
         }

         foreach (AssemblyNameReference asmRef in verInfo.AssemblyDefinition.MainModule.AssemblyReferences)
         {
            string name = asmRef.Name;
            if (name.Equals("PresentationFramework"))
            {
               PresentationFramework = asmRef;
               WindowsBase = AssemblyNameReference.Parse(asmRef.FullName.Replace("PresentationFramework", "WindowsBase"));
               continue;
            }
            if (name.Equals("PresentationCore"))
            {
               PresentationCore = asmRef;
               continue;
            }
            if (framework.Version == DotNetVersion.Framework35 && name.Equals("mscorlib"))  // Only renew it for old Framework 3.5
            {
               Mscorlib = asmRef;
               continue;
            }
         }

         // Passes the possibly overridden PresentationFramework name together with the fixed 4.0
         // name. This step is skipped entirely when the store has no assembly definition.
         DotNetHelper.LoadPresentationFrameworkAsm(PresentationFramework.FullName, PresentationFramework4Name);
      }

      public static AssemblyNameReference GetAssembly(DefaultAssemblyID id)
      {
         // Applies the current AppDomain's binding policy to the name before parsing, so the
         // reference carries whatever version that policy maps it to.
         Func<string, AssemblyNameReference> GetAssemblyEx = delegate (string name) 
         {
            return AssemblyNameReference.Parse(global::System.AppDomain.CurrentDomain.ApplyPolicy(name));
         };
         switch (id)
         {
            case DefaultAssemblyID.PresentationFramework:
               {
                  return PresentationFramework;
               }
            case DefaultAssemblyID.PresentationCore:
               {
                  return PresentationCore;
               }
            case DefaultAssemblyID.WindowsBase:
               {
                  return WindowsBase;
               }
            // Once created, the reference stays cached until the next InitDefaultAsm resets it to
            // null, or for mscorlib under 3.5, to the referenced name.
            case DefaultAssemblyID.System:
               {
                  if (null == System)
                  {
                     System = GetAssemblyEx("System, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
                  }
                  return System;
               }
            case DefaultAssemblyID.Mscorlib:
               {
                  if (null == Mscorlib)
                  {
                     Mscorlib = GetAssemblyEx("mscorlib, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
                  }
                  return Mscorlib;
               }
         }
         // Reached for ids without a case. The WPF ids return null too if InitDefaultAsm has never
         // run.
         return null;
      }
   }
}
