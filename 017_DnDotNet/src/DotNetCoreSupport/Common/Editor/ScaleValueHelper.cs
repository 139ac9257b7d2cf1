/*
 * Rescales the integer geometry values of a named property by a fixed width and height factor,
 * rounding to whole pixels. GetScaleValue picks the axis from the member name and rewrites the
 * DotNetObjectValue in place. Single-axis members use only value.X, while Location, Size and
 * ClientSize use both X and Y.
 */
using System.Drawing;

namespace DotNetCoreSupport.Common.Editor
{
    public class ScaleValueHelper
    {
        private SizeF _scale;

        public ScaleValueHelper(float widthScale, float heightScale)
        {
            _scale = new SizeF(widthScale, heightScale);
        }

        internal SizeF ScaleFactor
        {
            get
            {
                return _scale;
            }
        }        

        #region Scale helper functions

        /// <summary>
        /// Divides by the factor rather than multiplying, then adds 0.5 and truncates: 100 with
        /// factor 0.8 gives 125.5, stored as 125. Truncation goes toward zero, so a negative result
        /// is rounded up: -10 with factor 1 gives -9.5, stored as -9.
        /// </summary>
        private int ScaleInt(int x, float factor)
        {
            return (int)(x / factor + 0.5);
        }

        private int ScaleX(int X)
        {
            return ScaleInt(X, _scale.Width);
        }

        private int ScaleY(int Y)
        {
            return ScaleInt(Y, _scale.Height);
        }

        private Point ScalePoint(Point point)
        {
            int x = ScaleInt(point.X, _scale.Width);
            int y = ScaleInt(point.Y, _scale.Height);
            return new Point(x, y);
        }

        private Size ScaleSize(Size size)
        {
            int width = ScaleInt(size.Width, _scale.Width);
            int height = ScaleInt(size.Height, _scale.Height);
            return new Size(width, height);
        }
        
        #endregion Scale helper functions

        public void GetScaleValue(string memberName, ref DotNetObjectValue value)
        {
            switch (memberName)
            {
                // Width and Height scale only value.X, each on its own axis.
                case "Width":
                    value.X = ScaleInt(value.X, _scale.Width);
                    break;
                case "Height":
                    value.X = ScaleInt(value.X, _scale.Height);
                    break;
                case "Left":
                case "X":
                    value.X = ScaleX(value.X);
                    break;
                case "Top":
                case "Y":
                    value.X = ScaleY(value.X);
                    break;
                case "Location":
                    Point scaledPoint = ScalePoint(new Point(value.X, value.Y));
                    value.X = scaledPoint.X;
                    value.Y = scaledPoint.Y;
                    break;
                case "Size":
                case "ClientSize":
                    Size scaledSize = ScaleSize(new Size(value.X, value.Y));
                    value.X = scaledSize.Width;
                    value.Y = scaledSize.Height;
                    break;
                // Any other member name leaves the value unchanged.
                default:
                    // nothing todo.
                    break;

            }
        }     
    }
}
