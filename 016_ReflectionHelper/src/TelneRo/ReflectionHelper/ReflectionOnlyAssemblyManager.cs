/*
 * Supplies dependencies to the reflection-only loader: the constructor subscribes AssemblyResolver
 * to the domain's ReflectionOnlyAssemblyResolve event. Each requested name is looked for as .dll
 * in every search folder, then as .exe, then at the location the runtime reports for it. The
 * outcome, null included, is cached by the requested name until Reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.IO;

namespace TelneRo.ReflectionHelper
{
    class ReflectionOnlyAssemblyManager
    {
        StringCollection _AssemblyPaths;
        /// <summary>
        /// A null value marks a name that was not found, so later requests get null without another
        /// search.
        /// </summary>
        Dictionary<string, Assembly> _AssembliesLoaded;

        public ReflectionOnlyAssemblyManager(StringCollection assemblyPaths)
        {
            _AssemblyPaths = assemblyPaths;
            _AssembliesLoaded = new Dictionary<string, Assembly>();

            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += AssemblyResolver;
        }

        public void Reset()
        {
            _AssembliesLoaded.Clear();
        }

        string GetAssemblyLocation(string fullAssemblyName)
        {
            try
            {
                Assembly assembly = Assembly.ReflectionOnlyLoad(fullAssemblyName);
                if (assembly != null)
                {
                    return assembly.Location;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        Assembly AssemblyLoad(AssemblyName assemblyName)
        {
            try
            {
                if (!File.Exists(assemblyName.CodeBase))
                {
                    return null;
                }
                // Only a file that exists is loaded, into the reflection-only context; any
                // exception gives null.
                return Assembly.ReflectionOnlyLoadFrom(assemblyName.CodeBase);
            }
            catch (Exception)
            {
            }
            return null;
        }

        public Assembly AssemblyResolver(object sender, ResolveEventArgs args)
        {
            {
                if (_AssembliesLoaded.Keys.Contains(args.Name))
                {
                    return _AssembliesLoaded[args.Name];
                }

                AssemblyName assemblyName = new AssemblyName();
                string filename = string.Empty;
                Assembly assembly = null;
                int endIndex = args.Name.IndexOf(',');
                if (endIndex < 0)
                    return null;
                filename = args.Name.Substring(0, endIndex) + ".dll";

                for (int i = 0; i < _AssemblyPaths.Count; i++)
                {
                    assemblyName.CodeBase = _AssemblyPaths[i] + "\\" + filename;

                    if ((assembly = AssemblyLoad(assemblyName)) != null)
                    {
                        _AssembliesLoaded.Add(args.Name, assembly);
                        return assembly;
                    }
                }

                filename = args.Name.Substring(0, endIndex) + ".exe";
                for (int i = 0; i < _AssemblyPaths.Count; i++)
                {
                    assemblyName.CodeBase = _AssemblyPaths[i] + "\\" + filename;
                    if ((assembly = AssemblyLoad(assemblyName)) != null)
                    {
                        _AssembliesLoaded.Add(args.Name, assembly);
                        return assembly;
                    }
                }

                // Last resort: the runtime's own reflection-only load by display name supplies a
                // path, which is then loaded from file like the folder hits.
                filename = GetAssemblyLocation(args.Name);
                if (filename != null)
                {
                    assemblyName.CodeBase = filename;
                    if ((assembly = AssemblyLoad(assemblyName)) != null)
                    {
                        _AssembliesLoaded.Add(args.Name, assembly);
                        return assembly;
                    }
                }

                // assembly is null here, so the failure is cached and returned as null.
                _AssembliesLoaded.Add(args.Name, null);
                return assembly;
            }
        }
    }
}
