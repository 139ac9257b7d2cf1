/*
 * Loads assemblies into the current AppDomain on demand for live reflection and answers
 * localizability questions from the loaded types. The constructor subscribes AssemblyResolver to
 * the domain's AssemblyResolve event, so failed loads in the domain pass through it. The resolver
 * tries the retargetable map, then the search folders (.exe across all folders, then .dll), then
 * the project's resource files once SetProject has been called. Names it cannot resolve are
 * remembered in _FailedAssemblyList and skipped later, except during CreateInstance, which
 * switches that check off. Reset empties the lists and the localizability cache but leaves the
 * event subscription in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.IO;
using System.Threading;
using System.ComponentModel;
using Pass.AddIn.Core;
using DnDotNet.ReflectionHelper;

namespace TelneRo.ReflectionHelper
{
    public class ReflectionAssemblyManager
    {
        StringCollection _AssemblyPaths;
        Dictionary<string, string> _RetargetableAssemblies;
        /// <summary>
        /// Full names the resolver gave up on, each mapped to the value _FileLoadError had at that
        /// moment.
        /// </summary>
        Dictionary<string, bool> _FailedAssemblyList;
        /// <summary>
        /// CodeBase paths of assemblies found in the search folders; project hits are not listed.
        /// </summary>
        List<string> _LoadedAssemblyList;

        /// <summary>
        /// Keys are a type full name for HasLocalizableProperties and
        /// "AssemblyQualifiedName::Property" for IsLocalizableProperty.
        /// </summary>
        Dictionary<string, bool> _PropertyLocalizableInfo;
        CPAIProject _Project;
        CPAIAddIn _AddIn;
        bool _FlagTypeOfExpressionOnly = false;
        /// <summary>
        /// Set when a load throws FileLoadException; no member of this class clears it, so every
        /// later failure entry records true as well.
        /// </summary>
        bool _FileLoadError = false;

        /// <summary>
        /// Last non-FileLoadException error from AssemblyLoad, rethrown by CreateInstance in place
        /// of the activator's own exception.
        /// </summary>
        Exception _loadException;

        /// <summary>
        /// When true, the resolver skips names already in _FailedAssemblyList and records new
        /// failures; CreateInstance turns it off for the duration of one activation.
        /// </summary>
        bool _checkFailedAssembly = true;

        public ReflectionAssemblyManager(StringCollection assemblyPaths, Dictionary<string, string> retargetableAssemblies, CPAIAddIn addin)
        {
            _RetargetableAssemblies = retargetableAssemblies;

            _AssemblyPaths = assemblyPaths;
            _FailedAssemblyList = new Dictionary<string, bool>();
            _LoadedAssemblyList = new List<string>();

            _PropertyLocalizableInfo = new Dictionary<string, bool>();

            _AddIn = addin;

            AddResolvingHandler(this.AssemblyResolver);
        }

        public bool isFileLoadError { get; set; }

        public void SetProject(CPAIProject project)
        {
            _Project = project;
        }

        /// <summary>
        /// The handler stays attached to the current domain until RemoveResolvingHandler is called
        /// with an equal delegate.
        /// </summary>
        public static void AddResolvingHandler(ResolveEventHandler resolver)
        {
            Thread.GetDomain().AssemblyResolve += resolver;
        }

        public static void RemoveResolvingHandler(ResolveEventHandler resolver)
        {
            Thread.GetDomain().AssemblyResolve -= resolver;
        }


        public void Reset()
        {
            _FailedAssemblyList.Clear();
            _LoadedAssemblyList.Clear();
            _PropertyLocalizableInfo.Clear();
        }

        /// <summary>
        /// Loads from CodeBase only when that file exists. Returns null on failure, flagging
        /// FileLoadException in _FileLoadError and keeping any other exception in _loadException.
        /// </summary>
        Assembly AssemblyLoad(AssemblyName assemblyName)
        {
            try
            {
                if (!File.Exists(assemblyName.CodeBase))
                {
                    return null;
                }
                return Thread.GetDomain().Load(assemblyName);
            }
            catch (System.IO.FileLoadException)
            {
                _FileLoadError = true;
            }
            catch (System.Exception e)
            {
                _loadException = e;
            }
            return null;
        }

        /// <summary>
        /// Activates typeFullName from assemblyName with failure caching off, so dependencies that
        /// failed before are searched again and new failures are not recorded. If a dependency load
        /// threw during activation, that exception is rethrown instead of the activator's, and the
        /// check is switched back on in every case.
        /// </summary>
        public object CreateInstance(string assemblyName, string typeFullName)
        {
            _checkFailedAssembly = false;
            _loadException = null;

            try
            {
                var instance = Activator.CreateInstance(assemblyName, typeFullName);
                return instance.Unwrap();
            }
            catch (Exception e)
            {
                if (_loadException != null)
                    throw _loadException;
                else
                    throw e;
            }
            finally
            {
                _checkFailedAssembly = true;
            }
        }

        /// <summary>
        /// The finally clears the type-of-expression flag after every resolve, so
        /// FlagTypeOfExpressionOnly covers exactly the next resolve event, whatever its outcome.
        /// </summary>
        public Assembly AssemblyResolver(object sender, ResolveEventArgs args)
        {
            try
            {
                string originalname = args.Name;
                {
                    if (_checkFailedAssembly)
                    {
                        if (_FailedAssemblyList.ContainsKey(args.Name))
                        {
                            return null;
                        }
                    }

                    string retargetablename;
                    // A mapped name is loaded with Assembly.Load; an exception there is not caught
                    // and leaves the handler.
                    if (_RetargetableAssemblies.TryGetValue(originalname, out retargetablename))
                    {
                        Assembly ra = Assembly.Load(retargetablename);
                        if (ra != null)
                        {
                            return ra;
                        }
                    }

                    AssemblyName assemblyName = new AssemblyName();
                    Assembly assembly = null;
                    int endIndex = args.Name.IndexOf(',');
                    if (endIndex < 0)
                        return null;

                    string dll1 = args.Name.Substring(0, endIndex) + ".exe";
                    string dll2 = args.Name.Substring(0, endIndex) + ".dll";
                    isFileLoadError = false;
                    // Every folder is tried for the .exe before any folder is tried for the .dll.
                    for (int i = 0; i < _AssemblyPaths.Count; i++)
                    {
                        assemblyName.CodeBase = _AssemblyPaths[i] + "\\" + dll1;
                        if ((assembly = AssemblyLoad(assemblyName)) != null)
                        {
                            // Under the type-of-expression flag a hit is returned without being
                            // listed.
                            if (!_FlagTypeOfExpressionOnly)
                            {
                                _LoadedAssemblyList.Add(assemblyName.CodeBase);
                            }
                            return assembly;
                        }
                    }

                    for (int i = 0; i < _AssemblyPaths.Count; i++)
                    {
                        assemblyName.CodeBase = _AssemblyPaths[i] + "\\" + dll2;
                        if ((assembly = AssemblyLoad(assemblyName)) != null)
                        {
                            if (!_FlagTypeOfExpressionOnly)
                            {
                                _LoadedAssemblyList.Add(assemblyName.CodeBase);
                            }
                            return assembly;
                        }
                    }

                    // Project lookup needs SetProject to have been called and a non-null add-in;
                    // hits here are not listed in _LoadedAssemblyList.
                    if (_Project != null && _AddIn != null)
                    {
                        assembly = FindAssemblyInProject(dll1);
                        if (assembly != null)
                            return assembly;
                        assembly = FindAssemblyInProject(dll2);
                        if (assembly != null)
                            return assembly;
                    }

                    // Recorded only while the check is on, so failures during CreateInstance leave
                    // no trace.
                    if (_checkFailedAssembly)
                    {
                        _FailedAssemblyList.Add(args.Name, _FileLoadError);
                    }
                    return null;
                }
            }
            finally
            {
                // always reset FlagTypeOfExpressionOnly
                _FlagTypeOfExpressionOnly = false;
            }
        }

        /// <summary>
        /// Asks the project for the add-in's resource file of that name and loads it when the file
        /// exists; any exception gives null.
        /// </summary>
        Assembly FindAssemblyInProject(string filename)
        {
            AssemblyName assemblyName = new AssemblyName();
            try
            {
                string resfilePath = _Project.GetResFile(_AddIn, filename);
                if (resfilePath != null)
                    if (File.Exists(resfilePath))
                    {
                        assemblyName.CodeBase = resfilePath;
                        return Thread.GetDomain().Load(assemblyName);
                    }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Cached by type full name. GetProperties returns public properties including inherited
        /// ones, and GetCustomAttributes(true) includes inherited attributes, so no explicit
        /// base-type walk is needed. Any exception counts as false and is cached; ex is always left
        /// null.
        /// </summary>
        public bool HasLocalizableProperties(Type tp, ref UnresolvedTypeException ex)
        {
            ex = null;
            ex = null;
            string fullname = tp.FullName;
            if (_PropertyLocalizableInfo.ContainsKey(fullname))
            {
                return _PropertyLocalizableInfo[fullname];
            }

            try
            {

                tp.GetProperties();
                PropertyInfo[] props = tp.GetProperties();
                foreach (PropertyInfo pi in props)
                {
                    object[] attrs = pi.GetCustomAttributes(true);
                    foreach (Attribute attr in attrs)
                    {

                        if (attr.GetType().FullName.Equals("System.ComponentModel.LocalizableAttribute") && ((LocalizableAttribute)attr).IsLocalizable)
                        {
                            _PropertyLocalizableInfo[fullname] = true;
                            return true;
                        }
                    }
                }
            }
            catch
            {

            }

            _PropertyLocalizableInfo[fullname] = false;
            return false;
        }

        /// <summary>
        /// True only when tp has no public property of that name and either the name is "Items" on
        /// a type whose full name ends in "+ObjectCollection", or the name is "Nodes".
        /// </summary>
        public static bool IsItemObjectCollection(Type tp, string propertyname)
        {
            if (tp.GetProperty(propertyname) != null)
                return false;

            return (propertyname.Equals("Items") && tp.FullName.EndsWith("+ObjectCollection")) || propertyname.Equals("Nodes");
        }

        /// <summary>
        /// ClientSize is always treated as localizable. When GetProperty throws, for example
        /// AmbiguousMatchException for a name declared more than once, ex carries the message and
        /// nothing is cached. A missing property is localizable only for the item collections
        /// recognised by IsItemObjectCollection. A property without Localizable(true) ends up
        /// cached as false.
        /// </summary>
        public bool IsLocalizableProperty(Type tp, string propertyname, ref UnresolvedTypeException ex)
        {
            string fullname = tp.AssemblyQualifiedName + "::" + propertyname;
            if (_PropertyLocalizableInfo.ContainsKey(fullname))
            {
                return _PropertyLocalizableInfo[fullname];
            }
            if (propertyname.Equals("ClientSize"))
            {
                _PropertyLocalizableInfo[fullname] = true;
                return true;
            }

            try
            {
                PropertyInfo pi;
                try
                {
                    pi = tp.GetProperty(propertyname);
                }
                catch (Exception e)
                {
                    ex = new UnresolvedTypeException(e.Message);
                    return false;
                }
                if (pi == null)
                {
                    if (IsItemObjectCollection(tp, propertyname))
                    {
                        _PropertyLocalizableInfo[fullname] = true;
                        return true;
                    }
                    _PropertyLocalizableInfo[fullname] = false;
                    return false;
                }
                object[] attrs = pi.GetCustomAttributes(true);
                foreach (Attribute attr in attrs)
                {
                    string s = attr.GetType().FullName;

                    if (s.Equals("System.ComponentModel.DesignerSerializationVisibility"))
                    {
                        _PropertyLocalizableInfo[fullname] = false;
                        return false;
                    }

                    if (s.Equals("System.ComponentModel.LocalizableAttribute") && ((LocalizableAttribute)attr).IsLocalizable)
                    {
                        _PropertyLocalizableInfo[fullname] = true;
                        return true;
                    }
                }
            }
            catch
            {

            }

            _PropertyLocalizableInfo[fullname] = false;
            return false;
        }

        public void FlagTypeOfExpressionOnly()
        {
            _FlagTypeOfExpressionOnly = true;
        }

        /// <summary>
        /// Returns the live dictionary, so callers see later additions, and Reset clears it for
        /// them too.
        /// </summary>
        public Dictionary<string, bool> GetFailedAssemblyList()
        {
            return _FailedAssemblyList;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so later resolves and Reset show through.
        /// </summary>
        public List<string> GetLoadedAssemblyFileList()
        {
            return _LoadedAssemblyList;
        }
    }
}
