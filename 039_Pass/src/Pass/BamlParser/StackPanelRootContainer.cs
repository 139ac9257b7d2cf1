/*
 * Builds the root of a StackPanel-typed tree into a fresh StackPanel that clips its children to
 * its bounds. That panel is both the built instance and the outer element. Root list properties
 * are dropped, only the Resources dictionary reaches the base builder, and SetProperty always
 * declines.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    internal class StackPanelRootContainer : ClrObjectBuilder, IRootContainer
    {
        private StackPanel _container;

        public StackPanelRootContainer(BamlElement element)
                : base(element)
        {
            _container = new StackPanel();
            // Clipping keeps children that overflow the panel from drawing outside the root area.
            _container.ClipToBounds = true;
        }

        protected override bool CreateInstance()
        {
            Instance = _container;
            return true;
        }

        protected override void SetListProperty(BamlProperty property)
        {
        }

        protected override void SetDictionaryProperty(BamlProperty property)
        {
            if (property.PropertyDeclaration != null && property.PropertyDeclaration.Name == "Resources")
                base.SetDictionaryProperty(property);
        }

        public UIElement OuterContainerElement
        {
            get { return _container; }
        }

        public bool SetProperty(DependencyProperty dp, object value)
        {
            return false;
        }
    }
}
