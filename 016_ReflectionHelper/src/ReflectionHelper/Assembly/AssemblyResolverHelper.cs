/*
 * A Cecil assembly resolver that answers every reference by passing its full name to the given
 * AssemblyDefinitionManager. It returns whatever definition that manager yields.
 */
using Mono.Cecil;
using System.IO; // only on this level !
using DotNetCoreSupport.Common;
using System.Security.Policy;

namespace ReflectionHelper.Assembly
{
   internal class AssemblyResolverHelper : BaseAssemblyResolver
   {
      AssemblyDefinitionManager Resolver;

      public AssemblyResolverHelper(AssemblyDefinitionManager resolver)
      {
         Resolver = resolver;
      }

      public override AssemblyDefinition Resolve(AssemblyNameReference name)
      {
         return Resolver.FindAndLoadAssemblyDefinition(name.FullName);
      }
   }
}
