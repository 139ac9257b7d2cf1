/*
 * Base for builders of objects with a Property/Value pair. The Property entry selects a dependency
 * property and keeps its type converter. The Value entry's string is then converted with that
 * converter before it goes to the base setter.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Pass.BamlParser
{
    internal abstract class PropertyValueBuilder : ClrObjectBuilder
    {
        private TypeConverter _converter;

        public PropertyValueBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder)
            : base(element, parent, parentBuilder)
        { }

        protected override void SetValueProperty(BamlProperty property)
        {
            try
            {
                // Properties named anything other than Property or Value are not passed to the
                // base class at all.
                if (property.PropertyDeclaration.Name == "Property")
                {
                    DependencyProperty dp=RuntimeHelper.GetDp(property.Value as PropertyDeclaration);
                    _converter = TypeConverterHelper.GetConverterFromDp(dp);
                    base.SetValueProperty(property);
                }

                // The converted value is in place only for the base call; the original is put back
                // afterwards so the BamlProperty is left unchanged. Any exception during
                // conversion or setting is swallowed and the property is skipped.
                if (property.PropertyDeclaration.Name == "Value")
                {
                    object originalValue = property.Value;

                    property.Value = _converter.ConvertFromInvariantString(property.Value.ToString());
                    base.SetValueProperty(property);

                    property.Value = originalValue;
                }
            }
            catch
            { }
        }
    }
}
