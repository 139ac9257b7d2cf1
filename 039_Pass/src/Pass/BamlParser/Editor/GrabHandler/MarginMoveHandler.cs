/*
 * Moves an element inside a non-Canvas parent by rewriting its Margin according to its alignment.
 * A left- or top-anchored element grows its near margin, a right- or bottom-anchored one shrinks
 * its far margin, Stretch shifts both, and Center is left alone. The working margin is copied from
 * the element once at construction and accumulates across MoveX and MoveY calls. MoveFinished
 * reports the final Thickness through the base PropertyChanged event.
 */
using DotNetCoreSupport.Common;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Pass.BamlParser.Editor.GrabHandler
{
    class MarginMoveHandler : MoveHandlerBase
    {
        internal enum MarginMode
        {
            TopLeft,
            BottomRight
        }

        private FrameworkElement _parent;
        private FrameworkElement _element;
        /// <summary>
        /// Thickness is a struct, so edits to this copy reach the element only when it is assigned
        /// back to Margin.
        /// </summary>
        private Thickness _margin;
        private Rect _bounds;

        public MarginMoveHandler(FrameworkElement element, FrameworkElement parent)
            : base(element, parent)
        {
            this._parent = parent;
            this._element = element;
            this._margin = this._element.Margin;
            this._bounds = LayoutInformation.GetLayoutSlot(this._element);  
        }

        public override void MoveX(double deltaX)
        {
            if(HasLayoutProperty(LayoutProperties.Margin))
            {
                //only with known alignment do we move element
                if (this._element.HorizontalAlignment == HorizontalAlignment.Center)
                {
                    //we neither have left or right anchor
                    return;
                }
                // Left-aligned with margin 10,0,20,0 and deltaX 5 gives 15,0,0,0; the right margin
                // is zeroed so only the anchored side positions the element.
                if (this._element.HorizontalAlignment == HorizontalAlignment.Left)
                {
                   
                    this._margin.Left += deltaX;
                    this._margin.Right = 0;
                }

                // Right-aligned with right margin 20, deltaX 5 moves the element right by cutting
                // Right to 15, and Left is zeroed.
                if (this._element.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    this._margin.Right -= deltaX;
                    this._margin.Left = 0;
                }

                // Stretch with Left 10 and Right 10, deltaX 5 gives 15 and 5, so the width stays
                // the same and the element shifts.
                if (this._element.HorizontalAlignment == HorizontalAlignment.Stretch)
                {
                    this._margin.Left += deltaX;
                    this._margin.Right -= deltaX;
                }

                this._element.Margin = this._margin;

                HasChanges = true;
            }
        }

        public override void MoveY(double deltaY)
        {
            if (HasLayoutProperty(LayoutProperties.Margin))
            {
                //only with known alignment do we move element
                if (this._element.VerticalAlignment == VerticalAlignment.Center)
                {
                    return;
                }

                // Bottom-aligned mirrors the right-aligned case: a positive deltaY shrinks Bottom,
                // and Top is zeroed.
                if(this._element.VerticalAlignment == VerticalAlignment.Bottom)
                {
                    this._margin.Top = 0;
                    this._margin.Bottom -= deltaY;
                }

                if (this._element.VerticalAlignment == VerticalAlignment.Top)
                {
                    this._margin.Bottom = 0;
                    this._margin.Top += deltaY;
                }

                // Stretch shifts both vertical margins by the same amount, keeping the height.
                if (this._element.VerticalAlignment == VerticalAlignment.Stretch)
                {
                    this._margin.Top += deltaY;
                    this._margin.Bottom -= deltaY;
                }

                this._element.Margin = this._margin;

                HasChanges = true;
            }
        }

        /// <summary>
        /// The margin is not reset here, so a later drag with this handler continues from the
        /// reported value. If nothing moved, HasChanges is false and the base class raises no
        /// event.
        /// </summary>
        public override void MoveFinished()
        {
            if (HasLayoutProperty(LayoutProperties.Margin))
            {
                base.OnPropertyChanged(this, new ChangePropertyEventArgs(this._element, LayoutProperties.Margin, this._margin));
                HasChanges = false;
            }
        }
    }
}
