/*
 * Moves an element placed on a Canvas by shifting its Canvas.Left and Canvas.Top values as drag
 * deltas arrive, but only on an axis whose layout property was registered as available. The latest
 * positions are remembered so MoveFinished can report each changed coordinate once through the
 * base PropertyChanged event, then reset for the next drag.
 */
using DotNetCoreSupport.Common;
using System.Windows;
using System.Windows.Controls;

namespace Pass.BamlParser.Editor.GrabHandler
{
    class CanvasMoveHandler : MoveHandlerBase
    {
        private Canvas _canvas;
        private FrameworkElement _element;

        /// <summary>
        /// Null means the axis was not moved in the current drag, so MoveFinished reports only the
        /// axes that were touched.
        /// </summary>
        private double? _left = null;
        private double? _top = null;

        public CanvasMoveHandler(FrameworkElement element, Canvas parentCanvas)
            : base(element, parentCanvas)
        {
            _canvas = parentCanvas;
            _element = element;
        }

        public override void MoveX(double deltaX)
        {
            if (HasLayoutProperty(LayoutProperties.CanvasLeft))
            {
                // Each delta is added to the element's current value, so deltas are incremental:
                // Left 10, then MoveX(5) and MoveX(3), gives 18.
                double currentLeft = Canvas.GetLeft(this._element);
                this._left = currentLeft + deltaX;
                Canvas.SetLeft(this._element, this._left.Value);
                HasChanges = true;
            }
        }

        public override void MoveY(double deltaY)
        {
            if (HasLayoutProperty(LayoutProperties.CanvasTop))
            {
                double currentTop = Canvas.GetTop(this._element);
                this._top = currentTop + deltaY;
                Canvas.SetTop(this._element, this._top.Value);
                HasChanges = true;
            }
        }

        public override void MoveFinished()
        {
            // Top is reported before Left. The base class raises events only while HasChanges is
            // true, so both reports must go out before the flag is cleared below.
            if (_top != null)
            {
                if (HasLayoutProperty(LayoutProperties.CanvasTop))
                {
                    base.OnPropertyChanged(this, new ChangePropertyEventArgs(this._element, LayoutProperties.CanvasTop, this._top.Value));
                }
            }

            if (_left != null)
            {
                if (HasLayoutProperty(LayoutProperties.CanvasLeft))
                {
                    base.OnPropertyChanged(this, new ChangePropertyEventArgs(this._element, LayoutProperties.CanvasLeft, this._left.Value));
                }
            }
            // Clearing the flag any earlier would suppress the second report; clearing the nulls
            // means the next drag starts unmoved.
            this.HasChanges = false;
            _left = null;
            _top = null;
        }
    }
}
