/*
 * Loads assemblies for a parse target, from a file path or from an assembly name located through
 * an IDotNetAssemblyManager, and resolves type names against them. Loaded assemblies are cached by
 * lowercased original path and by full name, and resolved types by assembly-qualified name.
 * Failures are cached as well, so a failed load or type lookup is answered from the cache and not
 * retried. One loader is kept in a static field and reused while the main DLL path is unchanged.
 * Init must run before anything is loaded by name: it hooks the app domain's AssemblyResolve event
 * so missing dependencies go through the same caches, and Done unhooks it.
 */
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;

namespace DotNetCoreSupport.Common
{
    public class DotNetXAssemblyLoader : IDotNetXAssemblyLoader
    {
        private DotNetParseTarget ParseTarget;
        private IDotNetAssemblyManager AssemblyManager;
        private DotNetXAssembly MainFile;

        /// <summary>
        /// Holds the most recent loader. When CreateAssemblyLoader replaces it, the old instance's
        /// resolver is unhooked so the replaced loader stops answering AssemblyResolve.
        /// </summary>
        private static DotNetXAssemblyLoader OldInstance;

        /// <summary>
        /// Keyed by the lowercased original path, so paths that differ only in letter case share
        /// one entry.
        /// </summary>
        private Dictionary<string, DotNetXAssembly> LoadedAsmFiles = new Dictionary<string, DotNetXAssembly>();
        /// <summary>
        /// Keyed by the loaded assembly's FullName, or by the requested name when a lookup failed.
        /// </summary>
        private Dictionary<string, DotNetXAssembly> LoadedAsmNames = new Dictionary<string, DotNetXAssembly>();
        /// <summary>
        /// Keyed as "TypeName, AssemblyFullName". Entries that carry an Error stay here too.
        /// </summary>
        private Dictionary<string, DotNetXType> DefinedTypes = new Dictionary<string, DotNetXType>();

        private DotNetXAssemblyLoader(DotNetParseTarget target)
        {
            ParseTarget = target;
        }

        public static DotNetXAssemblyLoader CreateAssemblyLoader(DotNetParseTarget target)
        {
            if (OldInstance != null)
            {
                // Reuse needs a non-null main DLL path equal to the new target's. A reused loader
                // keeps its old ParseTarget object and its caches. A target without a main DLL
                // always gets a fresh loader with empty caches.
                if (OldInstance.ParseTarget.MainDllFile != null && OldInstance.ParseTarget.MainDllFile.Equals(target.MainDllFile))
                {
                    return OldInstance;
                }

                OldInstance.RemoveResolvingHandler();
            }

            // The new loader has no AssemblyManager and no resolver hooked until Init is called.
            OldInstance = new DotNetXAssemblyLoader(target);
            return OldInstance;
        }

        public void Init(IDotNetAssemblyManager assemblyManager)
        {
            AssemblyManager = assemblyManager;
            // The order matters: the resolver calls LoadAssemblyByName, which needs
            // AssemblyManager to be set already.
            AddResolvingHandler();
        }

        public void Done()
        {
            RemoveResolvingHandler();
        }

        private void AddResolvingHandler()
        {
            Thread.GetDomain().AssemblyResolve += AssemblyResolver;
        }

        private void RemoveResolvingHandler()
        {
            Thread.GetDomain().AssemblyResolve -= AssemblyResolver;
        }

        public bool LoadMainFile(IDotNetErrors errors)
        {
            if (ParseTarget.MainDllFile == null)
            {
                // No main DLL counts as success, with nothing loaded.
                return true;
            }

            if (MainFile != null && MainFile.OriginalAssemblyPath.Equals(ParseTarget.MainDllFile))
            {
                // A repeat call for the same file returns the earlier outcome without adding its
                // error to errors again.
                return !MainFile.IsError();
            }

            // Loaded as non-system, so it may be converted to 32 bit and is read from bytes.
            MainFile = LoadAssemblyFile(ParseTarget.MainDllFile, false);

            if (MainFile.IsError())
            {
                errors.AddError(MainFile.Error);
                return false;
            }

            //Check Main User Assembly Missing Types and External Assemblies
            try
            {
                // Enumerating DefinedTypes loads every type defined in the main assembly. When a
                // type depends on an assembly that cannot be found, the runtime throws
                // ReflectionTypeLoadException instead.
                LoadDefinedTypes(MainFile.Assembly);
            }
            catch (ReflectionTypeLoadException rtle)
            {
                // Each FileNotFoundException names one missing assembly, and it is listed only
                // when AddMissingAssembly returns true. Other loader exceptions are listed by
                // their message, and the whole report is logged as one error.
                if (rtle.LoaderExceptions != null && rtle.LoaderExceptions.Count() > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(string.Format("Missing assemblies in {0}:", ParseTarget.MainDllFile));
                    foreach (Exception exc in rtle.LoaderExceptions)
                    {
                        if (exc is FileNotFoundException)
                        {
                            FileNotFoundException fnf = exc as FileNotFoundException;
                            if (errors.AddMissingAssembly(fnf.FileName))
                            {
                                sb.AppendLine(fnf.FileName);
                            }
                        }
                        else
                        {
                            sb.AppendLine(DotNetLog.GetExceptionMessage(exc));
                        }
                    }
                    DotNetLog.Error(sb.ToString(), false);
                }
                else
                {
                    DotNetLog.AddError(rtle, errors);
                }
            }

            // Type-load problems are reported but not fatal: the main file itself loaded, so the
            // result is true.
            return true;
        }

