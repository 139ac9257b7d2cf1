/*
 * Overlays a designer element with a translucent panel, four corner thumbs and four edge lines,
 * and keeps itself aligned to the element's position, size and flow direction inside the host's
 * element host. Corner and line drags change the element's Width and Height live through
 * SetElementSize. When a drag finishes, the final size is reported through the ChangeProperty
 * event. Moves passed to DragDelta go to a move handler chosen by the element's parent, and that
 * handler's property changes are forwarded through the same event. Read-only adorners wire no
 * resize handlers, and size handles are enabled only for sizes the data exchange reports for the
 * element's uid.
 */
using Pass.BamlParser.Editor.GrabHandler;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using DotNetCoreSupport.Common;
using Pass.BamlParser.Editor;
using System.Windows.Input;
using System.ComponentModel;

namespace Pass.BamlParser.Editor
{
    internal class ResizeAdorner : System.Windows.Controls.Control
    {
        #region Các thuộc tính nội bộ
        private System.Windows.Controls.Primitives.Thumb topLeft;
        private System.Windows.Controls.Primitives.Thumb topRight;
        private System.Windows.Controls.Primitives.Thumb bottomLeft;
        private System.Windows.Controls.Primitives.Thumb bottomRight;
        private DragPanel panel;
        private HorizontalResizeLine hrlTop;
        private HorizontalResizeLine hrlBottom;
        private VerticalResizeLine vrlLeft;
        private VerticalResizeLine vrlRight;
        /// <summary>
        /// Holds the children in the order they are added, which is also their draw order, so the
        /// panel added first lies under the thumbs and lines; VisualChildrenCount and
        /// GetVisualChild expose this collection.
        /// </summary>
        private VisualCollection _visualChildren;
        private bool _isLeftCtrlDown;
        private DesignerHost _host;
        private MoveHandlerBase _moveHandler;
        private FrameworkElement _adornedElement;
        /// <summary>
        /// Read from the exchange in the constructor before BuildChilds, which enables lines and
        /// corners from these flags; both stay false when uid or exchange is null, which disables
        /// every size handle.
        /// </summary>
        private bool _heightEnabled;
        private bool _widthEnabled;
#endregion
        /// <summary>
        /// Bubbling routed event; OnMouseDown raises it through an AdornerClickedEventArgs.
        /// </summary>
        public static readonly RoutedEvent ClickedEvent = EventManager.RegisterRoutedEvent("Clicked", RoutingStrategy.Bubble, typeof(AdornerClickedHandler), typeof(ResizeAdorner));
        public static readonly DependencyProperty IsAdornerReadOnlyProperty;

        static ResizeAdorner()
        {
            // Inherits lets the value flow down the tree to the ResizeLine children, which add
            // themselves as owners of this property.
            FrameworkPropertyMetadata metaData = new FrameworkPropertyMetadata();
            metaData.Inherits = true;
            IsAdornerReadOnlyProperty = DependencyProperty.Register("IsAdornerReadOnly", typeof(bool), typeof(ResizeAdorner), metaData);
        }

        /// <summary>
        /// Fixed color for the edge line brushes built by BuildHrl and BuildVrl.
        /// </summary>
        Color borderColor = Color.FromRgb(115, 139, 166);

        public ResizeAdorner(UIElement adornedElement, string uid, bool isReadOnly, DesignerHost host, IWpfDataExchange exchange)
        {
            _adornedElement = adornedElement as FrameworkElement;
            _host = host;
            _visualChildren = new VisualCollection(this);

            // The parent is taken here so InitializeMoveHandler can pick a move handler by the
            // container that holds the element.
            FrameworkElement parent = VisualTreeHelper.GetParent(adornedElement) as FrameworkElement;
            // Must be set before BuildChilds, which attaches no drag handler when this is true.
            this.IsAdornerReadOnly = isReadOnly;

            // CreatePanel is virtual and is read here, during the base constructor, so an override
            // must not rely on fields of the derived class.
            InstaniateChilds();

            if (adornedElement is TabItem)
            {
                Focusable = true;
            }


            RuntimeHelper.CloneTransformations(adornedElement, this);

            MakeSameSizeAndPos();
            FlowDirection = _adornedElement.FlowDirection;

            // Without both a uid and an exchange there is no move handler, and both size flags
            // stay false.
            if (uid != null && exchange != null)
            {
                InitializeMoveHandler(exchange, uid, parent);
                _heightEnabled = exchange.HasPropertyValue(uid, "Height");
                _widthEnabled = exchange.HasPropertyValue(uid, "Width");

            }
            BuildChilds();
        }

