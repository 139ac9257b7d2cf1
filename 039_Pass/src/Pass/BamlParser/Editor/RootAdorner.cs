/*
 * A ResizeAdorner without the translucent drag panel: CreatePanel returns false, so only the
 * corner thumbs and edge lines are built. Its constructor takes host and exchange in the reverse
 * order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser.Editor
{
    internal class RootAdorner : ResizeAdorner
    {
        public RootAdorner(UIElement adornedElement, string uid, bool isReadOnly, IWpfDataExchange exchange, DesignerHost host)
            : base(adornedElement, uid, isReadOnly, host, exchange)
        {
        }

        protected override bool CreatePanel
        {

            get
            {
                return false;
            }
        }
    }
}
