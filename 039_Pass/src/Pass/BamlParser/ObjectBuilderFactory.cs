/*
 * Picks the builder class for a BAML element from the element's resolved runtime type.
 * RequestBuilder first drops types that should not be built, returning null so callers skip the
 * element. It then sends abstract types to the converter builder and tests a fixed list of
 * specialised builders in order. Finally it falls back to a converter builder or the general
 * ClrObjectBuilder. Every test uses IsAssignableFrom, so the first matching base type wins and the
 * order of the checks decides which builder a derived type gets.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Pass.BamlParser
{
    internal class ObjectBuilderFactory
    {
        public static ClrObjectBuilder RequestBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder)
        {
            Type elementType = RuntimeHelper.GetTypeFromTypeDeclaration(element.TypeDeclaration);

            if (DisregardType(elementType))
            {
                return null;
            }

            // Abstract types cannot be instantiated, so they get a UseConverterBuilder rather than
            // a builder that creates an instance.
            if (elementType.IsAbstract)
            {
                return new UseConverterBuilder(element, parent, parentBuilder);
            }

            if (typeof(ComponentResourceKey).IsAssignableFrom(elementType))
            {
                // ComponentResourceKeyBuilder takes only the element, not the parent or parent
                // builder.
                return new ComponentResourceKeyBuilder(element);
            }

            // Build supported classes
            if (typeof(Condition).IsAssignableFrom(elementType))
            {
                return new ConditionBuilder(element, parent, parentBuilder);
            }

            // ControlTemplate derives from FrameworkTemplate, so this check has to stay before the
            // FrameworkTemplate one, or control templates would get the generic template builder.
            if (typeof(ControlTemplate).IsAssignableFrom(elementType))
            {
                return new ControlTemplateBuilder(element, parent, parentBuilder);
            }

            // The markup extension builders here and below are reachable only because
            // DisregardType lets these exact extension types through.
            if (typeof(DynamicResourceExtension).IsAssignableFrom(elementType))
            {
                return new DynamicResourceExensionBuilder(element, parent, parentBuilder);
            }

            if (typeof(Frame).IsAssignableFrom(elementType))
            {
                return new FrameBuilder(element, parent, parentBuilder);
            }

            if (typeof(FrameworkElementFactory).IsAssignableFrom(elementType))
            {
                return new FrameworkElementFactoryBuilder(element, parent, parentBuilder);
            }

            if (typeof(FrameworkTemplate).IsAssignableFrom(elementType))
            {
                return new FrameworkTemplateBuilder(element, parent, parentBuilder);
            }

            if (typeof(Image).IsAssignableFrom(elementType))
            {
                return new ImageBuilder(element, parent, parentBuilder);
            }

            if (typeof(NullExtension).IsAssignableFrom(elementType))
            {
                return new NullExtensionBuilder(element, parent, parentBuilder);
            }

            if (typeof(ResourceDictionary).IsAssignableFrom(elementType))
            {
                return new ResourceDictionaryBuilder(element, parent, parentBuilder);
            }

            if (typeof(Setter).IsAssignableFrom(elementType))
            {
                return new SetterBuilder(element, parent, parentBuilder);
            }

            if (typeof(StaticExtension).IsAssignableFrom(elementType))
            {
                return new StaticExtensionBuilder(element, parent, parentBuilder);
            }

            if (typeof(StaticResourceExtension).IsAssignableFrom(elementType))
            {
                return new StaticResourceExtensionBuilder(element, parent, parentBuilder);
            }

            if (typeof(TemplateBindingExtension).IsAssignableFrom(elementType))
            {
                return new TemplateBindingExtensionBuilder(element, parent, parentBuilder);
            }

            if (typeof(TriggerBase).IsAssignableFrom(elementType))
            {
                return new TriggerBaseBuilder(element, parent, parentBuilder);
            }

            if (typeof(ArrayExtension).IsAssignableFrom(elementType))
            {
                return new ArrayExtensionBuilder(element, parent, parentBuilder);
            }

            if (typeof(Expander).IsAssignableFrom(elementType))
            {
                return new ExpanderBuilder(element, parent, parentBuilder);
            }

            // Default builders
            if (RuntimeHelper.GetContentProperty(elementType) == null)
            {
                if ((typeof(IList).IsAssignableFrom(elementType) == false) &&
                    (typeof(DependencyObject).IsAssignableFrom(elementType) == false))
                {
                    return new UseConverterBuilder(element, parent, parentBuilder);
                }
            }

            return new ClrObjectBuilder(element, parent, parentBuilder);
        }

        /// <summary>
        /// Returns true for types the parser does not build: an unresolved null type, every markup
        /// extension except the six listed below, data templates, data, multi-data and event
        /// triggers, storyboards, BeginStoryboard and Binding.
        /// </summary>
        private static bool DisregardType(Type type)
        {
            if (type == null)
            {
                return true;
            }

            // Only these exact extension types pass; a subclass of one of them is still
            // disregarded, because equality is tested here rather than IsAssignableFrom.
            if (typeof(MarkupExtension).IsAssignableFrom(type))
            {
                if (type == typeof(DynamicResourceExtension))
                {
                    return false;
                }

                if (type == typeof(StaticResourceExtension))
                {
                    return false;
                }

                if (type == typeof(TemplateBindingExtension))
                {
                    return false;
                }

                if (type == typeof(StaticExtension))
                {
                    return false;
                }

                if (type == typeof(NullExtension))
                {
                    return false;
                }

                if (type == typeof(ArrayExtension))
                {
                    return false;
                }

                return true;
            }

            if (typeof(DataTemplate).IsAssignableFrom(type))
            {
                return true;
            }

            if (typeof(DataTrigger).IsAssignableFrom(type))
            {
                return true;
            }

            if (typeof(MultiDataTrigger).IsAssignableFrom(type))
            {
                return true;
            }

            if (typeof(EventTrigger).IsAssignableFrom(type))
            {
                return true;
            }

            if (typeof(Storyboard).IsAssignableFrom(type))
            {
                return true;
            }

            if (typeof(BeginStoryboard).IsAssignableFrom(type))
            {
                return true;
            }

            // Binding is matched by its full type name rather than through typeof.
            if (type.FullName == "System.Windows.Data.Binding")
            {
                return true;
            }

            return false;
        }
    }
}
