/*
 * Carries a resize line's horizontal and vertical offset from its press point, preset to the
 * ResizeLineDragDelta routed event so RaiseEvent can route it directly.
 */
using System.Windows;

namespace Pass.BamlParser.Editor
{
    public class ResizeLineDragArgs : RoutedEventArgs
    {
        private double h;
        private double v;

        public ResizeLineDragArgs(double hChange, double vChange)
        {
            h = hChange;
            v = vChange;
            this.RoutedEvent = ResizeLine.ResizeLineDragDeltaEvent;
        }

        public double HorizontalChange
        {
            get { return h; }
        }

        public double VerticalChange
        {
            get { return v; }
        }
    }
}