        /// <summary>
        /// Read by InstaniateChilds and BuildChilds; when it is false the panel stays null, and
        /// ArrangeOverride skips it.
        /// </summary>
        protected virtual bool CreatePanel
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Asks MoveHandlerFactory for a handler matched to the element and its parent, then
        /// registers as available only those layout properties (Canvas.Left, Canvas.Top, Margin)
        /// that the exchange reports for this uid. When the factory returns null, moving is off,
        /// and DragDelta and DragFinished do nothing.
        /// </summary>
        private void InitializeMoveHandler(IWpfDataExchange exchange, string uid, FrameworkElement parent)
        {
            _moveHandler = MoveHandlerFactory.GetMoveHandlerByParent(_adornedElement, parent);

            if (_moveHandler != null)
            {
                _moveHandler.PropertyChanged += _moveHandler_PropertyChanged;

                if (exchange != null)
                {
                    if (exchange.HasLayoutProperty(uid, LayoutProperties.CanvasLeft))
                    {
                        _moveHandler.AddAvailableProperty(LayoutProperties.CanvasLeft);
                    }
                    if (exchange.HasLayoutProperty(uid, LayoutProperties.CanvasTop))
                    {
                        _moveHandler.AddAvailableProperty(LayoutProperties.CanvasTop);
                    }
                    if (exchange.HasLayoutProperty(uid, LayoutProperties.Margin))
                    {
                        _moveHandler.AddAvailableProperty(LayoutProperties.Margin);
                    }
                }
            }

        }

        /// <summary>
        /// Forwards each property change from the move handler through ChangeProperty.
        /// </summary>
        private void _moveHandler_PropertyChanged(object sender, ChangePropertyEventArgs e)
        {
            OnChangeProperty(e.Element, e.Property, e.Value);
        }

        public event AdornerClickedHandler Clicked
        {
            add { AddHandler(ClickedEvent, value); }
            remove { RemoveHandler(ClickedEvent, value); }
        }

        public bool IsAdornerReadOnly
        {
            get { return (bool)GetValue(IsAdornerReadOnlyProperty); }
            set { SetValue(IsAdornerReadOnlyProperty, value); }
        }

        /// <summary>
        /// Carries the element, layout property and final value after resizes and moves;
        /// OnChangeProperty builds no args when nothing subscribes.
        /// </summary>
        internal event EventHandler<ChangePropertyEventArgs> ChangeProperty;

        /// <summary>
        /// Re-aligns the adorner with the element after outside changes to its layout.
        /// </summary>
        public void Update()
        {
            MakeSameSizeAndPos();
        }

