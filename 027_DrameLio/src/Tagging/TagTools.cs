/*
 * Holds the shared tag delimiters, caption style flags and replacement sentinels.
 */
namespace DrameLio.Tagging
{
    public class TagTools
    {
        /// <summary>
        /// Control characters delimit tags: begin, end, and the field separator inside a tag.
        /// </summary>
        public const char EE_BEGINTAG = '\u0002';
        public const char EE_ENDTAG = '\u0003';
        public const char EE_SEPTAG = '\u0004';
        public const int TAGSTYLE_RIGHTARROW = 0x1;
        public const int TAGSTYLE_RIGHTWAVE = 0x2;
        public const int TAGSTYLE_LEFTARROW = 0x10;
        public const int TAGSTYLE_LEFTWAVE = 0x20;
        /// <summary>
        /// Sentinel values for the replacement argument of ReplaceTags: the tag is replaced by its
        /// caption or by the caption's first character instead of a literal string.
        /// </summary>
        public const string replCaption = "-1";
        public const string replCaptionFirst = "-2";

        /// <summary>
        /// Builds a fixed tag from the delimiters; PTXString removes it when a string begins with
        /// it.
        /// </summary>
        public static string XMLMarker()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(EE_BEGINTAG.ToString());
            builder.Append("x0000c");
            builder.Append(EE_SEPTAG.ToString());
            builder.Append("x:");
            builder.Append(EE_ENDTAG.ToString());
            return builder.ToString();
        }
    }
}
