/*
 * Builds an object from a string by running it through the type converter of the element's
 * declared type. The instance is set from the converted content value instead of being
 * constructed.
 */
using System;
using System.ComponentModel;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    internal class UseConverterBuilder : ClrObjectBuilder
    {
        TypeConverter _converter;
        Type _type;

        public UseConverterBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder)
                : base(element, parent, parentBuilder)
        {
            _type = RuntimeHelper.GetTypeFromTypeDeclaration(Element.TypeDeclaration);
            // A converter named by an attribute wins. Otherwise TypeDescriptor is asked; if that
            // throws, the type is reloaded by its assembly-qualified name and asked again, and a
            // second failure propagates.
            _converter = TypeConverterHelper.FromAttribute(_type);

            if (_converter == null)
            {
                try
                {
                    _converter = TypeDescriptor.GetConverter(_type);
                }
                catch
                {
                    _type = Type.GetType(_type.FullName + ", " + _type.Assembly.FullName);
                    _converter = TypeDescriptor.GetConverter(_type);
                }
            }
        }

        protected override void SetContentProperty(BamlProperty property)
        {
            if (_converter == null)
                return;

            Instance = _converter.ConvertFromInvariantString(property.Value.ToString());
        }

		protected override bool CreateInstance()
		{
            // Abstract types cannot be constructed, so creation reports success and leaves the
            // instance to SetContentProperty.
            if (_type.IsAbstract)
            {
                return true;
            }

			return base.CreateInstance();
		}
	}
}
