/*
 * Builds a Setter from its Property and Value entries and discards it, by setting Instance to
 * null, whenever it cannot be used. Property resolves the dependency property and picks a type
 * converter for it. Value then converts a string with that converter, or builds an element value
 * with a nested builder. AddToParent is empty, so the setter is attached only in BuildFinished,
 * and only if Instance survived both steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

namespace Pass.BamlParser
{
    internal class SetterBuilder : ClrObjectBuilder
    {
        private TypeConverter _valueConverter;

        public SetterBuilder(BamlElement element, Object parent, ClrObjectBuilder parentBuilder)
            : base(element, parent, parentBuilder)
        { }

        protected override void SetValueProperty(BamlProperty property)
        {
            if (!ProcessProperty(property))
            {
                base.SetValueProperty(property);
            }
        }

        protected override void SetComplexProperty(BamlProperty property)
        {
            if (!ProcessProperty(property))
            {
                base.SetComplexProperty(property);
            }
        }

        protected override void AddToParent(ClrObjectBuilder.BuildingContext context)
        { }

        private bool ProcessProperty(BamlProperty property)
        {
            // Only Property and Value are handled here; other names fall through to the base
            // setters.
            switch (property.PropertyDeclaration.Name)
            {
                case "Property":
                    SetProperty(property);
                    break;
                case "Value":
                    SetValue(property);
                    break;
                default:
                    return false;
            }

            return true;
        }

        private void SetProperty(BamlProperty property)
        {
            if (Instance == null)
            {
                return;
            }

            // A Property value that is not a property declaration makes the whole setter unusable.
            PropertyDeclaration pd = (property.Value as PropertyDeclaration);

            if (pd == null)
            {
                Instance = null;
                return;
            }

            DependencyProperty dp = RuntimeHelper.GetDp(pd);

            // Setters that target an ICommand-typed property are dropped.
            if (dp.PropertyType == typeof(ICommand))
            {
                Instance = null;
                return;
            }

            (Instance as Setter).Property = dp;
            _valueConverter = TypeConverterHelper.GetConverterFromDp(dp);
        }

        private void SetValue(BamlProperty property)
        {
            if (Instance == null)
            {
                return;
            }

            object value = null;

            if (property.Value is BamlElement)
            {
                BamlElement bamlElement = (property.Value as BamlElement);

                // A NullExtension value stores null explicitly and, unlike other null results,
                // keeps the setter.
                if (bamlElement.TypeDeclaration.Name != "NullExtension")
                {
                    // Element values are built with the setter as parent; a result that is a
                    // Visual or ContentElement drops the setter.
                    ClrObjectBuilder builder = RequestObjectBuilder(bamlElement, Instance, false);

                    if (builder != null)
                    {
                        value = builder.BuildObject(new ClrObjectBuilder.BuildingContext(
                            ClrObjectBuilder.BuildingContextType.ComplexProperty, property));

                        if ((value is Visual) || (value is ContentElement))
                        {
                            Instance = null;
                            return;
                        }
                    }
                }
                else
                {
                    (Instance as Setter).Value = null;
                    return;
                }
            }
            else if (property.Value is string)
            {
                try
                {
                    // If Value is processed before Property, no converter is set yet and
                    // StringConverter keeps the string as it is; a failed conversion drops the
                    // setter.
                    if (_valueConverter == null)
                    {
                        _valueConverter = new StringConverter();
                    }

                    value = _valueConverter.ConvertFromInvariantString(property.Value.ToString());
                }
                catch
                {
                    Instance = null;
                    return;
                }
            }

            (Instance as Setter).Value = value;

            // Any other null result, such as an element with no builder or a value of another
            // kind, drops the setter.
            if (value == null)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Attaching happens here instead of in AddToParent, so a setter discarded at any step is
        /// never added.
        /// </summary>
        protected override void BuildFinished(ClrObjectBuilder.BuildingContext context)
        {
            if (Instance != null)
            {
                base.AddToParent(context);
            }
        }
    }
}