        /// <summary>
        /// Adds the children in draw order: panel, then corners, then lines. Corners need both size
        /// flags because they change width and height together, while each edge line needs only the
        /// flag for its own axis.
        /// </summary>
        private void BuildChilds()
        {
            if (CreatePanel)
            {
                BuildPanel(ref panel);
            }

            BuildAdornerCorner(ref topLeft, Cursors.SizeNWSE);
            BuildAdornerCorner(ref topRight, Cursors.SizeNESW);
            BuildAdornerCorner(ref bottomLeft, Cursors.SizeNESW);
            BuildAdornerCorner(ref bottomRight, Cursors.SizeNWSE);
            BuildHrl(ref hrlTop);
            BuildHrl(ref hrlBottom);
            BuildVrl(ref vrlLeft);
            BuildVrl(ref vrlRight);

            // A read-only adorner still shows every handle, but no drag on them resizes anything.
            if (!IsAdornerReadOnly)
            {
                bottomLeft.DragDelta += new DragDeltaEventHandler(HandleBottomLeft);
                bottomRight.DragDelta += new DragDeltaEventHandler(HandleBottomRight);
                topLeft.DragDelta += new DragDeltaEventHandler(HandleTopLeft);
                topRight.DragDelta += new DragDeltaEventHandler(HandleTopRight);

                bottomLeft.DragCompleted += new DragCompletedEventHandler(thumb_DragCompleted);
                bottomRight.DragCompleted += new DragCompletedEventHandler(thumb_DragCompleted);
                topLeft.DragCompleted += new DragCompletedEventHandler(thumb_DragCompleted);
                topRight.DragCompleted += new DragCompletedEventHandler(thumb_DragCompleted);

                hrlTop.ResizeLineDragDelta += new ResizeLineDragDeltaHandler(hrl_ResizeLineDragDelta);
                hrlBottom.ResizeLineDragDelta += new ResizeLineDragDeltaHandler(hrl_ResizeLineDragDelta);
                vrlLeft.ResizeLineDragDelta += new ResizeLineDragDeltaHandler(vrl_ResizeLineDragDelta);
                vrlRight.ResizeLineDragDelta += new ResizeLineDragDeltaHandler(vrl_ResizeLineDragDelta);

                hrlTop.ResizeLineDragFinished += new ResizeLineDragFinishedHandler(hrl_ResizeLineDragFinished);
                hrlBottom.ResizeLineDragFinished += new ResizeLineDragFinishedHandler(hrl_ResizeLineDragFinished);
                vrlLeft.ResizeLineDragFinished += new ResizeLineDragFinishedHandler(vrl_ResizeLineDragFinished);
                vrlRight.ResizeLineDragFinished += new ResizeLineDragFinishedHandler(vrl_ResizeLineDragFinished);
            }

            vrlLeft.IsEnabled = _widthEnabled;
            vrlRight.IsEnabled = _widthEnabled;
            hrlBottom.IsEnabled = _heightEnabled;
            hrlTop.IsEnabled = _heightEnabled;

            bool enabled = _heightEnabled && _widthEnabled;

            topLeft.IsEnabled = topRight.IsEnabled = bottomRight.IsEnabled = bottomLeft.IsEnabled = enabled;
        }

        /// <summary>
        /// Reports size only on the axes the thumb actually moved, and reports an auto (NaN) size
        /// as the rendered ActualWidth or ActualHeight. The NaN check uses Equals because
        /// double.Equals treats NaN as equal to itself, which == does not.
        /// </summary>
        private void thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            FrameworkElement element = _adornedElement;
            if (Math.Abs(e.HorizontalChange) > 0)
            {
                double width = element.Width;
                if (width.Equals(double.NaN))
                {
                    width = element.ActualWidth;
                }

                OnChangeProperty(element, LayoutProperties.Width, width);
            }

            if (Math.Abs(e.VerticalChange) > 0)
            {
                double height = element.Height;
                if (height.Equals(double.NaN))
                {
                    height = element.ActualHeight;
                }

                OnChangeProperty(element, LayoutProperties.Height, height);
            }
        }

        /// <summary>
        /// Reports the element's current Width when a line drag ends, without the ActualWidth
        /// fallback used by thumb_DragCompleted.
        /// </summary>
        private void vrl_ResizeLineDragFinished(object sender, ResizeLineDragFinishedArgs e)
        {
            FrameworkElement element = _adornedElement;
            OnChangeProperty(element, LayoutProperties.Width, element.Width);
        }

        private void hrl_ResizeLineDragFinished(object sender, ResizeLineDragFinishedArgs e)
        {
            FrameworkElement element = _adornedElement;
            OnChangeProperty(element, LayoutProperties.Height, element.Height);
        }

        /// <summary>
        /// Turns the line's vertical offset into a new height. Example: dragging the bottom line
        /// down 12 on an element 100 high gives 112, while the same drag on the top line gives 88
        /// because the sign is flipped. The width is passed back unchanged.
        /// </summary>
        private void hrl_ResizeLineDragDelta(object sender, ResizeLineDragArgs e)
        {
            FrameworkElement element = _adornedElement;
            HorizontalResizeLine s = sender as HorizontalResizeLine;

            if (element == null || s == null)
                return;

            // An auto height is made explicit first, since NaN plus any change stays NaN.
            EnforceHeight(element);

            double vChange = e.VerticalChange;
            if (sender == hrlTop)
                vChange = -vChange;

            double newHeight = element.Height + vChange;
            SetElementSize(element, element.Width, newHeight);

        }

        /// <summary>
        /// Turns the line's horizontal offset into a new width after making an auto width explicit,
        /// and passes the current height back unchanged.
        /// </summary>
        private void vrl_ResizeLineDragDelta(object sender, ResizeLineDragArgs e)
        {
            FrameworkElement element = _adornedElement;
            VerticalResizeLine s = sender as VerticalResizeLine;

            if (element == null || s == null)
                return;

            EnforceWidth(element);

            double hChange = e.HorizontalChange;
            // Dragging the left edge right makes the element smaller, so its change is negated
            // like the top one; the right edge uses it as is.
            if (sender == vrlLeft)
                hChange = -hChange;

            double newWidth = hChange + element.Width;
            SetElementSize(element, newWidth, element.Height);

        }

