/*
 * Converts between resource file names, type full names and assembly-qualified names by cutting
 * and joining strings at '.' and ','. Further helpers build assembly-qualified names from
 * Mono.Cecil type references. The strict variants throw ArgumentException when the input lacks the
 * expected shape. The Relaxed and Safe variants instead return their input or the type's plain
 * full name.
 */
namespace DnDotNet
{
    using System;
    using Mono.Cecil;

    public class ResNameMapper
    {
        /// <summary>
        /// Accepts ".resources", ".resx" or ".resw" in any case; for example, "App.Strings.RESX"
        /// gives "App.Strings". A name without a dot, one whose only dot is its first character, or
        /// any other suffix throws.
        /// </summary>
        public static string ResNameToFullName(string resName) // "System.Resources.resources" => "System.Resources""
        {
            int index = resName.LastIndexOf(".");
            if (index > 0)
            {
                string suffix = resName.Substring(index).ToLower();
                bool isResx = suffix.Equals(".resx") || suffix.Equals(".resw");
                if ((suffix.Equals(".resources")) || (isResx))
                {
                    return resName.Substring(0, index);
                }
            }

            throw new ArgumentException("Not a valid resname. Does not end with .resources or .resx");
        }

        public static string ResNameToName(string resName) // "System.Resources.resources" => "Resources""
        {
            string fullname = ResNameToFullName(resName);
            return FullNameToName(fullname);
        }

        public static string ResNameToFullQualfiedAssemblyName(string resName, AssemblyDefinition assembly)
        {
            string fullname = ResNameToFullName(resName);
            return FullNameToFullQualfiedAssemblyName(fullname, assembly);
        }

        /// <summary>
        /// Keeps the text after the last dot. A name without a dot throws here, whereas
        /// RelaxedFullNameToName returns it whole.
        /// </summary>
        public static string FullNameToName(string fullName) // "System.Resources" => "Resources""
        {
            int index = fullName.LastIndexOf('.');
            if (index < 0)
            {
                throw new ArgumentException("Namespace.Name expected");
            }

            return fullName.Substring(index + 1);
        }

        public static string RelaxedFullNameToName(string fullName) // "System.Resources" => "Resources""
        {
            int index = fullName.LastIndexOf('.');
            if (index < 0)
            {
                return fullName;
            }

            return fullName.Substring(index + 1);
        }

        /// <summary>
        /// Appends the assembly name's text after ", ".
        /// </summary>
        public static string FullNameToFullQualfiedAssemblyName(string fullName, AssemblyDefinition assembly)
        {
            string assemblyname = assembly.Name.ToString();
            return fullName + ", " + assemblyname;
        }

        /// <summary>
        /// Takes the assembly from the type's scope: either a referenced assembly or the module's
        /// own assembly. With any other scope the assembly part is empty and the result ends in ",
        /// ".
        /// </summary>
        public static string TypeDefinitionToFullQualfiedAssemblyName(TypeDefinition td)
        {
            string assemblyname = null;
            if (td.Scope is AssemblyNameReference)
            {
                assemblyname = (td.Scope as AssemblyNameReference).FullName;
            }
            else if (td.Scope is ModuleDefinition)
            {
                assemblyname = (td.Scope as ModuleDefinition).Assembly.Name.FullName;
            }

            return td.FullName + ", " + assemblyname;
        }

        /// <summary>
        /// Cecil writes generic instances with their arguments, e.g.
        /// "System.Collections.Generic.List`1&lt;System.String&gt;"; cutting at '&lt;' leaves
        /// "System.Collections.Generic.List`1".
        /// </summary>
        public static string GenericFullTypeName(TypeReference tr)
        {
            string fullname = tr.FullName;

            if (tr is GenericInstanceType)
            {
                // Generic instance: strip the type arguments
                int index = fullname.IndexOf('<');
                if (index > 0)
                {
                    fullname = fullname.Substring(0, index);
                }
            }

            return fullname;
        }

        /// <summary>
        /// Only the referenced-assembly branch strips generic arguments; the other branch needs
        /// Resolve to return a definition.
        /// </summary>
        public static string TypeReferenceToFullQualfiedAssemblyName(TypeReference tr)
        {
            if (tr.Scope is AssemblyNameReference)
            {
                return GenericFullTypeName(tr) + ", " + (tr.Scope as AssemblyNameReference).FullName;
            }
            else
            {
                return TypeDefinitionToFullQualfiedAssemblyName(tr.Resolve());
            }
        }

        /// <summary>
        /// Falls back to the bare FullName, with no assembly part and with any generic arguments
        /// kept, when resolving returns null or throws.
        /// </summary>
        public static string SafeTypeReferenceToFullQualfiedAssemblyName(TypeReference tr)
        {
            try
            {
                TypeDefinition td = tr.Resolve();
                if (td != null)
                {
                    return TypeDefinitionToFullQualfiedAssemblyName(td);
                }
            }
            catch (Exception)
            { }

            return tr.FullName;
        }