        /// <summary>
        /// A cache hit by name returns at once. On a miss the manager locates the file, and a found
        /// file goes to LoadAssemblyFile, which caches it by path and by the assembly's own
        /// FullName rather than by fullName. A lookup failure or exception is cached under
        /// fullName, so the same name fails fast next time.
        /// </summary>
        public DotNetXAssembly LoadAssemblyByName(string fullName)
        {
            DotNetXAssembly info = GetAssemblyFromCacheByName(fullName);
            if (info != null)
            {
                return info;
            }

            info = new DotNetXAssembly();
            try
            {
                IDotNetAssembly assemblyInfo = AssemblyManager.FindAssembly(fullName);

                if (!assemblyInfo.IsError())
                {
                    info = LoadAssemblyFile(assemblyInfo.AssemblyPath, assemblyInfo.IsSystem);
                    return info;
                }

                info.Error = assemblyInfo.Error;
            }
            catch (Exception exc)
            {
                info.Error = DotNetLog.GetExceptionMessage(exc);
                // Exceptions also go to the manager's messages. Lookup errors from FindAssembly
                // only land in info.Error.
                AssemblyManager.GetMessages.AddError(info.Error);
            }

            AddAssemblyToCache(info, fullName);

            return info;
        }

        public DotNetXAssembly LoadAssemblyFile(string file, bool isSystem)
        {
            DotNetXAssembly info = GetAssemblyFromCacheByFileName(file);
            if (info != null)
            {
                return info;
            }

            info = new DotNetXAssembly()
            {
                OriginalAssemblyPath = file,
                AssemblyPath = file,
            };

            // Only non-system assemblies are converted, and only when the target framework is
            // 64-bit or MSIL. AssemblyPath then holds the path the manager returns.
            // OriginalAssemblyPath stays as the cache key and as the path LoadMainFile compares.
            if (ParseTarget.Framework.Is64BitOrMSIL && !isSystem)
            {
                try
                {
                    info.AssemblyPath = AssemblyManager.Convert64AssemblyTo32(file);
                }
                catch (Exception exc)
                {
                    DotNetLog.Fail(exc, file);
                    info.Error = string.Format("Cannot convert {0} to 32 bit: {1}", file, DotNetLog.GetExceptionMessage(exc));
                }
            }

            if (info.Error == null)
            {
                try
                {
                    // System assemblies load from their path. Others load from an in-memory byte
                    // array, so the resulting assembly has no file location and its dependencies
                    // come through AssemblyResolve.
                    if (isSystem)
                    {
                        info.Assembly = Assembly.LoadFrom(info.AssemblyPath);
                    }
                    else
                    {
                        byte[] bytes = File.ReadAllBytes(info.AssemblyPath);
                        info.Assembly = Assembly.Load(bytes);
                    }
                }
                catch (Exception exc)
                {
                    info.Error = DotNetLog.GetExceptionMessage(exc);
                    DotNetLog.Fail(exc, file);
                }
            }

            // Failed loads are cached by path as well, so a bad file is not attempted again.
            AddAssemblyToCache(info, null);

            return info;
        }

        private DotNetXAssembly GetAssemblyFromCacheByFileName(string file)
        {
            string lower = file.ToLower();
            if (LoadedAsmFiles.ContainsKey(lower))
            {
                return LoadedAsmFiles[lower];
            }

            return null;
        }