        /// <summary>
        /// Creates every child control before transforms and size are applied; BuildChilds styles
        /// and adds them later.
        /// </summary>
        private void InstaniateChilds()
        {
            if (CreatePanel)
            {
                panel = new DragPanel();
            }
            hrlBottom = new HorizontalResizeLine();
            hrlTop = new HorizontalResizeLine();
            vrlLeft = new VerticalResizeLine();
            vrlRight = new VerticalResizeLine();
            topLeft = new System.Windows.Controls.Primitives.Thumb();
            topRight = new System.Windows.Controls.Primitives.Thumb();
            bottomLeft = new System.Windows.Controls.Primitives.Thumb();
            bottomRight = new System.Windows.Controls.Primitives.Thumb();
        }

        /// <summary>
        /// The bottom-right corner grows with the drag on both axes. Example: a 100 by 50 element
        /// dragged by (+12, -3) gives 112 by 47. The width changes, but the 3-unit height change is
        /// under the 8-unit threshold in HandleHeightChange and is dropped. Each size is kept at
        /// least the thumb's desired size.
        /// </summary>
        private void HandleBottomRight(object sender, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = _adornedElement;
            Thumb s = sender as Thumb;

            if (adornedElement == null || s == null)
                return;

            // Auto sizes become explicit so the arithmetic below does not produce NaN.
            EnforceSize(adornedElement);

            double newWidth = Math.Max(adornedElement.Width + args.HorizontalChange, s.DesiredSize.Width);
            double newHeight = Math.Max(args.VerticalChange + adornedElement.Height, s.DesiredSize.Height);

            SetElementSize(adornedElement, newWidth, newHeight);

        }

        /// <summary>
        /// The left edge moves here, so a rightward drag shrinks the width; the change is
        /// subtracted from the width and added to the height.
        /// </summary>
        private void HandleBottomLeft(object sender, DragDeltaEventArgs args)
        {

            FrameworkElement adornedElement = _adornedElement;
            Thumb s = sender as Thumb;

            if (adornedElement == null || s == null)
                return;

            EnforceSize(adornedElement);

            double newWidth = Math.Max(adornedElement.Width - args.HorizontalChange, s.DesiredSize.Width);
            double newHeight = Math.Max(args.VerticalChange + adornedElement.Height, s.DesiredSize.Height);

            SetElementSize(adornedElement, newWidth, newHeight);
        }

        /// <summary>
        /// The top edge moves here, so an upward (negative) drag grows the height, while the width
        /// follows the drag.
        /// </summary>
        private void HandleTopRight(object sender, DragDeltaEventArgs args)
        {

            FrameworkElement adornedElement = _adornedElement;
            Thumb s = sender as Thumb;

            if (adornedElement == null || s == null)
                return;

            EnforceSize(adornedElement);

            double newWidth = Math.Max(adornedElement.Width + args.HorizontalChange, s.DesiredSize.Width);
            double newHeight = Math.Max(adornedElement.Height - args.VerticalChange, s.DesiredSize.Height);


            SetElementSize(adornedElement, newWidth, newHeight);
        }

        /// <summary>
        /// Both the left and top edges move here, so both changes are subtracted.
        /// </summary>
        private void HandleTopLeft(object sender, DragDeltaEventArgs args)
        {

            FrameworkElement adornedElement = _adornedElement;
            Thumb s = sender as Thumb;

            if (adornedElement == null || s == null)
                return;

            EnforceSize(adornedElement);

            double newWidth = Math.Max(adornedElement.Width - args.HorizontalChange, s.DesiredSize.Width);
            double newHeight = Math.Max(adornedElement.Height - args.VerticalChange, s.DesiredSize.Height);

            SetElementSize(adornedElement, newWidth, newHeight);
        }

