/*
 * Builds a FrameworkElementFactory tree, the template form of an element, instead of a live
 * element. CreateInstance wraps the element's runtime type in a factory. Simple properties are
 * converted from their string form and stored as dependency-property values on the factory. Child
 * elements are built by nested builders of this same class and appended with AppendChild. Complex
 * property values are built by whichever builder RequestObjectBuilder chooses and stored as
 * factory values. The factory never attaches itself; the builder that created it appends or
 * assigns the result.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Pass.BamlParser.App;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    internal class FrameworkElementFactoryBuilder : ClrObjectBuilder
    {
        public FrameworkElementFactoryBuilder(BamlElement element, Object parent, ClrObjectBuilder parentBuilder)
            : base(element, parent, parentBuilder)
        {
        }

        protected override bool CreateInstance()
        {
            Type frameworkElementType = RuntimeHelper.GetTypeFromTypeDeclaration(Element.TypeDeclaration);

            // Only types that derive from FrameworkElement or FrameworkContentElement can be
            // described by a factory; any other type returns false and no Instance is created.
            if ((typeof(FrameworkElement).IsAssignableFrom(frameworkElementType)) ||
                (typeof(FrameworkContentElement).IsAssignableFrom(frameworkElementType)))
            {
                Instance = new FrameworkElementFactory(frameworkElementType);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing: the builder that created this one takes the finished factory itself, as
        /// BuildChild and SetListProperty below do with AppendChild.
        /// </summary>
        protected override void AddToParent(ClrObjectBuilder.BuildingContext context)
        { }

        protected override void SetValueProperty(BamlProperty property)
        {
            FrameworkElementFactory newObject = Instance as FrameworkElementFactory;

            // Name is stored on the factory itself rather than as a property value; a property
            // with no declaration goes to the conversion branch.
            if ((property.PropertyDeclaration != null) && (property.PropertyDeclaration.Name == "Name"))
            {
                newObject.Name = property.Value.ToString();
            }
            else
            {
                // The RuntimeProperty gets a null target because the value goes to the factory,
                // not to an object; only its converter and dependency property are used.
                RuntimeProperty runtimeProperty = new RuntimeProperty(property, null);
                string sourceValue = property.Value.ToString();

                // A value is dropped silently if it has no converter that accepts strings, if it
                // converts to null, or if it belongs to a plain CLR property with no dependency
                // property.
                if ((runtimeProperty.TypeConverter != null) &&
                    (runtimeProperty.TypeConverter.CanConvertFrom(typeof(string))))
                {
                    object value = runtimeProperty.ConvertFromString(sourceValue);

                    if ((value != null) && (runtimeProperty.Dp != null))
                    {
                        newObject.SetValue(runtimeProperty.Dp, value);
                    }
                }
            }
        }

        protected override void SetContentProperty(BamlProperty property)
        {
            FrameworkElementFactory newRecord = Instance as FrameworkElementFactory;
            IList valueList = property.Value as IList;

            // Text content goes to TextBlock.Text only when the factory's type is exactly
            // TextBlock; every other type, including subclasses, gets it through
            // ContentControl.ContentProperty.
            if (property.Value is string)
            {
                if (newRecord.Type == typeof(System.Windows.Controls.TextBlock))
                {
                    newRecord.SetValue(System.Windows.Controls.TextBlock.TextProperty, property.Value);
                }
                else
                {
                    newRecord.SetValue(ContentControl.ContentProperty, property.Value);
                }
            }
            else
            {
                // Otherwise the value is expected to be a list; items that are not BamlElements
                // are skipped.
                foreach (object valueObject in valueList)
                {
                    if (valueObject is BamlElement)
                    {
                        BuildChild(valueObject as BamlElement);
                    }
                }
            }
        }

        protected override void SetListProperty(BamlProperty property)
        {
            IList valueList = property.Value as IList;
            FrameworkElementFactory currentObject = Instance as FrameworkElementFactory;

            // Only the RowDefinition and ColumnDefinition items of a Grid list property become
            // child factories; all other list items and list properties are ignored.
            foreach (BamlElement valueObject in valueList)
            {
                if (property.PropertyDeclaration.DeclaringType.Name == "Grid")
                {
                    if ((valueObject.TypeDeclaration.Name == "RowDefinition") ||
                        (valueObject.TypeDeclaration.Name == "ColumnDefinition"))
                    {
                        FrameworkElementFactoryBuilder itemBuilder = new FrameworkElementFactoryBuilder(valueObject, null, this);
                        FrameworkElementFactory fef = itemBuilder.BuildObject() as FrameworkElementFactory;
                        currentObject.AppendChild(fef);
                    }
                }
            }
        }

        protected override void BuildChild(BamlElement element)
        {
            FrameworkElementFactory parent = Instance as FrameworkElementFactory;
            // The child builder receives this builder's Parent, not the factory, so every factory
            // in the tree shares the same parent object.
            FrameworkElementFactoryBuilder builder = new FrameworkElementFactoryBuilder(element, Parent, this);
            FrameworkElementFactory obj = builder.BuildObject() as FrameworkElementFactory;
            parent.AppendChild(obj);
        }

        protected override void BuildChild(BamlElement element, BamlProperty complexProperty)
        {
            FrameworkElementFactory parent = Instance as FrameworkElementFactory;
            // Here the child is a plain object rather than a factory, so RequestObjectBuilder
            // chooses the builder type; a null builder or null result skips the value.
            ClrObjectBuilder builder = RequestObjectBuilder(element, null, true);

            if (builder == null)
            {
                return;
            }

            object obj = builder.BuildObject();

            if (obj == null)
            {
                return;
            }

            // Only properties that resolve to a dependency property can be stored on a factory; a
            // failed SetValue is logged and the remaining properties still build.
            DependencyProperty dp = RuntimeHelper.GetDp(complexProperty.PropertyDeclaration);

            if (dp != null)
            {
                try
                {
                    parent.SetValue(dp, obj);
                }
                catch (Exception exception)
                {
                    BamlHelper.GetDotNetMessages().AddError("BuildChild " + DotNetLog.GetExceptionMessage(exception));
                }
            }
        }
    }
}
