using System.Windows.Controls;
using System.Windows;
using DotNetCoreSupport.Common;
namespace Pass.BamlParser
{
    //designerroot: the actual root of the designer diplayed
    //elementhost: grid that can hold children displayed on the designer surface
    //designerSurface: a canvas on which the designerRoot and the elementhost are displayed
    internal class DesignerHost
    {
        private FrameworkElement _designerRoot;
        private Grid _elementHost;
        private DesignerSurface _surface;
        private IRootContainer _rootContainer;

        /// <summary>
        /// These frames and the tree are assigned from outside after construction.
        /// </summary>
        public Grid InnerFrame { get; set; }
        public Grid OuterFrame { get; set; }
        public Tree<VisualHierarchyItem> HierarchyTree { get; set; }

        internal DesignerHost(FrameworkElement root, Grid elementHost, DesignerSurface surface, IRootContainer rootContainer)
        {
            _designerRoot = root;
            _elementHost = elementHost;
            _surface = surface;
            _rootContainer = rootContainer;
        }

        public FrameworkElement DesignerRoot
        {
            get
            {
                return _designerRoot;
            }
        }

        public Grid ElementHost
        {
            get
            {
                return _elementHost;
            }
        }

        public IRootContainer RootContainer
        {
            get
            {
                return _rootContainer;
            }
        }

        public DesignerSurface Surface
        {
            get
            {
                return _surface;
            }
        }
    }
}
