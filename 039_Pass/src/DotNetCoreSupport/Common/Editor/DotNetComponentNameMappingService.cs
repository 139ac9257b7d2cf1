/*
 * Keeps a two-way map between wrapped components and resource names. Lookups unwrap or wrap
 * through DotNetComponent, so GetComponent returns the cached wrapper for a stored component, and
 * either lookup yields null when the key is unknown.
 */
#region Using directives

using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;

#endregion

namespace DotNetCoreSupport.Common.Editor
{
    public class DotNetComponentNameMappingService : IDotNetComponentNameMappingService
    {
        private Dictionary<IComponent, string> _objectResourceNameMapping;
        private Dictionary<string, IComponent> _resourceNameObjectMapping;

        /// <summary>
        /// Constructor creates the two directionary used to keep the map.
        /// </summary>
        public DotNetComponentNameMappingService()
        {
            _objectResourceNameMapping = new Dictionary<IComponent, string>();
            _resourceNameObjectMapping = new Dictionary<string, IComponent>();
        }

        /// <summary>
        /// Return the name to the component based on component
        /// </summary>
        public string GetComponentName(IDotNetComponent component)
        {
            string name = null;
            // The argument must be a DotNetComponent, since unwrapping casts to it.
            IComponent object1 = DotNetComponent.UnwrapComponent(component);
            if (_objectResourceNameMapping.TryGetValue(object1, out name))
            {
                return name;
            }
            return null;
        }

        /// <summary>
        /// Return the component based on the component name
        /// </summary>
        public IDotNetComponent GetComponent(string componentName)
        {
            IComponent object1 = null;
            if (_resourceNameObjectMapping.TryGetValue(componentName, out object1))
            {
                return DotNetComponent.WrapComponent(object1);
            }
            return null;
        }

        /// <summary>
        /// Set the component name corresponding to component param.
        /// </summary>
        public void AddComponentName(IDotNetComponent component, string name)
        {
            if (component == null || component.IsNull())
            {
                return;
            }

            IComponent component1 = DotNetComponent.UnwrapComponent(component);

            // Each direction is added only when its key is new, so the first name for a component
            // and the first component for a name are kept; later calls can leave the two maps
            // disagreeing.
            if (!_objectResourceNameMapping.ContainsKey(component1))
            {
                _objectResourceNameMapping.Add(component1, name);
            }
            if (!_resourceNameObjectMapping.ContainsKey(name))
            {
                _resourceNameObjectMapping.Add(name, component1);
            }
        }
    }
}
