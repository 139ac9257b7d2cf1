using System.Text;

namespace ReflectionHelper
{
  /// <summary>
  /// Helper class implements static HTML tag formatting support.
  /// </summary>
  public class HTMLHelper
  {
    private struct HTMLTagPair
    {
      internal string TagStart;
      internal string TagEnd;

      internal HTMLTagPair(string start, string end)
      {
        TagStart = start;
        TagEnd = end;
      }
    }

    /// <summary>
    /// The order of this array must match HTMLTag, since entries are looked up by the enum's int
    /// value. The Reference entry holds a {0} placeholder for string.Format.
    /// </summary>
    private static readonly HTMLTagPair[] _TagPairs = {
      new HTMLTagPair("", ""),
      new HTMLTagPair("<font style=\"BACKGROUND-COLOR: yellow\">", "</font>"),
      new HTMLTagPair("<font color=\"#0000cc\">", "</font>"),
      new HTMLTagPair("<font color=\"#006600\">", "</font>"),
      new HTMLTagPair("<font color=\"#663300\">", "</font>"),
      new HTMLTagPair("<font color=\"#CC0099\">", "</font>"),
      new HTMLTagPair("<a href=\"{0}\" target=\"_blank\">", "</a>"),
      new HTMLTagPair("<span title=\"{0}\">", "</span>"),
      new HTMLTagPair("<i>", "</i>"),
      new HTMLTagPair("<font color=\"#cc0000\"><a href=\"{0}\" target=\"_blank\">", "</a></font>"),
      new HTMLTagPair("<u><a href=\"{0}\" target=\"_blank\">", "</a></u>"),
      new HTMLTagPair("<tt>", "</tt>"),
      new HTMLTagPair("<em>", "</em>")
      };

    /// <summary>
    /// Format a text by moudl <c>HTMLTag</c>.
    /// </summary>
    /// <param name="tag">Tag to be used.</param>
    /// <param name="text">Text to be formatted.</param>
    /// <returns>Formatted text.</returns>
    public static string TagPair(HTMLTag tag, string text)
    {
      System.Text.StringBuilder sb = new StringBuilder();
      // Reference is used here without a parameter, so its "{0}" placeholder is emitted literally;
      // use the overload with a parameter for links.
      sb.Append(_TagPairs[(int)tag].TagStart);
      sb.Append(text);
      sb.Append(_TagPairs[(int)tag].TagEnd);
      return sb.ToString();
    }

    /// <summary>
    /// Format a text by moudl <c>HTMLTag</c>.
    /// </summary>
    /// <param name="tag">Tag to be used.</param>
    /// <param name="tagparameter">Tag parameter to be used.</param>
    /// <param name="text">Text to be formatted.</param>
    /// <returns>Formatted text.</returns>
    public static string TagPair(HTMLTag tag, string tagparameter, string text)
    {
      StringBuilder sb = new StringBuilder();
      // When the parameter is null, neither tag is written and the plain text is returned.
      if (tagparameter != null)
      {
        sb.Append(string.Format(_TagPairs[(int)tag].TagStart, tagparameter));
      }

      sb.Append(text);

      if (tagparameter != null)
      {
        sb.Append(_TagPairs[(int)tag].TagEnd);
      }

      return sb.ToString();
    }

    public enum HTMLTag
    {
      None,
      HightLight, //Yellow
      Keyword, //Blue
      Comment, //Dark green
      Function, //Brown
      Constant, //Violet
      Reference, //underlined
      Tooltip, //title shown on hover
      ITALIC,
      FONTBAL, //red link, {0} is the link
      U,
      TT,
      EM,
      PLAIN = None,
      BLUE = Keyword
    }

    /// <summary>
    /// Begins a tag.
    /// </summary>
    /// <param name="tag">HTMLTag to be begun.</param>
    /// <returns>Tag string.</returns>
    public static string StartTag(HTMLTag tag)
    {
      return _TagPairs[(int)tag].TagStart;
    }
    /// <summary>
    /// Ends a tag.
    /// </summary>
    /// <param name="tag">HTMLTag to be begun.</param>
    /// <returns>Tag string.</returns>
    public static string EndTag(HTMLTag tag)
    {
      return _TagPairs[(int)tag].TagEnd;
    }

    /// <summary>
    /// Constructs a link string.
    /// </summary>
    /// <param name="id">The ID of the link.</param>
    /// <returns>The resulting link string.</returns>
    public static string MakeLink(int id)
    {
      // The id is zero-padded to four digits, so 42 becomes "0042".
      return string.Format("http://kb.vendor.example/article.aspx?article={0:0000}&p=1", id);
    }

    /// <summary>
    /// Constructs a link string.
    /// </summary>
    /// <param name="id">The ID of the link.</param>
    /// <returns>The resulting link string.</returns>
    public static string MakeLinkV2(string id)
    {
      return "https://gateway.vendor.example/csm?id=kb_article_view&sysparm_article=" + id;
    }
  }
}
