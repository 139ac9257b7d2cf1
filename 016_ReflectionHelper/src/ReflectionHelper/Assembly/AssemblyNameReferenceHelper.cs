/*
 * Wraps a Mono.Cecil AssemblyNameReference behind IAssemblyNameReference. FullName forwards to the
 * wrapped reference, and Parse builds the wrapper straight from a full assembly name string.
 */
using DotNetCoreSupport.Common;
using Mono.Cecil;

namespace ReflectionHelper.Assembly
{
   public class AssemblyNameReferenceHelper : IAssemblyNameReference
   {
      AssemblyNameReference AsmNameRef;

      public string FullName
      {
         get
         {
            return AsmNameRef.FullName;
         }
      }

      public AssemblyNameReferenceHelper(AssemblyNameReference asmNameRef)
      {
         AsmNameRef = asmNameRef;
      }

      public static IAssemblyNameReference Parse(string fullName)
      {
         return new AssemblyNameReferenceHelper(AssemblyNameReference.Parse(fullName));
      }
   }
}
