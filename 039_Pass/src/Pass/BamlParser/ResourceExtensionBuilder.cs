/*
 * Resolves resource-reference markup extensions by key. The key comes from a ResourceKey property
 * or the extension's first argument; an x:Static argument is built directly instead.
 * CreateInstance first produces a DynamicResourceExtension, or the value it provides when the
 * parent builder's instance is a DependencyObject. AddToParent keeps that form only for dependency
 * properties and otherwise replaces it with the concrete resource. Lookup tries the enclosing
 * dictionary builder, building the entry on demand, then the Resources of each builder up the
 * chain, then the application's resources.
 */
using System.Windows;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    internal abstract class ResourceExtensionBuilder : ClrObjectBuilder
    {
        private string _resourceKey;
        /// <summary>
        /// The resource dicionary, in which this builder is located.
        /// (If it is located in a resource dictionary).
        /// </summary>
        private ResourceDictionaryBuilder _resourceDictionaryBuilder;

        public ResourceExtensionBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder)
            : base(element, parent, parentBuilder)
        {
            // Walks up from the parent builder to the nearest ResourceDictionaryBuilder; null
            // means the extension is not inside a dictionary.
            ClrObjectBuilder builder = parentBuilder;

            while (builder != null && !(builder is ResourceDictionaryBuilder))
            {
                builder = builder.ParentBuilder;
            }

            _resourceDictionaryBuilder = builder as ResourceDictionaryBuilder;
        }

        protected override void SetValueProperty(BamlProperty property)
        {
            if (property.PropertyDeclaration == null)
            {
                return;
            }

            // Properties other than ResourceKey are ignored, and the base setter is never called.
            if (property.PropertyDeclaration.Name == "ResourceKey")
            {
                _resourceKey = property.Value.ToString();
            }
        }

        protected override bool CreateInstance()
        {
            if (Element.Arguments.Count > 0)
            {
                BamlElement subElement = Element.Arguments[0] as BamlElement;

                // An x:Static argument is built as a static value; if a key was already set, the
                // code below still replaces this Instance.
                if ((subElement != null) && (subElement.TypeDeclaration.Name.ToLower() == "x:static"))
                {
                    StaticExtensionBuilder staticBuilder = new StaticExtensionBuilder(subElement, null, this);
                    Instance = staticBuilder.BuildObject();
                }
                else if (_resourceKey == null)
                {
                    if (subElement != null)
                    {
                        _resourceKey = GetResourceKeyFromExtensionElement(subElement);
                    }
                    else
                    {
                        // A non-element argument, such as a plain key string, is used through
                        // ToString.
                        _resourceKey = Element.Arguments[0].ToString();
                    }
                }
            }
            else
            {
                _resourceKey = GetResourceKeyFromExtensionElement(Element);
            }

            // Without a key, Instance stays whatever was built so far, possibly null, and true is
            // still returned.
            if (_resourceKey != null)
            {
                var dynamicResourceExtension = new DynamicResourceExtension(_resourceKey);

                if (ParentBuilder.Instance is DependencyObject)
                {
                    Instance = dynamicResourceExtension.ProvideValue(null);
                }
                else
                {
                    Instance = dynamicResourceExtension;
                }

                // With no parent object there is nothing to attach a dynamic reference to, so the
                // concrete resource is looked up at once.
                if (Parent == null)
                {
                    SetInstanceToConcreteResource();
                }
            }

            return true;
        }

        private string GetResourceKeyFromExtensionElement(BamlElement element)
        {
            foreach (BamlProperty property in element.Properties)
            {
                if (property.PropertyType == PropertyType.Value)
                {
                    if (property.PropertyDeclaration.Name == "ResourceKey")
                    {
                        return property.Value.ToString();
                    }
                }
            }

            return null;
        }

        protected override void AddToParent(ClrObjectBuilder.BuildingContext context)
        {
            if (Instance is DynamicResourceExtension)
            {
                // A dynamic reference is kept only when the target is a dependency property;
                // otherwise the concrete value is resolved and the base class attaches it.
                RuntimeProperty runtimeProperty = new RuntimeProperty(context.ParentProperty, Parent);

                if (runtimeProperty.IsDependencyProperty)
                {
                    runtimeProperty.SetValue(Instance, -1);
                    return;
                }
            }

            SetInstanceToConcreteResource();

            base.AddToParent(context);
        }

        /// <summary>
        /// Instance is replaced only when a value is found; any exception during lookup is
        /// swallowed and the previous Instance stays.
        /// </summary>
        private void SetInstanceToConcreteResource()
        {
            if (_resourceKey == null)
            {
                return;
            }

            try
            {
                object obj = null;

                if (_resourceDictionaryBuilder != null)
                {
                    obj = _resourceDictionaryBuilder.BuildChildByKey(_resourceKey);
                }

                if (obj == null)
                {
                    obj = FindParentResource(_resourceKey);
                }

                if (obj != null)
                {
                    Instance = obj;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Resources are checked from this builder upwards, so the nearest dictionary wins;
        /// Application.Current is tried last and may be absent.
        /// </summary>
        private object FindParentResource(object resKey)
        {
            ClrObjectBuilder builder = this;

            while (builder != null)
            {
                if (builder.Resources != null)
                {
                    if (builder.Resources.ContainsKey(resKey))
                    {
                        return builder.Resources.GetResource(resKey);
                    }
                }

                builder = builder.ParentBuilder;
            }

            if (Application.Current?.Resources != null)
            {
                if (Application.Current.Resources.Contains(resKey))
                {
                    return Application.Current.Resources[resKey];
                }
            }

            return null;
        }
    }
}
