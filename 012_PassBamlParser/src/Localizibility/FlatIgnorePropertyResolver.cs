/*
 * Applies a fixed, built-in list of WPF element types and properties that are never localized,
 * such as bindings, triggers, Setter targets and storyboard targets. InitializeRequest accepts
 * content, then rejects any property of a listed element type and any listed fully qualified
 * property name. It never reports text, and LocalizabilityResolver runs it first as a gate before
 * the other resolvers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Data;

namespace Pass.BamlParser.Localizibility
{
    class FlatIgnorePropertyResolver : ILocalizabilityResolver
    {
        /// <summary>
        /// Result of the last InitializeRequest; every path of that method assigns it.
        /// </summary>
        private bool _isLocalizable = false;

        #region FIELDS
        // dissable the localizablity of along list of types
        private static Dictionary<string, object> _typesToIgnoreLookup;

        /// <summary>
        /// Matched against the qualified property name, e.g. System.Windows.Setter.TargetName; only
        /// the keys are used.
        /// </summary>
        private static Dictionary<string, object> _propertiesToIgnoreLookup;
        #endregion

        #region STATICS

        static FlatIgnorePropertyResolver()
        {
            _typesToIgnoreLookup = new Dictionary<string, object>();
            // Matched against the element's qualified name by exact key, so types derived from
            // these entries are not covered.
            _typesToIgnoreLookup.Add("System.Windows.Condition", null);
            _typesToIgnoreLookup.Add("System.Windows.Data.Binding", null);
            _typesToIgnoreLookup.Add("System.Windows.Data.MultiBinding", null);
            _typesToIgnoreLookup.Add("System.Windows.Data.PriorityBinding", null);
            _typesToIgnoreLookup.Add("System.Windows.Data.BindingBase", null);
            _typesToIgnoreLookup.Add("System.Windows.DataTrigger", null);
            _typesToIgnoreLookup.Add("System.Windows.EventTrigger", null);
            _typesToIgnoreLookup.Add("System.Windows.MultiDataTrigger", null);
            _typesToIgnoreLookup.Add("System.Windows.MultiTrigger", null);
            _typesToIgnoreLookup.Add("System.Windows.Trigger", null);
            _typesToIgnoreLookup.Add("System.Windows.Markup.TypeExtension", null);

            _propertiesToIgnoreLookup = new Dictionary<string, object>();
            _propertiesToIgnoreLookup.Add("System.Windows.Setter.TargetName", null);
            _propertiesToIgnoreLookup.Add("System.Windows.Setter.Property", null);
            _propertiesToIgnoreLookup.Add("System.Windows.Condition.Binding", null);
            _propertiesToIgnoreLookup.Add("System.Windows.Controls.DefinitionBase.SharedSizeGroup", null);
            _propertiesToIgnoreLookup.Add("System.Windows.Media.Animation.Storyboard.TargetName", null);
            _propertiesToIgnoreLookup.Add("System.Windows.Media.Animation.Storyboard.TargetProperty", null);
            _propertiesToIgnoreLookup.Add("System.Windows.Media.Animation.ControllableStoryboardAction.BeginStoryboardName", null);
            _propertiesToIgnoreLookup.Add("System.Windows.Controls.ContentPresenter.ContentSource", null);
            _propertiesToIgnoreLookup.Add("System.Windows.Markup.XmlAttributeProperties.XmlSpace", null);
            _propertiesToIgnoreLookup.Add("System.Windows.Markup.XmlAttributeProperties.XmlnsDictionary", null);
            _propertiesToIgnoreLookup.Add("System.Windows.Markup.XmlAttributeProperties.XmlnsDefinition", null);
            _propertiesToIgnoreLookup.Add("System.Windows.Markup.XmlAttributeProperties.XmlNamespaceMaps", null);
            _propertiesToIgnoreLookup.Add("System.Windows.Controls.ItemsControl.DisplayMemberPath", null);
        }
        #endregion STATICS

        #region ILocalizabilityResolver Members
        public void InitializeRequest(Element parent, Property property)
        {
            // Content is accepted without looking at the element type, so content inside a listed
            // type still passes this gate.
            if (property.PropertyType == PropertyType.Content)
            {
                _isLocalizable = true;
                return;
            }

            // The property list is consulted only when the element type is not listed.
            _isLocalizable = ! IgnoreWholeType(parent);
            if (_isLocalizable)
            {
                _isLocalizable = ! IgnoreProperty(property);
            }
        }

        /// <summary>
        /// Checks if the whole type should be ignored 
        /// </summary>
        /// <param name="element">a current "baml element" element</param>
        /// <returns>true if the element type will be ignored</returns>
        private bool IgnoreWholeType(Element element)
        {
            // An element without a type declaration is never ignored as a whole.
            if (element.TypeDeclaration == null)
            {
                return false;
            }

            string full_name = AstTools.CreateFullQualifiedName(element);
            return _typesToIgnoreLookup.ContainsKey(full_name);
        }

        /// <summary>
        /// Checks if the current property should be ignored
        /// </summary>
        /// <param name="property">a baml element property</param>
        /// <returns>true if this property should be ignored</returns>
        private bool IgnoreProperty(Property property)
        {
            string full_name = AstTools.CreateFullQualifiedName(property);
            // A property whose name cannot be qualified is not ignored.
            if (full_name == null)
            {
                return false;
            }
            return _propertiesToIgnoreLookup.ContainsKey(full_name);
        }

        public bool IsLocalizable
        {
            get { return _isLocalizable; }
        }

        public bool IsTextual
        {
            get { return false; }
        }
        #endregion
    }
}
