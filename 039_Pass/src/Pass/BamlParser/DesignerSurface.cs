/*
 * A canvas that holds ResizeAdorner children and lets the user drag them with the left mouse
 * button. A press on a DragPanel walks up the visual tree to its ResizeAdorner and records the
 * pointer position. Each move with the button held passes the offset since the last position to
 * that adorner's DragDelta, and release calls DragFinished. The three preview handlers share the
 * dragging flag, the last position and the adorner field, so they depend on running in press,
 * move, release order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Pass.BamlParser.Editor;
using DotNetCoreSupport.Common;
namespace Pass.BamlParser
{
    internal class DesignerSurface : Canvas
    {
        public DesignerSurface()
        {
            // A Transparent brush, unlike no background, makes the empty canvas area hit-testable,
            // so presses there still reach the surface.
            this.Background = Brushes.Transparent;
        }

        public void AddAdorner(ResizeAdorner adorner)
        {
            this.Children.Add(adorner);
        }
        public void ClearAdorners()
        {

            this.Children.Clear();
        }

        private bool _isDragging = false;
        private double _lastX;
        private double _lastY;
        private ResizeAdorner _draggingAdorner;

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            DependencyObject visual = VisualTreeHelper.HitTest(this, e.GetPosition(this)).VisualHit;

            if (visual is DragPanel)
            {
                DependencyObject parent = visual;
                // The loop compares the exact type, so a subclass of ResizeAdorner is passed over;
                // if no ResizeAdorner sits above the hit panel, the press is ignored and no drag
                // starts.
                while (parent.GetType() != typeof(ResizeAdorner))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                    if (parent == null)
                        return;
                }
                _draggingAdorner = parent as ResizeAdorner;
                _lastX = e.GetPosition(this).X;
                _lastY = e.GetPosition(this).Y;
                _isDragging = true;
            }

        
        }
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Moves are ignored unless a press on a DragPanel started the drag, even while the
                // button is held.
                if (_isDragging)
                {
                    Point pos = e.GetPosition(this);
                    double xDelta = pos.X - _lastX;
                    double yDelta = pos.Y - _lastY;
                    // Example: last point (100, 50) and pointer now at (104, 47) give deltas 4 and
                    // -3; the stored point becomes (104, 47), so the next move reports only new
                    // motion.
                    _draggingAdorner.DragDelta(xDelta, yDelta);
                    _lastX = pos.X;
                    _lastY = pos.Y;
                }
            }
        }
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Clearing the flag stops move handling; the next press sets the flag and the last
            // point again before any delta is computed.
            _isDragging = false;
            _lastX = 0d;
            _lastY = 0d;
            if(_draggingAdorner != null)
            {
                _draggingAdorner.DragFinished();
            }            
        }

        private Thickness _designerMargin;
        public Thickness DesignerMargin
        {
            get
            {
                return _designerMargin;
            }
            set
            {
                _designerMargin = value;
            }
        }
    }
}
