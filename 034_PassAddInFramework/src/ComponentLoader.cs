/*
 * Binds one component's implementing type to its framework base type, records which base methods
 * that type overrides, and creates the instance on first request. The constructor needs both types
 * and builds the method list at once. GetInstance then caches one instance for the loader's
 * lifetime, created either in the add-in's own domain or in the current one.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Initializes an instance of an Add-In component
    /// </summary>
    internal class ComponentLoader
    {
        Type _customComponentType;
        Type _targetComponentBase;
        bool _implementsBaseComponent;

        AddInComponent _componentInstance;

        List<string> _implementationList = new List<string>();
        public List<string> ImplementationList 
        { 
            get { return (_implementationList); }
        }

        int _addInIndex = -1;

        public ComponentLoader(Type customComponentType, Type targetComponentBase, int addInIndex)
        {
            if (customComponentType == null || targetComponentBase == null)
            {
                throw new ArgumentException();
            }

            _addInIndex = addInIndex;
            _customComponentType = customComponentType;
            _targetComponentBase = targetComponentBase;

            _implementsBaseComponent = _targetComponentBase.IsAssignableFrom(_customComponentType);

            DetectImplementedMethods();
        }

        void DetectImplementedMethods()
        {
            BindingFlags bindings = BindingFlags.Public | BindingFlags.Instance;

            // Public instance methods of the base, inherited ones included; explicit interface
            // implementations are not public, so they are never listed.
            MethodInfo[] methods = _targetComponentBase.GetMethods(bindings);

            foreach (MethodInfo method in methods)
            {
                if (this.OverridesMethod(method.Name))
                {
                    _implementationList.Add(method.Name);
                }
            }
        }
        
        public bool ImplementsBaseComponent
        {
            get { return (_implementsBaseComponent); }
        }
        
        public bool OverridesMethod(string methodName)
        {
            // A type not assignable to the base reports no overrides at all.
            if (_implementsBaseComponent == false)
            {
                return (false);
            }

            // A method counts only if the implementing type declares it itself. If B derives from
            // Parser and overrides ParseFile, DeclaringType is B and ParseFile is listed; if B
            // inherits ParseFile from an intermediate class, it is not listed.
            return (_customComponentType.GetMethod(methodName).DeclaringType == _customComponentType);
        }

        public AddInComponent GetInstance(AppDomain addinDomain, out bool instanceCreated)
        {
            // instanceCreated is true only on the call that actually builds the instance. A failed
            // cast leaves the cache empty, so the next call tries again.
            instanceCreated = false;

            if (_componentInstance == null)
            {
                if(addinDomain != AppDomain.CurrentDomain)
                {
                    // Created by assembly and type name inside the other domain and unwrapped for
                    // the caller.
                    _componentInstance = 
                        addinDomain.CreateInstanceAndUnwrap(_customComponentType.Assembly.FullName, _customComponentType.FullName) as AddInComponent;
                }
                else
                {
                    _componentInstance = Activator.CreateInstance(_customComponentType) as AddInComponent;
                }

                if (_componentInstance != null)
                {
                    instanceCreated = true;
                }
            }

            return (_componentInstance);
        }

    }
}
