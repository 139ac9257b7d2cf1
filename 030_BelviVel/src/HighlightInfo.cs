/*
 * Three string constants naming the line, column and length of a highlight.
 */
namespace BelviVel
{
    internal class HighlightInfo
    {
        internal const string Line = "Line";
        internal const string Column = "Column";
        internal const string Length = "Length";
    }
}
