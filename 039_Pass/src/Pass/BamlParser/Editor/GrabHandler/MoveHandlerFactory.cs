using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace Pass.BamlParser.Editor.GrabHandler
{
    class MoveHandlerFactory
    {
        /// <summary>
        /// Gets the move handler by parent
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public static MoveHandlerBase GetMoveHandlerByParent(FrameworkElement element, FrameworkElement parent)
        {
            // Only Canvas parents get Canvas.Left/Top handling. Every other parent, including
            // null, falls back to Margin editing.
            if (parent is Canvas)
            {
                return new CanvasMoveHandler(element, parent as Canvas);
            }
            else
            {
                return new MarginMoveHandler(element, parent);
            }
        }
    }
}