        /// <summary>
        /// Applies each axis only when the new value lies within the element's MinHeight..MaxHeight
        /// or MinWidth..MaxWidth. An out-of-range value is dropped for that axis rather than
        /// clamped, and the other axis can still change.
        /// </summary>
        protected virtual void SetElementSize(FrameworkElement adornedElement, double width, double height)
        {


            if (adornedElement.MaxHeight >= height && adornedElement.MinHeight <= height)
            {
                HandleHeightChange(height);
            }

            if (adornedElement.MaxWidth >= width && adornedElement.MinWidth <= width)
            {
                HandleWidthChange(width);
            }
        }

        /// <summary>
        /// Re-aligns with the element, then places the children in adorner coordinates. Each
        /// 10-unit corner thumb is centred on its corner by the -5 offset, and the panel fills the
        /// area. Each 2-unit line runs along an edge; the bottom and right lines start at the far
        /// edge, so they sit just outside it.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {

            MakeSameSizeAndPos();

            if (panel != null) panel.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            topLeft.Arrange(new Rect(-5, -5, 10, 10));
            topRight.Arrange(new Rect(finalSize.Width - 5, -5, 10, 10));
            bottomLeft.Arrange(new Rect(-5, finalSize.Height - 5, 10, 10));
            bottomRight.Arrange(new Rect(finalSize.Width - 5, finalSize.Height - 5, 10, 10));
            hrlTop.Arrange(new Rect(0, 0, finalSize.Width, 2));
            hrlBottom.Arrange(new Rect(0, finalSize.Height, finalSize.Width, 2));
            vrlLeft.Arrange(new Rect(0, 0, 2, finalSize.Height));
            vrlRight.Arrange(new Rect(finalSize.Width, 0, 2, finalSize.Height));

