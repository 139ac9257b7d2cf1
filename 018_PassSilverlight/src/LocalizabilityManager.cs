/*
 * Decides whether a XAML property is localizable by checking its dotted qualified name against a
 * fixed list of properties that hold identifiers, paths, bindings, template parts or other values
 * not shown as text. The static constructor loads the list once into a dictionary used as a set.
 * IsLocalizable asks the property for its name through MakeName and answers false only on an exact
 * match.
 */
using System;
using System.Collections.Generic;

namespace Pass.Silverlight
{
    internal class LocalizabilityManager
    {
        /// <summary>
        /// Used only as a set for fast lookup, and every value is null. The default comparer is
        /// ordinal and case-sensitive.
        /// </summary>
        private static Dictionary<string, object> _propertiesToIgnore;

        private static string[] _ignoreList;

        static LocalizabilityManager()
        {
            _propertiesToIgnore = new Dictionary<string, object>();

            // Each entry is a namespace-qualified type name followed by a property name. Entries
            // must be unique, because Add throws on a duplicate, and a throw inside this static
            // constructor makes the whole class unusable.
            _ignoreList = new string[]{
									  "System.Windows.ResxDescriptionAttribute.Description",
									  "System.Windows.Resx.InternalSyncObject",

									  "System.Windows.FrameworkElement.Name",
									  "System.Windows.FrameworkElement.DataContext",
									  "System.Windows.RoutedEventArgs.OriginalSource",
									  "System.Windows.AssemblyPart.Source",            
									  "System.Windows.VisualState.Name",
									  "System.Windows.Media.VideoBrush.SourceName",
									  "System.Windows.Media.TimelineMarker.Type",
									  "System.Windows.Documents.Inline.Name",
									  "System.Windows.Documents.Glyphs.Indices",
									  "System.Windows.Controls.Control.DefaultStyleKey",
									  "System.Windows.Controls.PasswordBox.Password",
                                      "System.Windows.Controls.ItemsControl.DisplayMemberPath",    //重要
									  "System.Windows.Data.Binding.Source",
									  "System.Windows.Data.Binding.ConverterParameter",
									  "System.Windows.DependencyPropertyChangedEventArgs.OldValue",
									  "System.Windows.DependencyPropertyChangedEventArgs.NewValue",
									  "System.Windows.PropertyPath.Path",
									  "System.Windows.Data.WeakPropertyChangedListener.Source",
									  "System.Windows.TemplatePartAttribute.Name",
									  "System.Windows.DependencyProperty.Name",
									  "System.Windows.CoreDependencyProperty.Name",
									  "System.Windows.CustomDependencyProperty.Name",
									  "System.Windows.Deployment.EntryPointAssembly",
									  "System.Windows.Deployment.EntryPointType",
									  "System.Windows.Deployment.RuntimeVersion",
									  "System.Windows.Controls.Primitives.Selector.SelectedItem",
									  "System.Windows.Controls.RadioButton.GroupName",
									  "System.Windows.TemplateVisualStateAttribute.Name",
									  "System.Windows.TemplateVisualStateAttribute.GroupName",
									  "System.Windows.VisualStateGroup.Name",
									  "System.Windows.VisualTransition.From",
									  "System.Windows.VisualTransition.To", 
									  "System.Windows.Markup.ContentPropertyAttribute.Name",
									  "System.Windows.Markup.XmlLanguage.IetfLanguageTag",
									  "System.Windows.Markup.XmlnsDefinitionAttribute.AssemblyName",
									  "System.Windows.Markup.XmlnsDefinitionAttribute.ClrNamespace",
									  "System.Windows.Markup.XmlnsDefinitionAttribute.XmlNamespace",
									  "System.Windows.Markup.XmlnsPrefixAttribute.XmlNamespace",
									  "System.Windows.Markup.XmlnsPrefixAttribute.Prefix",
									  "System.Windows.Media.FontFamily.Source",
									  "System.Windows.PropertyMetadata.DefaultValue",
									  "System.Windows.StyleTypedPropertyAttribute.Property",
                                      "System.Windows.Media.Animation.Storyboard.TargetName"
			                        };

            // Copies the array into the dictionary so that each query is a hash lookup rather than
            // a scan of the whole list.
            foreach (var item in _ignoreList)
            {
                _propertiesToIgnore.Add(item, null);
            }
        }

        public static bool IsLocalizable(XamlProperty property)
        {
            // Lookup is exact, so only a name spelled exactly like a list entry is excluded. For
            // example, "System.Windows.Controls.PasswordBox.Password" gives false, while any name
            // that is not in the list gives true.
            string name = property.MakeName();

            // A property with no name cannot match any entry, so it is kept as localizable rather
            // than excluded.
            if (name == null)
            {
                return true;
            }

            if (_propertiesToIgnore.ContainsKey(name) == true)
            {
                return false;
            }

            return true;
        }
    }
}
