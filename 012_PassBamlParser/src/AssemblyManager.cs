/*
 * Loads a compiled WPF assembly and the assemblies it depends on, then resolves types by assembly
 * name and full type name. The constructor first builds an AssemblyFinder that scans the main
 * file's folder for .NET files. It then loads the main assembly, each direct reference, and every
 * file the finder found, collecting them in _refAssemblies. How the main assembly loaded decides,
 * through _context, whether later loads use the normal or the reflection-only context.
 * GetReferencedType searches these collections and caches each type it finds.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using DnDotNet.ReflectionHelper;

namespace Pass.BamlParser
{
    /// <summary>
    /// 程序集管理器
    /// </summary>
    public class AssemblyManager
    {
        #region Instance Variables
        private AssemblyFinder _finder;
        private string _mainAsmShortName = null;

        /// <summary>
        /// Loaded referenced assemblies keyed by full name. ResolveReference adds an entry under
        /// the requested reference name, and the folder scan adds one under the loaded assembly's
        /// own FullName. The first entry for a key is kept.
        /// </summary>
        private Dictionary<string, Assembly> _refAssemblies = new Dictionary<string, Assembly>();
        /// <summary>
        /// Resolved types keyed by assembly name, a dot and the full type name; only successful
        /// lookups are stored.
        /// </summary>
        private Dictionary<string, Type> _typeCache = new Dictionary<string, Type>();

        /// <summary>
        /// Starts as Normal and becomes ReflectionOnly only if the main assembly is not a loadable
        /// image; every later load follows it.
        /// </summary>
        private LoadContext _context;
        #endregion

        #region Instance Properties
        /// <summary>
        /// WPF项目编译后生成的程序集
        /// </summary>
        public Assembly MainAssembly { get; private set; }
        /// <summary>
        /// WPF项目编译后生成的程序集的文件名
        /// </summary>
        public string MainAssemblyFile { get; private set; }
        #endregion

        public AssemblyManager(string mainAssemblyFile)
        {
            this.MainAssemblyFile = mainAssemblyFile;
            _context = LoadContext.Normal;

            // The finder is built before the main assembly is loaded, so its scan has already
            // loaded the folder's files reflection-only, including the main file, which the
            // FileNotFoundException fallback below looks up.
            _finder = new AssemblyFinder(mainAssemblyFile);

            /////////////////////////////////////////////////////////////加载主程序集和所有引用的程序集

            // 加载主程序集
            try
            {
                MainAssembly = Assembly.LoadFrom(mainAssemblyFile);            
            }
            catch (BadImageFormatException)
            {
                // 如果无法以常规方式（在不通上下文中）载入程序集，试着设定 ReflectionOnly 设置然后载入程序集
                try
                {
                    _context = LoadContext.ReflectionOnly;
                    MainAssembly = Assembly.ReflectionOnlyLoadFrom(mainAssemblyFile);
                }
                catch (FileNotFoundException)
                {
                    // Takes the reflection-only assembly already loaded from exactly this path;
                    // SingleOrDefault yields null when none matches and throws when more than one
                    // does.
                    MainAssembly = AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies().SingleOrDefault(assembly => assembly.Location == mainAssemblyFile);
                }
                catch (FileLoadException)
                {
                    throw;
                }
            }
            catch
            {
                throw;
            }

            // The simple name, without version, culture or key, lets GetReferencedType match the
            // main assembly when BAML gives only that name.
            _mainAsmShortName = MainAssembly.GetName().Name;

            // 加载主程序集所有直接引用的程序集
            foreach (AssemblyName reference in MainAssembly.GetReferencedAssemblies())
            {
                ResolveReference(reference);
            }

            // 加载主程序集的所有间接引用的程序集，如果主程序集中只引用了某程序集而未引用该程序集的所有子程序集，则需要以此方式加载
            // 如果主程序集引用了某程序集同时也引用了该程序集的所有子程序集，则不需要以此方式加载
            foreach (string file in _finder.Files)
            {
                // Files that fail to load are skipped, and an assembly already stored under the
                // same full name is not replaced.
                try
                {
                    Assembly assembly = this.AssemblyLoadFromContext(file);
                    if (assembly != null && !_refAssemblies.ContainsKey(assembly.FullName))
                    {
                        _refAssemblies.Add(assembly.FullName, assembly);
                    }
                }
                catch
                {
                    continue;
                }
            }            
        }

        #region Load Assembly
        /// <summary>
        /// Loads an assembly from a file path in the current context and returns null for an empty
        /// path. A file that is not a valid image for normal loading is retried reflection-only,
        /// even in the Normal context. Any other failure is logged to both the parse log and the
        /// message list and yields null. Exceptions from the reflection-only retry are not caught
        /// here, so both callers wrap this call.
        /// </summary>
        private Assembly AssemblyLoadFromContext(string assemblyFile)
        {
            if (String.IsNullOrEmpty(assemblyFile))
            {
                return null;
            }

            Assembly assembly = null;
            try
            {
                if (_context == LoadContext.Normal)
                {
                    assembly = Assembly.LoadFrom(assemblyFile);
                }
                else
                {
                    assembly = Assembly.ReflectionOnlyLoadFrom(assemblyFile);
                }
            }
            catch (BadImageFormatException)
            {
                assembly = Assembly.ReflectionOnlyLoadFrom(assemblyFile);
            }
            catch (Exception ex)
            {
                DnDotNet.ReflectionHelper.GlobalParseData.Singleton().ParseInfos.AddExceptionLogEntry(ex, "Assembly.LoadFrom", "General");
                MessageAllocator.Instance.SetMessage("Assembly.LoadFrom", ex);
                return null;
            }

            return assembly;
        }

        /// <summary>
        /// Follows the pattern of AssemblyLoadFromContext but loads by display name through the
        /// runtime's usual probing instead of by path, and reports failures only to the message
        /// list.
        /// </summary>
        private Assembly AssemblyLoadContext(string assemblyName)
        {
            if (String.IsNullOrEmpty(assemblyName))
            {
                return null;
            }

            Assembly assembly = null;
            try
            {
                if (_context == LoadContext.Normal)
                {
                    assembly = Assembly.Load(assemblyName);
                }
                else
                {
                    assembly = Assembly.ReflectionOnlyLoad(assemblyName);
                }
            }
            catch (BadImageFormatException)
            {
                assembly = Assembly.ReflectionOnlyLoad(assemblyName);
            }
            catch (Exception ex)
            {
                MessageAllocator.Instance.SetMessage(ex);
                return null;
            }

            return assembly;
        }

        /// <summary>
        /// Loads one direct reference from the scanned folder when the finder knows a file with
        /// exactly this full name, otherwise by name. Any exception is swallowed, and a null result
        /// is reported as an error message naming the reference. The assembly is stored under the
        /// requested full name.
        /// </summary>
        private void ResolveReference(AssemblyName name)
        {
            Assembly assembly = null;
            string full = name.FullName;
            try
            {
                if (_finder.AssemblyExists(full))   // 如果在项目搜寻路径中
                {
                    string fileFullName = _finder.GetAssemblyFile(full);
                    assembly = this.AssemblyLoadFromContext(fileFullName);
                }
                else        // 否则在所有已知的路径中搜寻加载
                {
                    assembly = this.AssemblyLoadContext(full);
                }               
            }
            catch
            {
            }

            if (assembly != null)
            {
                if (!_refAssemblies.ContainsKey(full))
                {
                    _refAssemblies.Add(full, assembly);
                }
            }
            else
            {
                MessageAllocator.Instance.SetMessage(String.Format(Strings.ResolveReferenceFailed, full), MessageType.Error);
            }            
        }
        #endregion

        #region Instance Methods
        /// <summary>
        /// 根据给定的完整类型名称（包括 NameSpace，如 System.Windows.Documents.Run）、所在的程序集名称（如 PresentationFramework），加载类型
        /// </summary>
        /// <param name="assembly">类型所在的程序集的名称，不包括版本等信息</param>
        /// <param name="fulltype">类型的完整名称，因此如果需要是嵌套内的嵌套类型等需要使用+以表示</param>
        /// <returns>类型</returns>
        public Type GetReferencedType(string assembly, string fulltype)
        {
            string key = null;
            Type type = null;
            try
            {
                // A bare main-assembly name is widened to its full name, so both forms share one
                // cache key and reach the main-assembly branch.
                if (_mainAsmShortName == assembly)
                {
                    assembly = this.MainAssembly.FullName;
                }
                // Example: assembly "PresentationFramework" and type
                // "System.Windows.Controls.Button" give the key
                // "PresentationFramework.System.Windows.Controls.Button". The same type asked for
                // under a full assembly name gets a different key and is cached separately.
                key = assembly + "." + fulltype;
                if (_typeCache.ContainsKey(key))
                {
                    return _typeCache[key];
                }

                // 主程序集的类型
                if (this.MainAssembly.FullName == assembly)
                {
                    type = this.MainAssembly.GetType(fulltype);
                }
                // 主程序集引用的程序集的类型
                else if (_refAssemblies.ContainsKey(assembly))
                {
                    type = _refAssemblies[assembly].GetType(fulltype);
                }
                else
                {// 当主程序中未引用 System.Xaml 时
                    // Only a bare name without a comma is matched by prefix. The first key in
                    // dictionary order that starts with the name and is not a .resources assembly
                    // is used, and the search stops there even if GetType returns null. A longer
                    // name beginning with the same text also counts as a match.
                    if (!assembly.Contains(","))
                    {
                        foreach (var item in _refAssemblies)
                        {
                            if (item.Key.StartsWith(assembly))
                            {
                                if (!item.Key.ToLower().Contains(".resources"))
                                {
                                    type = item.Value.GetType(fulltype);
                                    break;
                                }
                            }
                        }
                    }                   
                }

                // As a last resort the assembly is loaded by name. When that load returns null,
                // the resulting NullReferenceException is caught and the method returns null
                // without caching.
                if (type == null)
                {
                    try
                    {
                        // 直接根据程序集名称（如 PresentationFramework 等）载入程序集可确保得到正确的类型（因为键的FullName值有版本信息，带版本信息就取不到了……）
                        type = this.AssemblyLoadContext(assembly).GetType(fulltype);
                    }
                    catch
                    {
                        // 由于通过 baml 文件得到的类型名称有时候不是程序真实使用的类型名称
                        // 如类型 ResizeGrip 的程序集全名为 Microsoft.Windows.Control.ResizeGrip，但程序真实运行时确是使用了完整类型名称 Microsoft.Windows.Controls.Primitives.ResizeGrip
                        // 因此当无法通过程序集名和类型名定位类型，从而导致这里获取到的 type 为 null 时，直接使用其它方法解析类型，如根据包含关系
                        return null;
                    }   
                }
            }
            catch
            {
                return null;
            }

            // Misses are not cached, so a type that cannot be found is searched for again on every
            // call.
            if (type != null)
            {
                _typeCache.Add(key, type);
                return type;
            }

            return null;
        }
        #endregion

        #region AssemblyFinder
        /// <summary>
        /// Scans the main file's folder for .NET assemblies, and for a satellite resource file also
        /// the parent folder, mapping each assembly's full name to its file path.
        /// </summary>
        private class AssemblyFinder
        {
            private List<string> _dirs = new List<string>();
            private List<string> _files = new List<string>();
            private Dictionary<string, string> _assemblyMapping = new Dictionary<string, string>();

            public AssemblyFinder(string path) 
            {
                ctor(path, null);
            }

            public AssemblyFinder(string path, string[] additionalPaths) 
            {
                ctor(path, additionalPaths);
            }

            /// <summary>
            /// Shared body of both constructors. The scan happens once here, so folders added later
            /// through the Directories list are not searched.
            /// </summary>
            private void ctor(string path, string[] additionalPaths)
            {
                string dir = System.IO.Path.GetDirectoryName(path);
                _dirs.Add(dir);

                if (additionalPaths != null)
                {
                    _dirs.AddRange(additionalPaths);
                }

                CheckSatellitePath(path);
                FindFiles();
            }

            /// <summary>
            /// 找到的所有 .NET 程序集文件列表
            /// </summary>
            public List<string> Files
            {
                get
                {
                    return _files;
                }
            }

            /// <summary>
            /// 所有搜寻路径
            /// </summary>
            public List<string> Directories
            {
                get
                {
                    return _dirs;
                }
            }

            /// <summary>
            /// Returns the path for an exact full name, or null when no scanned file has that name.
            /// </summary>
            public string GetAssemblyFile(string assemblyFullName)
            {
                if (_assemblyMapping.ContainsKey(assemblyFullName))
                {
                    return _assemblyMapping[assemblyFullName];
                }
                return null;
            }

            public bool AssemblyExists(string assemblyFullName)
            {
                return _assemblyMapping.ContainsKey(assemblyFullName);
            }
            
#region Helper Methods

            /// <summary>
            /// Example: for C:\app\zh-CN\My.resources.dll, the folder C:\app\zh-CN is trimmed of
            /// backslashes and cut after its last backslash to C:\app\. That parent is added to the
            /// search folders when it exists. The file-name check ignores case.
            /// </summary>
            private void CheckSatellitePath(string path)
            {
                string file = System.IO.Path.GetFileName(path);
                string dir = System.IO.Path.GetDirectoryName(path);

                if (file.ToLower().EndsWith(".resources.dll"))
                {
                    // 去掉尾部反斜杠
                    dir = dir.Trim(new char[] { '\\' });

                    // 找到语言
                    int index = dir.LastIndexOf("\\");
                    string culture = dir.Substring(index + 1, dir.Length - index - 1);

                    // 去掉语言简称信息
                    dir = dir.Substring(0, index + 1);

                    if (System.IO.Directory.Exists(dir))
                    {
                        _dirs.Add(dir);
                    }

                }
            }

            /// <summary>
            /// Each folder is listed for .dll and .exe files, and only files that RuntimeHelper
            /// accepts as .NET assemblies are loaded reflection-only to read their full names. A
            /// file that fails to load, or whose full name is already mapped from an earlier file,
            /// throws before _files.Add and is left out of both collections. The first file found
            /// for a name therefore wins.
            /// </summary>
            private void FindFiles()
            {
                foreach (string dir in _dirs)
                {
                    List<string> files = new List<string>();
                    files.AddRange(Directory.GetFiles(dir, "*.dll"));
                    files.AddRange(Directory.GetFiles(dir, "*.exe"));

                    foreach (string file in files)
                    {
                        if (RuntimeHelper.IsDotNetAssembly(file))
                        {
                            try
                            {
                                Assembly assembly = Assembly.ReflectionOnlyLoadFrom(file);
                                _assemblyMapping.Add(assembly.FullName, file);
                                _files.Add(file);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }            
#endregion
        }
        #endregion
    }
}