        /// <summary>
        /// Inverse of ResNameToFullName, for the ".resources" suffix only.
        /// </summary>
        public static string FullNameToResName(string fullName) // "System.Resources" => "System.Resources.resources"
        {
            return fullName + ".resources";
        }

        public static string FullQualifiedAssmblyNameToResName(string fullQualifiedAssemblyName)
        {
            return FullQualifiedAssmblyNameToFullName(fullQualifiedAssemblyName) + ".resources";
        }

        /// <summary>
        /// Splits on commas. One part is returned as is, two or three parts throw, and four or more
        /// give the first part trimmed.
        /// </summary>
        public static string FullQualifiedAssmblyNameToFullName(string fullQualifiedAssemblyName) // "System.Resources.Whatever,System,Version=2.0.0.0, Culture=en-US, PublicKeyToken=b77a5c561934e089, retargetable=yes" => "System.Resources.Whatever"
        {
            string[] parts = fullQualifiedAssemblyName.Split(new char[] { ',' });
            if (parts.Length < 4)
            {
                if (parts.Length == 1)
                {
                    return parts[0];
                }
                else
                {
                    throw new ArgumentException("Passolo cannot extract a Full Assembly Name from " + fullQualifiedAssemblyName);
                }
            }

            return parts[0].Trim();
        }

        /// <summary>
        /// Accepts only exactly five parts. Any other count, such as a six-part name ending in a
        /// retargetable part, returns the input unchanged.
        /// </summary>
        public static string RelaxedFullQualifiedAssmblyNameToFullName(string fullQualifiedAssemblyName) // "System.Resources.Whatever,System,Version=2.0.0.0, Culture=en-US, PublicKeyToken=b77a5c561934e089, retargetable=yes" => "System.Resources.Whatever"
        {
            string[] parts = fullQualifiedAssemblyName.Split(new char[] { ',' });
            if (parts == null || parts.Length != 5)
            {
                return fullQualifiedAssemblyName;
            }

            return parts[0].Trim();
        }

        /// <summary>
        /// Throws if either step rejects the input, e.g. a single part that contains no dot.
        /// </summary>
        public static string FullQualifiedAssmblyNameToName(string fullQualifiedAssemblyName) // "System.Resources.Whatever,System,Version=2.0.0.0, Culture=en-US, PublicKeyToken=b77a5c561934e089, retargetable=yes" => "Whatever"
        {
            return FullNameToName(FullQualifiedAssmblyNameToFullName(fullQualifiedAssemblyName));
        }

        /// <summary>
        /// Needs exactly five comma parts and returns the second one, trimmed.
        /// </summary>
        public static string FullQualifiedAssemblyNameToAssemblyName(string fullQualifiedAssemblyName) // "System.Resources.Whatever,System,Version=2.0.0.0, Culture=en-US, PublicKeyToken=b77a5c561934e089, retargetable=yes" => "System"
        {
            string[] parts = fullQualifiedAssemblyName.Split(new char[] { ',' });
            if (parts == null || parts.Length != 5)
            {
                throw new ArgumentException("Passolo cannot extract an Assembly Name from " + fullQualifiedAssemblyName);
            }

            return parts[1].Trim();
        }

        public static string FullQualifiedAssemblyNameToQualifiedAssemblyName(string fullQualifiedAssemblyName) // "System.Resources.Whatever,System,Version=2.0.0.0, Culture=en-US, PublicKeyToken=b77a5c561934e089, retargetable=yes" => "System,Version=2.0.0.0,Culture=en-US,PublicKeyToken=b77a5c561934e089, retargetable=yes
        {
            string[] parts = fullQualifiedAssemblyName.Split(new char[] { ',' });
            if (parts.Length < 4)
            {
                if (parts.Length == 1)
                {
                    return parts[0];
                }
                else
                {
                    throw new ArgumentException("Passolo cannot extract a Qualified Assembly Name from " + fullQualifiedAssemblyName);
                }
            }
            else if (parts.Length == 4)
            {
                return parts[1].Trim() + "," + parts[2] + "," + parts[3];
            }
            else
            {
                return parts[1].Trim() + "," + parts[2] + "," + parts[3] + "," + parts[4];
            }
        }

        /// <summary>
        /// One part is returned as is, two parts throw, and three or more give the first part
        /// trimmed.
        /// </summary>
        public static string QualifiedAssemblyNameToAssemblyName(string qualifiedAssemblyName)
        {
            string[] parts = qualifiedAssemblyName.Split(new char[] { ',' });
            if (parts.Length < 3)
            {
                if (parts.Length == 1)
                {
                    return parts[0];
                }
                else
                {
                    throw new ArgumentException();
                }
            }

            return parts[0].Trim();
        }
    }
}
