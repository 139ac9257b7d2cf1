/*
 * Builds the value of an x:Static reference from the element's first argument. A ResourceName with
 * a property declaration is resolved by reflection as a static property, and its current value
 * becomes Instance. One without a declaration is looked up as a system resource by its Id.
 */
using System.Reflection;
using System.Windows;

namespace Pass.BamlParser
{
    internal class StaticExtensionBuilder : ClrObjectBuilder
    {
        public StaticExtensionBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder)
            : base(element, parent, parentBuilder)
        { }

        protected override bool CreateInstance()
        {
            if (Element.Arguments != null)
            {
                if (Element.Arguments.Count > 0)
                {
                    ResourceName resName = (Element.Arguments[0] as ResourceName);

                    if (resName != null)
                    {
                        if (resName.PropertyDeclaration != null)
                        {
                            return CreateInstanceFromPropertyDecl(resName.PropertyDeclaration);
                        }
                        else
                        {
                            Instance = WpfElements.GetSystemResourceById(resName.Id);
                            return true;
                        }
                    }
                }
            }

            // A missing argument or one that is not a ResourceName yields null while still
            // reporting success.
            Instance = null;
            return true;
        }

        /// <summary>
        /// Returns false when the property cannot be found or reading it throws, leaving Instance
        /// unchanged.
        /// </summary>
        private bool CreateInstanceFromPropertyDecl(PropertyDeclaration propDecl)
        {
            try
            {
                PropertyInfo propInfo = RuntimeHelper.GetPropertyByDeclaration(propDecl);

                if (propInfo == null)
                {
                    return false;
                }

                Instance = propInfo.GetValue(null, null);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
