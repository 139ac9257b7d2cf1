/*
 * Classifies a BAML element's type as one of a few WPF root kinds by walking its base-type chain
 * with Mono.Cecil. GetElementRootType tests a fixed list of WPF base classes in order. Each test
 * calls DerivesFrom, which loads the type's assembly from DotNetAssemblyManager.Definitions and
 * climbs through CecilHelper.GetBaseType, switching assembly whenever a base lives elsewhere.
 */
using DotNetCoreSupport.Common;
using Mono.Cecil;
using ReflectionHelper;
using System;

namespace ReflectionHelper.Assembly
{
   public class CecilDerivationTester
   {
      public bool DerivesFrom(IAssemblyNameReference assembly, string type, string baseType)
      {
         AssemblyNameReference asmName = AssemblyNameReference.Parse(assembly.FullName);
         return DerivesFrom(asmName, type, baseType);
      }

      private bool DerivesFrom(AssemblyNameReference assemblyName, string type, string baseType)
      {
         // Each pass compares only the direct base's full name, then moves up one level. The loop
         // ends with false at System.Object or when an assembly or type can't be found. Example:
         // for a class deriving from UserControl, the Window test climbs ContentControl, Control,
         // FrameworkElement and further before giving up.
         while ((type != null) && (type != "System.Object"))
         {
            AssemblyDefinition asmDef = DotNetAssemblyManager.Definitions.FindAndLoadAssemblyDefinition(assemblyName.FullName);
            if (null == asmDef)
            {
               return false;
            }

            TypeDefinition typeDef = asmDef.MainModule.GetType(type);
            if (null == typeDef)
            {
               return false;
            }

            if (typeDef.BaseType.FullName == baseType)
            {
               return true;
            }

            TypeDefinition typeBaseDef = CecilHelper.GetBaseType(typeDef);
            if (null == typeBaseDef)
            {
               return false;
            }
            else
            {
               // The next pass must search the base type's own assembly, which differs from the
               // starting one when the base comes from a referenced library.
               assemblyName = typeBaseDef.Module.Assembly.Name;
               type = typeBaseDef.FullName;
            }
         }

         return false;
      }

      public ElementRootType GetElementRootType(DotNetCoreSupport.Common.IBamlElement element)
      {
         try
         {
            IAssemblyNameReference assembly = element.GetTypeDeclaration.Assembly;
            if (assembly == null)
            {
               DotNetLog.Error("GetElementRootType bad asm", true);
               return ElementRootType.Unknown;
            }
            string type = element.CreateFullQualifiedName();

            // Order matters: Window, UserControl, StackPanel and Page all derive from Visual, so
            // the Visual test must stay last or it would claim them first.
            if (DerivesFrom(assembly, type, "System.Windows.Window"))
            {
               return ElementRootType.Window;
            }

            if (DerivesFrom(assembly, type, "System.Windows.Controls.UserControl"))
            {
               return ElementRootType.UserControl;
            }
            if (DerivesFrom(assembly, type, "System.Windows.Controls.StackPanel"))
            {
               return ElementRootType.StackPanel;
            }

            if (DerivesFrom(assembly, type, "System.Windows.Controls.Page"))
            {
               return ElementRootType.Page;
            }

            if (DerivesFrom(assembly, type, "System.Windows.Media.Visual"))
            {
               return ElementRootType.Visual;
            }
         }
         catch
         { }

         // Any exception thrown during the lookups is swallowed. Like a type matching none of the
         // tests, it yields Unknown.
         return ElementRootType.Unknown;
      }
   }
}