        private DotNetXAssembly GetAssemblyFromCacheByName(string fullName)
        {
            if (LoadedAsmNames.ContainsKey(fullName))
            {
                return LoadedAsmNames[fullName];
            }

            return null;
        }

        private void AddAssemblyToCache(DotNetXAssembly info, string fullName)
        {
            // A failed entry is cached by path when it has one and by the requested name when one
            // is given. A loaded assembly's FullName replaces the name passed in.
            if (info.OriginalAssemblyPath != null)
            {
                string lower = info.OriginalAssemblyPath.ToLower();
                LoadedAsmFiles[lower] = info;
            }

            if (info.Assembly != null)
            {
                fullName = info.Assembly.FullName;
            }

            if (fullName != null)
            {
                LoadedAsmNames[fullName] = info;
            }
        }

        private Assembly? AssemblyResolver(object? sender, ResolveEventArgs args)
        {
            try
            {
                string fullName = args.Name;

                // Names without a comma carry no version or culture parts. Returning null leaves
                // them to the runtime, and resolution through this handler fails.
                if (fullName.IndexOf(',') < 0)
                {
                    return null;
                }

                var item = LoadAssemblyByName(fullName);
                return item.Assembly;
            }
            catch (Exception exc)
            {
                // Exceptions are logged and not rethrown from the event handler, so the outcome
                // reported to the runtime is a failed resolution.
                DotNetLog.Fail(exc, "DotNetXAssemblyLoader.AssemblyResolver");
            }
            return null;
        }

        public DotNetXType ResolveType(string fullName)
        {
            int i = fullName.IndexOf(", ");
            if (i == -1)
            {
                // This error entry is not cached, so each call with such a name logs the error
                // again.
                string emsg = string.Format("ResolveType bad name {0}", fullName);
                DotNetLog.Error(emsg, true);
                return new DotNetXType() { Error = emsg };
            }

            string assemblyName = fullName.Substring(i + 2);
            string typeName = fullName.Substring(0, i);

            return ResolveType(assemblyName, typeName);
        }

        public DotNetXType ResolveType(string assemblyName, string typeName)
        {
            string fullName = typeName + ", " + assemblyName;
            // Failures are cached after being logged once. Later calls with the same key get the
            // same error entry without logging.
            DotNetXType info = GetTypeFromCache(fullName);
            if (info != null)
            {
                return info;
            }

            info = new DotNetXType();

            try
            {
                info.Type = FindType(assemblyName, typeName);
                if (info.Type == null)
                {
                    info.Error = string.Format("Type {0} not found in {1}", fullName, assemblyName);
                }
            }
            catch (Exception ex)
            {
                if (ex is SecurityException)
                {
                    DotNetLog.Check("TODO# SecurityException");
                }
                info.Error = DotNetLog.GetExceptionMessage(ex);
            }

            if (info.Error != null)
            {
                DotNetLog.Error(info.Error, true);
            }

            AddTypeToCache(info, fullName);

            return info;
        }

        private DotNetXType GetTypeFromCache(string fullName)
        {
            DefinedTypes.TryGetValue(fullName, out DotNetXType? value);
            return value;
        }

        private void AddTypeToCache(DotNetXType info, string fullName)
        {
            DefinedTypes[fullName] = info;
        }

        private Type FindType(string assemblyName, string typeName)
        {
            // The runtime's own binding is tried first. A miss there may itself raise
            // AssemblyResolve and so reach this loader.
            Type? type = Type.GetType(typeName + ", " + assemblyName);
            if (type != null)
            {
                return type;
            }

            //"System.Windows.Forms, Version=4.??.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"
            Assembly assembly = LoadAssemblyByName(assemblyName).Assembly!;

            // The null-conditional covers a failed load, whose Assembly is null, and falls through
            // to return null.
            type = assembly?.GetType(typeName);
            if (type != null)
            {
                return type;
            }

            if (!assemblyName.Contains(","))
            {
                DotNetLog.Check("TODO# FindType(,)");
            }

            // Returns null despite the non-nullable type; ResolveType turns that into a "not
            // found" error.
            return null!;
        }

        private void LoadDefinedTypes(Assembly asm)
        {
            foreach (TypeInfo t in asm.DefinedTypes)
            {
                // Only types with an assembly-qualified name are stored, keyed so that a later
                // ResolveType for the same qualified name is a cache hit.
                if (t.AssemblyQualifiedName != null)
                {
                    var info = new DotNetXType()
                    {
                        Type = t
                    };
                    AddTypeToCache(info, t.AssemblyQualifiedName);
                }
            }
        }
    }
}
