/*
 * Turns one parsed config file into loaded component types and hands out component instances on
 * request. The constructor reflects every definition: it may swap in a multi-version assembly,
 * stops early for a disabled add-in, and creates a separate application domain when isolation is
 * set. It then loads each component's assembly and builds a ComponentLoader keyed by the
 * component's base type. RequestComponent fetches or creates an instance and fills in the tools,
 * host add-in object and index that Initialize stored, so Initialize should run before components
 * are requested. Unload drops an isolated domain and marks the state invalid, so the next request
 * rebuilds everything.
 */
using System;
using System.Collections.Generic;
using Pass.AddIn.Core;
using System.Security.Permissions;
using System.Reflection;
using System.IO;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Describes an Add-In, and its registered components
    /// </summary>

    [SecurityPermission(SecurityAction.Demand, ControlAppDomain = true)]
    internal class AddInDescriptor
    {
        /// <summary>
        /// Position of this add-in in the manager's list; the domain name and every component's
        /// AddInIndex come from it.
        /// </summary>
        int _index = -1;

        ComponentDefinition _addinDef;
        ConfigFileInfo _addInConfigFile;

        ComponentCollection _managedComponents = new ComponentCollection();
        List<string> _implementationList = new List<string>();
        /// <summary>
        /// Starts as the current domain. CreateAppDomain replaces it when isolation is on, and
        /// Unload sets it to null.
        /// </summary>
        AppDomain _addinDomain = AppDomain.CurrentDomain;

        /// <summary>
        /// Set after a full reflection pass and cleared by Unload; RequestComponent reloads the
        /// add-in while it is false.
        /// </summary>
        bool _isValidState;

        bool _addinEnabled = true;
        public bool IsEnabled
        {
            get { return (_addinEnabled); }
        }

        CPAIAddIn _paiAddIn;
        public CPAIAddIn PAIAddIn
        {
            get { return (_paiAddIn); }
        }

        CPAIApplicationTools _apptools;
        public CPAIApplicationTools AppTools
        {
            get { return (_apptools); }
        }
        
        public List<string> ImplementationList 
        {
            get { return (_implementationList); }
        }

        public void Initialize(CPAIApplicationTools appTools, CPAIAddIn addin)
        {
            _apptools = appTools;
            _paiAddIn = addin;
        }

        public AddInDescriptor(ConfigFileInfo configFile, int addInIndex)
        {
            _index = addInIndex;
            _addInConfigFile = configFile;

            ReflectComponents();
            _isValidState = true;
        }

        void ReflectComponents()
        {
            // Cleared first so that a reload after Unload does not list the method names twice.
            _implementationList.Clear();

            // Runs before the loop, so the add-in definition's assembly name is already swapped
            // when the components are loaded.
            if (_addInConfigFile.IsMultiVer)
            {
                UpdateMultiVerAddInAssemblyFile();
            }

            foreach (ComponentDefinition definition in _addInConfigFile.Components)
            {
                Type componentBase = MarkupMapping.GetComponentTypeByTagName(definition.Name);

                // The config reader always puts the add-in definition first, so a disabled add-in
                // returns here before any loader exists. On a reload _addinDef is already set, so
                // this block is skipped and the domain made by ReloadAddIn is kept.
                if (_addinDef == null && componentBase == typeof(AddIn))
                {
                    _addinDef = definition;
                    AddInComponentDefinition addinDef = definition as AddInComponentDefinition;

                    if (addinDef.Enabled == false)
                    {
                        _addinEnabled = false;
                        return;
                    }

                    if (addinDef.Isolate)
                    {
                        // The domain is created before any component assembly loads, so all
                        // components of an isolated add-in share it.
                        CreateAppDomain(AddInManager.FrameworkLocation, _addInConfigFile.AddInPath);
                    }
                }

                Type implementedComponentType = GetImplementedComponentType(definition);

                if (implementedComponentType == null)
                {
                    throw new Exception("Could not find component type: " + definition.ToString());
                }

                // Loaders are keyed by the framework base type, so RequestComponent must ask for
                // that base type and not for the add-in's own subclass.
                ComponentLoader loader = new ComponentLoader(implementedComponentType, componentBase, _index);

                _implementationList.AddRange(loader.ImplementationList);
                _managedComponents.Add(componentBase, loader);
            }
        }

        private void UpdateMultiVerAddInAssemblyFile()
        {
            ComponentDefinition addinDef = _addInConfigFile.Components.Find(
                (x) => x.Name == MarkupMapping.AddInComponent);

            if (addinDef == null)
            {
                return;
            }

            // Any failure while probing is swallowed by the empty catch below, which leaves the
            // configured assembly in place.
            try
            {
                // Example: assembly Foo.dll becomes FooVer.dll in the add-in folder.
                string addinMultiVerLibPath = Path.Combine(_addInConfigFile.AddInPath, addinDef.Assembly).Replace(
                    ".dll", "Ver.dll");
                Assembly multiVerLib = Assembly.LoadFrom(addinMultiVerLibPath);

                if (multiVerLib == null)
                {
                    return;
                }

                // Example: class My.AddInComponent becomes MyVer.AddInMultiVer.
                string addinMultiVerClsName = addinDef.ClassName.Replace(".AddInComponent", "Ver.AddInMultiVer");
                Type multiVerType = multiVerLib.GetType(addinMultiVerClsName);

                if (multiVerType == null)
                {
                    return;
                }

                IAddInMultiVer addinMultiVer = Activator.CreateInstance(multiVerType) as IAddInMultiVer;
                if (addinMultiVer != null)
                {
                    string addinToLoad = addinMultiVer.GetAddInFileName();
                    // Only the assembly name changes; the class name in the definition stays as
                    // configured.
                    addinDef.SetAssembly(addinToLoad);
                }
            }
            catch
            {
            }
        }

        void CreateAppDomain(string basePath, string addinPath)
        {
            // The name is a fixed prefix plus the index, so each add-in in the manager's list gets
            // its own domain name.
            string name = "PassoloAddIn_" + this._index.ToString();
            AppDomainSetup setup = new AppDomainSetup();
            // The framework folder becomes the application base and the add-in folder the private
            // bin path of the new domain.
            setup.ApplicationBase = basePath;
            setup.PrivateBinPath = addinPath;

            _addinDomain = AppDomain.CreateDomain(name, null, setup); 
        }

        AppDomain CreateAppDomain(string name)
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AddInManager.FrameworkLocation;
            setup.PrivateBinPath = _addInConfigFile.AddInPath;

            return (AppDomain.CreateDomain(name, null, setup));
        }

        Assembly LoadAssembly(string path)
        {
            // no isolation... load to current domain
            if (_addinDomain == AppDomain.CurrentDomain)
            {
                return (Assembly.LoadFrom(path));
            }

            // In an isolated domain, AddInLoader.Load runs through DoCallBack on that domain, and
            // the Assembly it recorded is returned.
            AddInLoader loader = new AddInLoader(path);
            _addinDomain.DoCallBack(new CrossAppDomainDelegate(loader.Load));

            return (loader.Assembly);
        }

        Type GetImplementedComponentType(ComponentDefinition definition)
        {
            // addin assembly or component assembly
            string assemblyFile = definition.Assembly ?? this._addinDef.Assembly;

            // A definition without its own assembly uses the add-in definition's assembly. The
            // path is tried as given first, then relative to the add-in folder.
            if (File.Exists(assemblyFile) == false)
            {
                assemblyFile = Path.Combine(_addInConfigFile.AddInPath, assemblyFile);
            }

            // ReflectComponents turns a null result into an exception that names the definition.
            if (File.Exists(assemblyFile) == false)
            {
                // skip this definition
                return (null);
            }

            Assembly assembly = LoadAssembly(assemblyFile);
            // GetType returns null when the class is not in the assembly, and the caller reports
            // that the same way.
            Type type = assembly.GetType(definition.ClassName);

            return (type);
        }

        void ReloadAddIn()
        {
            // Always creates a new domain here, because Unload only changes state for add-ins that
            // were isolated.
            CreateAppDomain(AddInManager.FrameworkLocation, _addInConfigFile.AddInPath);
            ReflectComponents();
            _isValidState = true;
        }
        
        public AddInToken ToToken() 
        {
            // Path.Combine returns the assembly value unchanged when it is a rooted path.
            string addInPath = Path.Combine(_addInConfigFile.AddInPath, _addinDef.Assembly);

            if (File.Exists(addInPath) == false)
            {
                return (null);
            }

            return (new AddInToken(this._index, addInPath));
        }

        public T RequestComponent<T>() where T : AddInComponent
        {
            if (_isValidState == false)
            {
                // automatically reload AddIn if it is in an invalid state
                ReloadAddIn();
            }

            Type reqType = typeof(T);
            
            ComponentLoader loader;
            // An unregistered base type leaves loader null, and the method returns null.
            _managedComponents.TryGetValue(reqType, out loader);

            if (loader == null)
            {
                return default(T);
            }

            bool created = false;

            AddInComponent instance = loader.GetInstance(_addinDomain, out created);

            AddInComponentWithInstance pai7Instance = instance as AddInComponentWithInstance;
            if (pai7Instance != null)
            {
                // Components that carry an add-in instance get this add-in's own AddIn component
                // through the manager, which creates it on first request.
                pai7Instance.AddInInstance = AddInManager.RequestAddInComponent<AddIn>(_index);
            }
            
            // These are assigned on every request, so a later Initialize call still reaches
            // components that already exist.
            instance.ApplicationTools = _apptools;
            instance.PAIAddIn = this._paiAddIn;
            instance.AddInIndex = _index;

            if (instance.DefaultDomain == null)
            {
                instance.DefaultDomain = AppDomain.CurrentDomain;
            }

            // only call OnComponentCreated when instance is actually created
            if (created == true) 
            {
                // Runs after the properties above are set, so the hook can use them; later
                // requests return the cached instance without calling it.
                instance.OnComponentCreated();
            }


            return (instance as T);
        }

        public void Unload()
        {
            // called from the main addindomain

            if (_addinDomain != AppDomain.CurrentDomain)
            {
                // After unloading, the loaders and their cached instances are discarded, and the
                // invalid state makes the next RequestComponent call ReloadAddIn.
                AppDomain.Unload(_addinDomain);

                _isValidState = false;
                _managedComponents.Clear();
                _addinDomain = null;
            }
        }

        /// <summary>
        /// Carries a path into the add-in domain and keeps the loaded assembly for LoadAssembly to
        /// read back.
        /// </summary>
        [Serializable]
        class AddInLoader : MarshalByRefObject
        {
            string _path;
            Assembly _asm;

            public Assembly Assembly
            {
                get { return (_asm); }
            }

            public AddInLoader(string path)
            {
                _path = path;
            }

            public void Load()
            {
                // this gets called by the new domain
                try
                {
                    _asm = Assembly.LoadFrom(_path);
                }
                catch
                {
                    // Any load failure is replaced by an exception naming the path; the original
                    // exception is not passed on as its inner exception.
                    throw new System.Exception(string.Format("Failed loading assembly '{0}'", _path));
                }
            }
        }
    }
}
