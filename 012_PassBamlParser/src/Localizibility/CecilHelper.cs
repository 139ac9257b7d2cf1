/*
 * Finds a Cecil type's direct base type definition, switching to the base's assembly through the
 * resolver when its scope differs from the type's own, and returns null when that assembly cannot
 * be resolved.
 */
using Mono.Cecil;

namespace Pass.BamlParser.Localizibility
{
    class CecilHelper
    {
        /// <summary>
        /// Get the base type
        /// </summary>
        public static TypeDefinition GetBaseType(TypeDefinition type, IAssemblyResolver resolver)
        {
            ModuleDefinition module = type.Module;
            if (type.BaseType.Scope.Name != type.Scope.Name)
            {
                AssemblyDefinition ad = resolver.Resolve(type.BaseType.Scope.ToString());
                if (ad == null)
                {
                    return null;
                }
                module = ad.MainModule;
            }

            return module.GetType(type.BaseType.FullName);
        }
    }
}
