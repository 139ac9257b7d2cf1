/*
 * Resolves assembly references for Mono.Cecil when it reads a Silverlight assembly. The static
 * constructor finds the Silverlight runtime folder through a registry entry and preloads three
 * core assemblies. The instance constructor indexes every managed assembly next to the target by
 * both full and simple name. Resolve serves the core assemblies by simple name first, then the SDK
 * cache once InitSdkCache has filled it, then assemblies read lazily from the indexed files and
 * kept for reuse. Names that resolve nowhere are recorded in a failure list that callers can read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Mono.Cecil;

namespace Pass.Silverlight
{
    internal class SilverlightAssemblyResolver : IAssemblyResolver, IDisposable
    {
        private string _targetAssembly;
        /// <summary>
        /// Each definition is stored under both its full and its simple name, so one read serves a
        /// request in either form.
        /// </summary>
        private Dictionary<string, AssemblyDefinition> _cache = new Dictionary<string, AssemblyDefinition>();
        /// <summary>
        /// File paths keyed by full and by simple name. Indexer writes let a later file with the
        /// same name replace an earlier one instead of throwing.
        /// </summary>
        private Dictionary<string, string> _fullNameFileMapping = new Dictionary<string, string>();
        /// <summary>
        /// Stays null until InitSdkCache runs, and Resolve skips the SDK step while it is null.
        /// </summary>
        private Dictionary<string, AssemblyDefinition> _sdkCache;
        /// <summary>
        /// Only the keys matter, and every value stored is false.
        /// </summary>
        private Dictionary<string, bool> _failedAssemblyList = new Dictionary<string, bool>();

        public SilverlightAssemblyResolver(string targetAssembly)
        {
            _targetAssembly = targetAssembly;

            #region 把目标assembly文件夹下的assembly缓存以备parse
            var path = Path.GetDirectoryName(targetAssembly);
            // Indexes only the top level of the target's folder, because subfolders are not
            // scanned.
            NoteAssembliesFromPath(path);

            //resources dll需要特殊噢,因为它不是一个完整的程序集   
            if (targetAssembly.ToLower().EndsWith(".resources.dll") == true)
            {
                NoteAssembliesFromPath(path.Substring(0, path.LastIndexOf("\\")));

                var name = AssemblyName.GetAssemblyName(targetAssembly).Name.Replace(".resources", string.Empty);

                if (_fullNameFileMapping.ContainsKey(name) == false)
                {
                    throw new NotSupportedException();
                }
            }
            #endregion
        }

        /// <summary>
        /// Only the first call builds the cache, and later calls keep that result. Each SDK file
        /// present in the target folder is read at once and stored under the full name that
        /// Resolve's switch looks for. Missing files are simply left out.
        /// </summary>
        public void InitSdkCache()
        {
            if (_sdkCache == null)
            {
                _sdkCache = new Dictionary<string, AssemblyDefinition>();
                var targetPath = Path.GetDirectoryName(_targetAssembly);
                var file = Path.Combine(targetPath, @"System.Windows.Controls.dll");
                if (File.Exists(file))
                {
                    _sdkCache.Add("System.Windows.Controls, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", AssemblyDefinition.ReadAssembly(file));
                }
                file = Path.Combine(targetPath, @"System.Windows.Controls.Data.dll");
                if (File.Exists(file))
                {
                    _sdkCache.Add("System.Windows.Controls.Data, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", AssemblyDefinition.ReadAssembly(file));
                }
                file = Path.Combine(targetPath, @"System.Windows.Controls.Data.Input.dll");
                if (File.Exists(file))
                {
                    _sdkCache.Add("System.Windows.Controls.Data.Input, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", AssemblyDefinition.ReadAssembly(file));
                }
                file = Path.Combine(targetPath, @"System.Windows.Controls.Input.dll");
                if (File.Exists(file))
                {
                    _sdkCache.Add("System.Windows.Controls.Input, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", AssemblyDefinition.ReadAssembly(file));
                }
                file = Path.Combine(targetPath, @"System.Windows.Controls.Navigation.dll");
                if (File.Exists(file))
                {
                    _sdkCache.Add("System.Windows.Controls.Navigation, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", AssemblyDefinition.ReadAssembly(file));
                }
                file = Path.Combine(targetPath, @"System.Windows.Data.dll");
                if (File.Exists(file))
                {
                    _sdkCache.Add("System.Windows.Data, Version=2.0.5.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", AssemblyDefinition.ReadAssembly(file));
                }
            }
        }

        private void NoteAssembly(string filename)
        {
            // GetAssemblyName throws on files that are not assemblies, which is why callers filter
            // with IsDotNetAssembly first.
            var assemblyName = AssemblyName.GetAssemblyName(filename);
            _fullNameFileMapping[assemblyName.FullName] = filename;
            _fullNameFileMapping[assemblyName.Name] = filename;
        }

        private void NoteAssembliesFromPath(string path)
        {
            foreach (var file in Directory.GetFiles(path))
            {
                var lowerFile = file.ToLower();
                // Skips satellite resource files, Visual Studio hosting executables, .log.htm
                // files and anything that is not a managed PE image.
                if (lowerFile.Contains(".resources.dll") == false &&
                    lowerFile.EndsWith("vshost.exe") == false &&
                    lowerFile.EndsWith(".log.htm") == false &&
                    IsDotNetAssembly(file) == true)
                {
                    NoteAssembly(file);
                }
            }
        }

        /// <summary>  
        /// 重载了IAssemblyResolver的Resolve方法  
        /// </summary>  
        /// <param name="name"></param>  
        /// <returns></returns>  
        public AssemblyDefinition Resolve(AssemblyNameReference name)
        {
            return Resolve(name.FullName);
        }

        public AssemblyDefinition Resolve(AssemblyNameReference name, ReaderParameters parameters)
        {
            // The reader parameters are ignored, and the lookup is the same as the single-argument
            // overload.
            return Resolve(name);
        }

        public void Dispose()
        {
        }

        public AssemblyDefinition Resolve(string name)
        {
            string[] ss = name.Split(',');
            if (name == "System.Windows" || ss[0] == "System.Windows")
            {
                return _staticCache[DefaultAssemblies.FNSystemWindows];
            }
            else if (name == "System" || ss[0] == "System")
            {
                return _staticCache[DefaultAssemblies.FNSystem];
            }
            else if (name == "mscorlib" || ss[0] == "mscorlib")
            {
                return _staticCache[DefaultAssemblies.FNMsCorLib];
            }
            else if (_sdkCache != null)
            {
                AssemblyDefinition assembly = null;
                // An exact full-name match is tried first. Otherwise a bare simple name is
                // translated to its SDK full name, and if nothing is found, lookup falls through
                // to the file index.
                if (_sdkCache.TryGetValue(name, out assembly))
                {
                    return assembly;
                }
                else
                {
                    switch (name)
                    {
                        case DefaultSdkAssemblies.SysWinCtrl:
                            _sdkCache.TryGetValue(DefaultSdkAssemblies.FNSysWinCtrl, out assembly);
                            break;
                        case DefaultSdkAssemblies.SysWinCtrlData:
                            _sdkCache.TryGetValue(DefaultSdkAssemblies.FNSysWinCtrlData, out assembly);
                            break;
                        case DefaultSdkAssemblies.SysWinCtrlDataInput:
                            _sdkCache.TryGetValue(DefaultSdkAssemblies.FNSysWinCtrlDataInput, out assembly);
                            break;
                        case DefaultSdkAssemblies.SysWinCtrlInput:
                            _sdkCache.TryGetValue(DefaultSdkAssemblies.FNSysWinCtrlInput, out assembly);
                            break;
                        case DefaultSdkAssemblies.SysWinCtrlNav:
                            _sdkCache.TryGetValue(DefaultSdkAssemblies.FNSysWinCtrlNav, out assembly);
                            break;
                        case DefaultSdkAssemblies.SysWinData:
                            _sdkCache.TryGetValue(DefaultSdkAssemblies.FNSysWinData, out assembly);
                            break;
                    }

                    if (assembly != null)
                    {
                        return assembly;
                    }

                }
            }

            // A file that is read is cached under the names that Cecil reports, so a later request
            // in the other form hits the cache without another read.
            if (_cache.ContainsKey(name) == true)
            {
                return _cache[name];
            }
            else if (_fullNameFileMapping.ContainsKey(name) == true)
            {
                var definition = AssemblyDefinition.ReadAssembly(_fullNameFileMapping[name]);

                _cache[definition.Name.FullName] = definition;
                _cache[definition.Name.Name] = definition;

                return definition;
            }
            else
            {
                // The failure list is only written here and never consulted, so a failing name is
                // searched again in full on every request, yet it is listed once.
                if (_failedAssemblyList.ContainsKey(name) == false)
                {
                    _failedAssemblyList.Add(name, false);
                }
            }

            return null;
        }

        /// <summary>  
        /// 重载了IAssemblyResolver的AddSearchDirectory方法  
        /// 虽然没用  
        /// </summary>  
        /// <param name="directory"></param>  
        public void AddSearchDirectory(string directory)
        {
        }

        /// <summary>
        /// 静态资源
        /// </summary>
        private static Dictionary<string, AssemblyDefinition> _staticCache = new Dictionary<string, AssemblyDefinition>();

        /// <summary>
        /// silverlight目录
        /// </summary>
        private static string SilverlightPath;

        /// <summary>
        /// init static asmbmlies
        /// </summary>
        static SilverlightAssemblyResolver()
        {
            try
            {
                // Reads the default value of an InprocServer32 registry key and takes the server's
                // folder as the runtime folder. A missing key gives a null path, and the explicit
                // throw follows from that.
                SilverlightPath = (string)Registry.GetValue("HKEY_CLASSES_ROOT\\CLSID\\{DFEAF541-F3E1-4c24-ACAC-99C30715084A}\\InprocServer32", null, null);
                SilverlightPath = Path.GetDirectoryName(SilverlightPath);

                if (SilverlightPath == null)
                {
                    throw new NotSupportedException("Could not find Silverlight.");
                }
            }
            catch
            {
                // Rethrows unchanged. An exception in this static constructor leaves the type
                // unusable, so every later use fails with TypeInitializationException.
                throw;
            }

            // If any of these files is missing, ReadAssembly throws and type initialization fails
            // in the same way.
            _staticCache.Add(DefaultAssemblies.FNSystem, AssemblyDefinition.ReadAssembly(Path.Combine(SilverlightPath, "System.dll")));
            _staticCache.Add(DefaultAssemblies.FNSystemWindows, AssemblyDefinition.ReadAssembly(Path.Combine(SilverlightPath, "System.Windows.dll")));
            _staticCache.Add(DefaultAssemblies.FNMsCorLib, AssemblyDefinition.ReadAssembly(Path.Combine(SilverlightPath, "mscorlib.dll")));
        }

        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsDotNetAssembly(string fileName)
        {
            if (fileName.Length < 4)
            {
                return false;
            }

            // Only .exe and .dll files are checked further, and the extension test ignores case.
            string ext = fileName.ToLower().Substring(fileName.Length - 4, 4);
            if (ext != ".exe" && ext != ".dll")
            {
                return false;
            }

            // The file is opened outside the try, so a file that cannot be opened throws to the
            // caller instead of returning false.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                // The DOS header stores the PE header offset at byte 60, so a file of 60 bytes or
                // fewer cannot hold it.
                if (stream.Length <= 60)
                {
                    return false;  //  Too small for a valid PE  
                }
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    stream.Position = 60;
                    try
                    {
                        uint peheader = reader.ReadUInt32();
                        // Skips the 4-byte PE signature and the 20-byte COFF header to reach the
                        // optional header's magic number.
                        stream.Position = (long)(peheader + 24);
                        ushort magic = reader.ReadUInt16();
                        int bits = 0;
                        // 0x10b marks PE32 and 0x20b marks PE32+. The data directories begin 96 or
                        // 112 bytes into the optional header.
                        switch (magic)
                        {
                            case 0x10b:
                                bits = 96;
                                break;
                            case 0x20b:
                                bits = 112;
                                break;
                            default:
                                return false;
                        }

                        // The CLI header is data directory 14, at 14 × 8 = 112 bytes into the
                        // directories. For PE32 with the header at 128, this reads 128 + 24 + 96 +
                        // 112 = 360. A non-zero value means the image carries .NET metadata.
                        stream.Position = peheader + 24 + bits + 112;  // 112 is position of the cli header field  
                        return reader.ReadUInt32() != 0;
                    }
                    catch
                    {
                        // A header offset that points past the end of the file makes a read throw,
                        // and the file then counts as not managed.
                        return false;
                    }
                }
            }
        }

        public Dictionary<string, bool> GetFailedAssemblyList()
        {
            // Returns the live dictionary, so a caller that changes it changes the resolver's own
            // record.
            return _failedAssemblyList;
        }
    }
}
