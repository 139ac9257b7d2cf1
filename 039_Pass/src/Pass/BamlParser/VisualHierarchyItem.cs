/*
 * Pairs a visual with a display label; ToString returns the label, so the label shows wherever the
 * item is rendered as text.
 */
using System.Windows.Media;

namespace Pass.BamlParser
{
    internal class VisualHierarchyItem
    {
        public Visual Visual { get; set; }
        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
