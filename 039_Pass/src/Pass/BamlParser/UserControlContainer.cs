/*
 * Builds the root for any visual type that no more specific container handles. A new Grid is both
 * the built instance and the outer element returned to callers. Root list properties are dropped,
 * only the Resources dictionary is passed to the base builder, and SetProperty always returns
 * false.
 */
using System.Windows;
using System.Windows.Controls;
using DotNetCoreSupport;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    internal class UserControlContainer : ClrObjectBuilder, IRootContainer
    {
        private UIElement _instance, _designer;

        public UserControlContainer(BamlElement element)
            : base(element)
        {
            // One Grid fills both roles, so the outer element is the instance itself.
            Grid grid = new Grid();
            _instance = grid;
            _designer = grid;
        }

        public UIElement OuterContainerElement
        {
            get 
            {
                return _designer;
            }
        }

        protected override bool CreateInstance()
        {
            Instance = _instance;
            return true;
        }

        public bool SetProperty(DependencyProperty dp, object value)
        {
            return false;
        }

        protected override void SetListProperty(BamlProperty property)
        {
        }

        protected override void SetDictionaryProperty(BamlProperty property)
        {
            if (property.PropertyDeclaration != null && property.PropertyDeclaration.Name == "Resources")
                base.SetDictionaryProperty(property);
        }
    }
}