            return finalSize;
        }

        /// <summary>
        /// The resize cursor is set only when the adorner is editable, so read-only thumbs keep the
        /// default cursor. Each thumb is a 10 by 10 translucent square, matching its arrange
        /// rectangle.
        /// </summary>
        private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizedCursor)
        {
            if (!IsAdornerReadOnly)
            {
                cornerThumb.Cursor = customizedCursor;
            }
            cornerThumb.Height = cornerThumb.Width = 10;
            cornerThumb.Opacity = 0.4;
            cornerThumb.Background = new SolidColorBrush(Colors.MediumBlue);
            _visualChildren.Add(cornerThumb);
        }

        /// <summary>
        /// The parameter shadows the panel field but refers to it through ref; the panel becomes a
        /// faint, clipped overlay covering the element.
        /// </summary>
        private void BuildPanel(ref DragPanel panel)
        {
            panel.Background = Brushes.Blue;
            panel.Opacity = 0.1;
            panel.ClipToBounds = true;
            _visualChildren.Add(panel);
        }

        private void BuildHrl(ref HorizontalResizeLine hrl)
        {
            hrl.Background = new SolidColorBrush(borderColor);
            _visualChildren.Add(hrl);
        }

        private void BuildVrl(ref VerticalResizeLine vrl)
        {
            vrl.Background = new SolidColorBrush(borderColor);
            _visualChildren.Add(vrl);
        }

        /// <summary>
        /// Fills in an auto width or height from DesiredSize, whereas EnforceHeight and
        /// EnforceWidth use the rendered ActualHeight and ActualWidth.
        /// </summary>
        private void EnforceSize(FrameworkElement adornedElement)
        {
            if (adornedElement.Width.Equals(Double.NaN))
                adornedElement.Width = adornedElement.DesiredSize.Width;
            if (adornedElement.Height.Equals(Double.NaN))
                adornedElement.Height = adornedElement.DesiredSize.Height;
        }

        private void EnforceHeight(FrameworkElement element)
        {
            if (element.Height.Equals(Double.NaN))
            {
                element.Height = element.ActualHeight;
            }
        }

        private void EnforceWidth(FrameworkElement element)
        {
            if (element.Width.Equals(Double.NaN))
            {
                element.Width = element.ActualWidth;
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return _visualChildren.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            _isLeftCtrlDown = (e.Key == Key.LeftCtrl);
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            _isLeftCtrlDown = !(e.Key == Key.LeftCtrl);
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Moves the element by a drag offset through the move handler, skipping any axis whose
        /// offset is under 1 unit, then re-aligns. Example: (0.4, 3) moves only along Y. Without a
        /// move handler nothing happens, not even re-alignment.
        /// </summary>
        public void DragDelta(double deltaX, double deltaY)
        {
            if (_moveHandler == null)
                return;

            if (Math.Abs(deltaX) >= 1)
            {
                _moveHandler.MoveX(deltaX);
            }

            if (Math.Abs(deltaY) >= 1)
            {
                _moveHandler.MoveY(deltaY);
            }

            MakeSameSizeAndPos();
        }

        /// <summary>
        /// Ends the move on the handler; this does nothing when there is no handler.
        /// </summary>
        public void DragFinished()
        {
            if (_moveHandler != null)
            {
                _moveHandler.MoveFinished();
            }
        }

        /// <summary>
        /// With LeftCtrl held, or on a left double-click, a TabItem receives the same mouse event
        /// and the press counts as handled, while an Expander is toggled but not marked handled. An
        /// AdornerClickedEventArgs carrying that flag is raised in every case.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs mbe)
        {
            bool handled = false;
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || (mbe.LeftButton == MouseButtonState.Pressed && mbe.ClickCount == 2))
            {
                if (_adornedElement is TabItem)
                {
                    _adornedElement.RaiseEvent(mbe);
                    handled = true;
                }
                else if (_adornedElement is Expander)
                {
                    ((Expander)_adornedElement).IsExpanded = !((Expander)_adornedElement).IsExpanded;
                }
            }

            AdornerClickedEventArgs args = new AdornerClickedEventArgs(handled, mbe);
            RaiseEvent(args);
        }

        /// <summary>
        /// Applies the height only when it differs from the current one by at least 8 units, but
        /// always re-aligns. Example: with a current height of 100, a request for 105 is ignored
        /// and a request for 108 is applied.
        /// </summary>
        protected virtual void HandleHeightChange(double newHeight)
        {
            FrameworkElement element = _adornedElement;
            if (Math.Abs(newHeight - element.Height) >= 8)
            {
                element.Height = newHeight;
            }
            MakeSameSizeAndPos();
        }

        /// <summary>
        /// Same 8-unit threshold as HandleHeightChange, applied to the width.
        /// </summary>
        protected virtual void HandleWidthChange(double newWidth)
        {
            FrameworkElement element = _adornedElement;
            if (Math.Abs(newWidth - element.Width) >= 8)
            {
                element.Width = newWidth;
            }
            MakeSameSizeAndPos();
        }

        protected virtual void OnChangeProperty(FrameworkElement element, ILayoutProperty property, Object value)
        {
            if (ChangeProperty != null)
            {
                ChangePropertyEventArgs e = new ChangePropertyEventArgs(element, property, value);
                ChangeProperty(this, e);
            }
        }

        /// <summary>
        /// Updating layout first makes TransformToVisual, ActualWidth and ActualHeight reflect the
        /// element's current arrangement.
        /// </summary>
        protected void MakeSameSizeAndPos()
        {
            // Update layout để chắc chắn nó đã arrange.
            _adornedElement.UpdateLayout();

            // TransformToVisual needs the element inside the host's element host; when it is not,
            // the adorner keeps its old position and size.
            if (!_adornedElement.IsDescendantOf(_host.ElementHost))
            {
                return;
            }
          
            // Canvas.Left and Canvas.Top apply before the render transform does, so the
            // transform's origin offset is subtracted to make the transformed adorner land on the
            // element.
            Transform tf = RenderTransform;
            Point offset = new Point();
            if (tf != null)
            {
                offset = tf.Transform(new Point(0, 0));
            }

            
            Point p = _adornedElement.TransformToVisual(_host.ElementHost).Transform(new Point(0, 0));

            p.X -= offset.X;
            p.Y -= offset.Y;
            // A right-to-left element is mirrored, so its local origin maps to its right edge;
            // subtracting the width gives the left edge.
            if (_adornedElement.FlowDirection == FlowDirection.RightToLeft)
            {
                p.X = p.X - _adornedElement.RenderSize.Width;
            }

            // The horizontal offset uses the designer margin's Left value.
            Canvas.SetLeft(this, p.X + _host.Surface.DesignerMargin.Left);
            Canvas.SetTop(this, p.Y + _host.Surface.DesignerMargin.Top);

            // An auto (NaN) size falls back to the rendered size, so the adorner never gets a NaN
            // size.
            double height = (_adornedElement.Height.Equals(Double.NaN)) ? _adornedElement.ActualHeight : _adornedElement.Height;
            double width = (_adornedElement.Width.Equals(Double.NaN)) ? _adornedElement.ActualWidth : _adornedElement.Width;

            Height = height;
            Width = width;
        }
    }
}
