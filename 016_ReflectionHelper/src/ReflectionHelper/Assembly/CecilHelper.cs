/*
 * Resolves a type's base to its TypeDefinition. It searches the type's own module when the base
 * has the same scope name, and otherwise loads the referenced assembly from
 * DotNetAssemblyManager.Definitions. Null means that assembly couldn't be loaded.
 */
using Mono.Cecil;
using ReflectionHelper;

namespace ReflectionHelper.Assembly
{
   internal class CecilHelper
   {
      public static TypeDefinition GetBaseType(TypeDefinition type)
      {
         ModuleDefinition baseModule = type.Module;
         if (type.BaseType.Scope.Name != type.Scope.Name)
         {
            AssemblyNameReference asmRefPath = type.BaseType.Scope as AssemblyNameReference;
            AssemblyDefinition asmDef = DotNetAssemblyManager.Definitions.FindAndLoadAssemblyDefinition(asmRefPath.FullName);
            if (null == asmDef)
            {
               return null;
            }
            baseModule = asmDef.MainModule;
         }

         // GetElementType strips generic arguments, so a base such as List<int> is looked up as
         // System.Collections.Generic.List`1.
         return baseModule.GetType(type.BaseType.GetElementType().FullName);
      }
   }
}
