/*
 * Maps assembly names to Mono.Cecil assembly definitions for the BAML localizability checks. The
 * static constructor preloads the three core WPF assemblies into a cache that every instance
 * shares. Each instance indexes the .NET assemblies beside the target file by full and simple
 * name, and reads a file only when Resolve first asks for it. Resolve tries, in order, the shared
 * cache, the instance cache, the indexed files, the runtime lookup or a .NET Core search-directory
 * resolver, and finally a prefix match over the indexed names, caching whatever it finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

using PassLib.PassException;
using Pass.AddIn.Core;

using Mono.Cecil;

using DnDotNet.ReflectionHelper;

namespace Pass.BamlParser.Localizibility
{
    /// <summary>
    /// Assembly loader with cache
    /// </summary>
    class CecilAssemblyResolver : IAssemblyResolver
    {
        /// <summary>
        /// Shared by all instances and filled once in the static constructor; keys are the assembly
        /// name strings from DefaultAssemblies.
        /// </summary>
        private static Dictionary<string, AssemblyDefinition> _staticCache;

        /// <summary>
        /// Per-instance cache of assemblies already read, keyed by the requested name and by the
        /// simple name, so later lookups in either form hit it.
        /// </summary>
        private Dictionary<string, AssemblyDefinition> _cache = new Dictionary<string, AssemblyDefinition>();
        /// <summary>
        /// Index from assembly full name and simple name to file path, filled by NoteAssembly; the
        /// files themselves are read only in Resolve.
        /// </summary>
        private Dictionary<string, string> _fullNameFileMapping = new Dictionary<string, string>();
        /// <summary>
        /// Message of the last logged resolution error, so the same failure repeated over many
        /// lookups is logged only once in a row.
        /// </summary>
        string LastError = "";

        /// <summary>
        /// Created only for .NET Core 3.0, .NET 5 and .NET 6 targets; otherwise it stays null and
        /// Resolve skips the Core lookup.
        /// </summary>
        private DefaultAssemblyResolver _coreAssemblyResolver;


        static CecilAssemblyResolver()
        {
            _staticCache = new Dictionary<string, AssemblyDefinition>();

            string pathName;

            // If PresentationCore cannot be located, none of the three assemblies are cached,
            // because the constructor returns before looking at the other two.
            pathName = RuntimeHelper.GetFilenameFromAssemblyName(DefaultAssemblies.Singleton.PresentationCore);
            if (pathName == null)
            {
                return;
            }

            AssemblyDefinition dp = AssemblyDefinition.ReadAssembly(pathName);
            _staticCache.Add(DefaultAssemblies.Singleton.PresentationCore, dp);

            pathName = RuntimeHelper.GetFilenameFromAssemblyName(DefaultAssemblies.Singleton.PresentationFramework);
            if (pathName != null)
            {
                _staticCache.Add(DefaultAssemblies.Singleton.PresentationFramework, AssemblyDefinition.ReadAssembly(pathName));
            }

            pathName = RuntimeHelper.GetFilenameFromAssemblyName(DefaultAssemblies.Singleton.WindowsBase);
            if (pathName != null)
            {
                _staticCache.Add(DefaultAssemblies.Singleton.WindowsBase, AssemblyDefinition.ReadAssembly(pathName));
            }
        }


        public CecilAssemblyResolver(string targetAssembly, ReflectionHelper.DotNetVersion framework)
        {
            // Framework-specific reference folders are added as search directories, so references
            // of Core targets can still be resolved when the runtime lookup finds no file.
            if (framework == ReflectionHelper.DotNetVersion.DotCore30 ||
                framework == ReflectionHelper.DotNetVersion.Dot50 ||
                framework == ReflectionHelper.DotNetVersion.Dot60)
            {
                _coreAssemblyResolver = new DefaultAssemblyResolver();
                List<string> paths = null;
                switch (framework)
                {
                    case ReflectionHelper.DotNetVersion.DotCore30:
                        paths = ReflectionHelper.DotNetVersionInfo.GetNETCore30AssembliesFolders();
                        break;
                    case ReflectionHelper.DotNetVersion.Dot50:
                        paths = ReflectionHelper.DotNetVersionInfo.GetNET50AssembliesFolders();
                        break;
                    case ReflectionHelper.DotNetVersion.Dot60:
                        paths = ReflectionHelper.DotNetVersionInfo.GetNET60AssembliesFolders();
                        break;
                }
                foreach (string path in paths)
                {
                    _coreAssemblyResolver.AddSearchDirectory(path);
                }
            }

            string directory = Path.GetDirectoryName(targetAssembly);
            NoteAssembliesFromPath(directory);

            // A satellite assembly sits in a culture subfolder, e.g. bin\ja\App.resources.dll; the
            // parent folder bin is indexed as well, and the simple name App, got by removing
            // .resources, must be among the indexed names or construction throws
            // NotSupportedException.
            if (targetAssembly.ToLower().EndsWith(".resources.dll") &&
                ! GlobalParseData.Singleton().ProjectSettings.IsResourcesAssemblyHandledAsMain)
            {
                NoteAssembliesFromPath(directory.Substring(0, directory.LastIndexOf("\\")));
                string main = AssemblyName.GetAssemblyName(targetAssembly).Name.Replace(".resources", string.Empty);
                if (!_fullNameFileMapping.ContainsKey(main))
                {
                    throw new NotSupportedException(string.Format(Strings.MissingMainAssembly, targetAssembly));
                }
            }
        }


        private void NoteAssembly(string filename)
        {
            AssemblyName an = AssemblyName.GetAssemblyName(filename);
            // Both keys point to the same file; a later file with the same name overwrites the
            // earlier entry.
            _fullNameFileMapping[an.FullName] = filename;
            _fullNameFileMapping[an.Name] = filename;
        }

        private void NoteAssembliesFromPath(string path)
        {
            string[] files = Directory.GetFiles(path);

            foreach (string file in files)
            {
                string fileToCheck = file.ToLower();
                // Satellite assemblies and Visual Studio hosting processes never enter the index,
                // and of the remaining files only those that pass the .NET assembly check are
                // noted.
                if (fileToCheck.Contains(".resources.dll") ||
                    fileToCheck.EndsWith("vshost.exe"))
                {
                    continue;
                }
                if (RuntimeHelper.IsDotNetAssembly(file))
                {
                    NoteAssembly(file);
                }
            }
        }


        public AssemblyDefinition Resolve(AssemblyNameReference name)
        {
            return null;
        }

        public AssemblyDefinition Resolve(string fullName)
        {
            if (_staticCache.ContainsKey(fullName))
            {
                return _staticCache[fullName];
            }


            if (_cache.ContainsKey(fullName))
            {
                return _cache[fullName];
            }

            if (_fullNameFileMapping.ContainsKey(fullName))
            {
                // Cached under the name read from the file rather than the requested string, plus
                // its simple name.
                AssemblyDefinition dp = AssemblyDefinition.ReadAssembly(_fullNameFileMapping[fullName]);
                _cache[dp.Name.FullName] = dp;
                _cache[dp.Name.Name] = dp;
                return dp;
            }

            AssemblyDefinition ad = null;
            string pathName;

            //.NET assembly
            pathName = RuntimeHelper.GetFilenameFromAssemblyName(fullName);
            if (pathName != null)
            {
                ad = AssemblyDefinition.ReadAssembly(pathName);
            }

            //.NET core assembly
            else if (_coreAssemblyResolver != null)
            {
                // Reached only when the runtime lookup returns no path and a Core resolver exists.
                AssemblyNameReference assemblyNameReference = AssemblyNameReference.Parse(fullName);
                if (assemblyNameReference != null)
                {
                    try
                    {
                        ad = _coreAssemblyResolver.Resolve(assemblyNameReference);
                    }
                    catch (Exception e)
                    {
                        // Resolution failures are logged but swallowed, leaving ad null so the
                        // prefix search below still runs.
                        if (!LastError.Equals(e.Message))
                        {
                            GlobalParseData.Singleton().AppTools.WriteLog(e.Message, ATLogType.error);
                            LastError = e.Message;
                        }
                    }
                }
            }


            //Search
            if (ad == null)
            {
                // Last fallback: the text before the first comma, e.g. PresentationFramework from
                // a full display name, is matched as a prefix against the index keys, and the
                // first such file in dictionary order is read.
                string shortName = fullName.Substring(0, fullName.IndexOf(","));
                foreach (var item in _fullNameFileMapping)
                {
                    if (item.Key.StartsWith(shortName))
                    {
                        ad = AssemblyDefinition.ReadAssembly(item.Value);
                        break;
                    }
                }
            }


            if (ad != null)
            {
                // Cached under the requested name and the simple name, so the next call with the
                // same string returns it from the instance cache.
                _cache[fullName] = ad;
                _cache[ad.Name.Name] = ad;
                return ad;
            }
            return null;
        }

        public void AddSearchDirectory(string directory)
        {
        }

    }
}
