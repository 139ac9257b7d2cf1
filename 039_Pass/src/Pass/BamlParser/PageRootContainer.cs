/*
 * Builds the root of a page-typed tree. One new Grid serves as both the built instance and the
 * outer element returned to callers. List properties on the root are dropped, dictionary
 * properties pass through only when named Resources, and SetProperty reports every direct property
 * set as unhandled.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DotNetCoreSupport;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    internal class PageRootContainer : ClrObjectBuilder, IRootContainer
    {
        private UIElement _instance, _designer;
        public PageRootContainer(BamlElement element)
		    :base(element)
	    {
            Grid grid = new Grid();
            _instance = grid;
            _designer = grid;
	    }

        public UIElement OuterContainerElement
        {
            get { return _designer; }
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
			// Other dictionary properties are ignored, so only the resource dictionary reaches the
			// base builder.
			if (property.PropertyDeclaration != null && property.PropertyDeclaration.Name == "Resources")
				base.SetDictionaryProperty(property);
		}
    }
}
