/*
 * Finds a type definition by its short class name inside Mono.Cecil assemblies by trying each
 * registered CLR namespace in turn. NamespaceMapping pairs one assembly with its namespaces.
 * AssemblyMapping is a dictionary of these mappings, whose keys lookup ignores, and it returns the
 * first match found across its values.
 */
using System;
using System.Collections.Generic;
using Mono.Cecil;

namespace Pass.Silverlight
{
    internal class NamespaceMapping
    {
        private AssemblyDefinition _assemblyDefintion;
        private List<string> _clrNSList;

        public NamespaceMapping(AssemblyDefinition assemblyDefintion)
        {
            _assemblyDefintion = assemblyDefintion;
            _clrNSList = new List<string>();
        }

        public bool IsClrNSExist(string clrNS)
        {
            // Linear scan with ordinal, case-sensitive equality.
            return _clrNSList.Exists(name => name.Equals(clrNS));
        }

        public void AddClrNS(string clrNS)
        {
            // Keeps the list free of duplicates, so no namespace is probed twice.
            if (IsClrNSExist(clrNS) == false)
            {
                _clrNSList.Add(clrNS);
            }
        }

        public TypeDefinition GetType(string className)
        {
            TypeDefinition type = null;

            // Namespaces are tried in the order they were added, and the first hit wins. For
            // example, with "A" then "B" and class "Foo", it tries "A.Foo" and then "B.Foo". It
            // returns null when no namespace is registered or none matches.
            foreach (var clrNS in _clrNSList)
            {
                type = _assemblyDefintion.MainModule.GetType(string.Format("{0}.{1}", clrNS, className));
                if (type != null)
                {
                    break;
                }
            }

            return type;
        }
    }

    internal class AssemblyMapping : Dictionary<string, NamespaceMapping>
    {
        public TypeDefinition GetType(string className)
        {
            TypeDefinition t = null;

            // Dictionary enumeration order is not guaranteed, so when two mappings define the same
            // class name, which one wins is unspecified.
            foreach (NamespaceMapping item in this.Values)
            {
                t = item.GetType(className);
                if (t != null)
                {
                    break;
                }
            }

            return t;
        }
    }
}
