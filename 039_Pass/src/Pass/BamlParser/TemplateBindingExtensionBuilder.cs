/*
 * Builds a TemplateBindingExtension from an element whose single argument names a dependency
 * property. Creation fails when there is not exactly one argument, when that argument is not a
 * property declaration, or when no dependency property resolves.
 */
using System.Windows;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    internal class TemplateBindingExtensionBuilder : ClrObjectBuilder
    {
        public TemplateBindingExtensionBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder)
			:base(element, parent, parentBuilder)
        {
        }

        protected override bool CreateInstance()
        {
            if (Element.Arguments.Count != 1)
                return false;

            PropertyDeclaration declaration = Element.Arguments[0] as PropertyDeclaration;
            if (declaration == null)
                return false;

            DependencyProperty dp = RuntimeHelper.GetDp(declaration);
            if (dp == null)
                return false;

            Instance = new TemplateBindingExtension(dp);
            return true;
        }

        /// <summary>
        /// Left empty, so this builder does not attach the built extension to the parent.
        /// </summary>
        protected override void AddToParent(ClrObjectBuilder.BuildingContext context)
        {
        }
    }
}
