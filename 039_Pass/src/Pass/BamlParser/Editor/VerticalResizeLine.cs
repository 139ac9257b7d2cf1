/*
 * A 2-unit-wide resize line with a left-right cursor that draws a 2-unit vertical stroke down its
 * left side in its Background brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Pass.BamlParser.Editor
{
    public class VerticalResizeLine : ResizeLine
    {
        public VerticalResizeLine()
        {
            Width = 2;
            Cursor = Cursors.SizeWE;
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawLine(new Pen(Background, 2), new Point(0, 0), new Point(0, ActualHeight));
        }
    }
}
