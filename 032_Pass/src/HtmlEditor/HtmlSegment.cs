/*
 * Immutable holder for a segment's text and the tag preceding it, created only within this
 * assembly.
 */
namespace Pass.HtmlEditor
{
    public class HtmlSegment
    {
        internal HtmlSegment(string preceedingTag, string text)
        {
            PreceedingTag = preceedingTag;
            Text = text;
        }
        public readonly string PreceedingTag;
        public readonly string Text;
    }
}
