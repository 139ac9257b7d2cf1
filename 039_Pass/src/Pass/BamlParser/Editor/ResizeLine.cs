/*
 * Base class for ResizeAdorner's edge lines. A left press captures the mouse, and each later move
 * of 8 units or more from the press point raises ResizeLineDragDelta with that offset. The release
 * raises ResizeLineDragFinished. Both are bubbling routed events, and IsAdornerReadOnly is shared
 * with ResizeAdorner and inherited from it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pass.BamlParser.Editor
{
    public abstract class ResizeLine : Control
    {
        private bool _isDragging;
        private Point _startPoint;

        public static readonly RoutedEvent ResizeLineDragDeltaEvent = EventManager.RegisterRoutedEvent("ResizeLineDragDelta", RoutingStrategy.Bubble, typeof(ResizeLineDragDeltaHandler), typeof(ResizeLine));
        public static readonly RoutedEvent ResizeLineDragFinishedEvent = EventManager.RegisterRoutedEvent("ResizeLineDragFinished", RoutingStrategy.Bubble, typeof(ResizeLineDragFinishedHandler), typeof(ResizeLine));
        public static readonly DependencyProperty IsAdornerReadOnlyProperty;

        public ResizeLine()
        {
        }

        /// <summary>
        /// AddOwner shares the adorner's property, and the metadata override keeps Inherits on for
        /// this type so each line picks up its adorner's read-only value.
        /// </summary>
        static ResizeLine()
        {
            IsAdornerReadOnlyProperty = ResizeAdorner.IsAdornerReadOnlyProperty.AddOwner(typeof(ResizeLine));
            FrameworkPropertyMetadata metaData = new FrameworkPropertyMetadata();
            metaData.Inherits = true;
            IsAdornerReadOnlyProperty.OverrideMetadata(typeof(ResizeLine), metaData);
        }

        protected bool IsAdornerReadOnly
        {
            get { return (bool)GetValue(IsAdornerReadOnlyProperty); }
        }

        /// <summary>
        /// A read-only line gets the arrow cursor in place of the resize cursor its subclass sets;
        /// the adorner wires no drag handlers in that case.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (IsAdornerReadOnly)
            {
                Cursor = Cursors.Arrow;
            }
        }

        public event ResizeLineDragDeltaHandler ResizeLineDragDelta
        {
            add { AddHandler(ResizeLineDragDeltaEvent, value); }
            remove { RemoveHandler(ResizeLineDragDeltaEvent, value); }
        }

        public event ResizeLineDragFinishedHandler ResizeLineDragFinished
        {
            add { AddHandler(ResizeLineDragFinishedEvent, value); }
            remove { RemoveHandler(ResizeLineDragFinishedEvent, value); }
        }

        /// <summary>
        /// Focus and mouse capture keep move and release events coming to this line while the
        /// pointer is outside its 2-unit width.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                _isDragging = true;
                e.Handled = true;
                this.Focus();
                this.CaptureMouse();
                _startPoint = e.GetPosition(this);
            }
        }

        /// <summary>
        /// The offset is measured in the line's own coordinates from the press point, not from the
        /// last move. Example: pressed at (1, 0) and moved to (1, 10) gives (0, 10), which is
        /// raised since 10 ≥ 8; a move to (1, 5) raises nothing.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (_isDragging)
            {
                Point p = e.GetPosition(this);
                double deltaH = p.X - _startPoint.X;
                double deltaV = p.Y - _startPoint.Y;

                if (Math.Abs(deltaH) >= 8 || Math.Abs(deltaV) >= 8)
                {
                    OnDragDelta(new ResizeLineDragArgs(deltaH, deltaV));
                }
            }
        }

        /// <summary>
        /// Raises the finished event on each left release the line receives, after clearing the
        /// press point and releasing capture.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            _isDragging = false;
            _startPoint.X = 0;
            _startPoint.Y = 0;
            this.ReleaseMouseCapture();
            RaiseEvent(new ResizeLineDragFinishedArgs());
        }

        protected virtual void OnDragDelta(ResizeLineDragArgs e)
        {
            RaiseEvent(e);
        }
    }
}
