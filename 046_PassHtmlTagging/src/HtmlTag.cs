/*
 * Turns one HTML tag or character entity into an HtmlTag and writes it back out as a tagged string
 * framed by control characters. FromHtmlString and FromEntity build the tag, setting its name,
 * display text, type and clone flag, and the parser fills an ordered attribute list through
 * AddHtmlAttribute. Neither factory sets Xid or Iid, so callers assign them through their setters.
 * GetTaggedString then emits a header with a type letter, both numbers in hex and a clone letter.
 * After it come segments that rebuild the markup, and the reason passed in decides whether
 * attributes are split into editable segments or written whole.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pass.AddIn.Core;


namespace Pass.HtmlTagging
{
    public enum TagType
    {
        PlaceHolder,
        StartTag,
        EndTag,
        AccessKey,
        CharEscape
    }
    public enum TagClone
    {
        Cloneable,
        NotCloneable
    }

    public class HtmlTag
    {
        private TagType m_type;
        private TagClone m_clone;
        /// <summary>
        /// Both are written in hex in the tagged-string header; neither factory sets them, so they
        /// stay 0 unless assigned.
        /// </summary>
        private int m_xid;
        private int m_iid;
        private string m_displayName;
        private string m_tagName;
        /// <summary>
        /// Set by FromHtmlString when the source tag ended in '/' before '&gt;'. It is separate
        /// from Type and is read only by the non-review closing, to put that '/' back.
        /// </summary>
        private bool isPlaceholder = false;

        /// <summary>
        /// Builds a placeholder from an entity such as "&amp;amp;": the name keeps the whole text,
        /// the display text drops the first and last characters ("amp"), and the tag is cloneable.
        /// Input must be at least two characters long, or Substring throws.
        /// </summary>
        public static HtmlTag FromEntity(string entity)
        {
            HtmlTag tag = new HtmlTag();
            tag.Clone = TagClone.Cloneable;
            tag.DisplayName = entity.Substring(1, entity.Length - 2);
            tag.TagName = entity;
            tag.Type = TagType.PlaceHolder;
            return tag;
        }

        /// <summary>
        /// Tags treated as having no end tag. IsSingleHTMLTag compares a lower-cased name with
        /// these, so "BR" and "Img" match but "br/" does not.
        /// </summary>
        private static string[] m_SingleHTMLTable = new string[] {"br", "img"};
        public static bool IsSingleHTMLTag(string str)
        {
            str = str.ToLower();
            for (int i = 0; i < m_SingleHTMLTable.Length; i++)
            {
                if (str.Equals(m_SingleHTMLTable[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks back over whitespace from the character before the final '&gt;' and reports
        /// whether the first other character is '/'. "&lt;br /&gt;" gives true and "&lt;/p&gt;"
        /// gives false. Index 0 is never examined, and strings shorter than three characters give
        /// false.
        /// </summary>
        private static bool IsTagPlacehodler(string tag)
        {
            int i = tag.Length - 2;
            while (i > 0)
            {
                if (char.IsWhiteSpace(tag[i]))
                    i--;
                else
                {
                    if (tag[i] == '/')
                        return true;
                    else
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Expects the whole tag including '&lt;' and '&gt;'. Parsing is a small state machine:
        /// state 0 reads the tag name up to the first space, state 1 reads an attribute name up to
        /// '=', and state 2 reads its value. A name that no '=' follows is an attribute without value.
        /// </summary>
        public static HtmlTag FromHtmlString(string str)
        {
            HtmlTag cloneableHtmlTag = new HtmlTag();
            // Checked on the untrimmed text, so it sees the '/' just before the closing '>' in
            // forms like "<br />" and "<img src=a/>".
            cloneableHtmlTag.isPlaceholder = IsTagPlacehodler(str);
            int parseState = 0;
            int iCursor = 0;
            string tagQuotation = " ", attrName = null, attrValue = null;

            // Drops the first and last characters, taken to be '<' and '>'; "<b class=x>" becomes
            // "b class=x", and every index below refers to this shortened string.
            str = str.Substring(1, str.Length - 2);
            if (!str.StartsWith("/"))
            {
                cloneableHtmlTag.Type = TagType.StartTag;
                if (str.Contains(" "))
                {
                    for (int j = 0; j < str.Length; j++)
                    {
                        string ch = str[j].ToString();
                        if (parseState == 0 && ch == " ")
                        {
                            parseState = 1;
                            // The first space ends the tag name. Start tags keep the default Clone
                            // value, Cloneable, since only end tags set it.
                            cloneableHtmlTag.TagName = str.Substring(0, j);
                            if (!str.EndsWith("/") && !IsSingleHTMLTag(cloneableHtmlTag.TagName))
                            {
                                // A paired start tag shows its name followed by '>', e.g. "b>". A
                                // self-closing or single tag such as img becomes a placeholder
                                // shown as "<img>".
                                cloneableHtmlTag.DisplayName = cloneableHtmlTag.TagName + ">";
                            }
                            else
                            {
                                cloneableHtmlTag.Type = TagType.PlaceHolder;
                                cloneableHtmlTag.DisplayName = "<" + cloneableHtmlTag.TagName + ">";
                            }
                        }
                        else if (parseState == 1)
                        {
                            // iCursor marks where the current name or value begins, and 0 means
                            // not started. This works because index 0 always lies inside the tag
                            // name. It is set on the first character after the separating space,
                            // which may itself be a space.
                            if (iCursor == 0)
                                iCursor = j;
                            if (ch == "=")
                            {
                                // The name runs from iCursor to just before '=' and can keep
                                // surrounding spaces: "a = b" gives "a ". That is why keys are
                                // trimmed wherever they are read.
                                attrName = str.Substring(iCursor, j - iCursor);
                                iCursor = 0;
                                parseState = 2;
                            }
                            else if ((char.IsWhiteSpace(ch, 0) || j == str.Length - 1)
                                && str.Substring(iCursor, j - iCursor + 1).Trim().TrimEnd('/').Length > 0
                                && str.Substring(j + 1).TrimStart().StartsWith("=") == false)
                            {
                                // A name followed by whitespace or the end, and not by '=', as in
                                // "<td nowrap>"; a self-closing '/' is not part of it.
                                attrName = str.Substring(iCursor, j - iCursor + 1).Trim().TrimEnd('/');
                                cloneableHtmlTag.AddHtmlAttribute(attrName, null, false, AttributeQuotation.None);
                                iCursor = 0;
                                attrName = null;
                            }
                        }
                        else if (parseState == 2)
                        {
                            // Whitespace after '=' is skipped. The first other character starts
                            // the value; if it is a quote it becomes the closing character,
                            // otherwise a space stands for "ends at whitespace".
                            if (iCursor == 0)
                            {
                                if (!char.IsWhiteSpace(ch, 0))
                                {
                                    iCursor = j;
                                    if (ch == "\"" || ch == "'")
                                        tagQuotation = ch;
                                    else
                                        tagQuotation = " ";
                                }
                            }
                            // A value may end on its first character when that is the last one,
                            // as in "<font size=2>"; a quote ends it only after the opening one.
                            if (iCursor != 0 && ((j > iCursor && ch == tagQuotation) ||
                                (tagQuotation == " " && char.IsWhiteSpace(ch, 0)) || j == str.Length - 1))
                            {
                                AttributeQuotation quotationMark = AttributeQuotation.None;

                                if (tagQuotation == "\"")
                                    quotationMark = AttributeQuotation.Double;
                                else if (tagQuotation == "'")
                                    quotationMark = AttributeQuotation.Single;

                                // The length includes the character at j, so the closing quote is
                                // taken and then trimmed. For iCursor 5 and j 10 this takes six
                                // characters. The whitespace that ends an unquoted value is trimmed
                                // too.
                                attrValue = str.Substring(iCursor, j - (iCursor - 1));
                                attrValue = attrValue.Trim().Trim(new char[] { '"', '\'' });

                                bool editable = TagHelper.IsEditable(cloneableHtmlTag.TagName, attrName);
                                cloneableHtmlTag.AddHtmlAttribute(attrName, attrValue, editable, quotationMark);

                                // Back to reading names; clearing iCursor lets the next character
                                // start a fresh name.
                                parseState = 1;
                                iCursor = 0;
                                attrName = null;
                                attrValue = null;
                            }
                        }
                    }
                }
                else
                {
                    // A start tag without spaces has no attributes, so the whole text is the name,
                    // including any trailing '/' as in "br/". Ending in '/' or naming br or img
                    // makes it a placeholder.
                    cloneableHtmlTag.TagName = str;
                    if (str.EndsWith("/") || IsSingleHTMLTag(cloneableHtmlTag.TagName))
                    {
                        cloneableHtmlTag.Type = TagType.PlaceHolder;
                        cloneableHtmlTag.DisplayName = "<" + str + ">";
                    }
                    else
                    {
                        cloneableHtmlTag.DisplayName = str + ">";
                    }
                }
            }
            else
            {
                // An end tag keeps its name without the '/', so "</b>" gives name "b" and display
                // text "<b". End tags are marked not cloneable and get no attributes.
                cloneableHtmlTag.TagName = str.Substring(1, str.Length - 1);
                cloneableHtmlTag.DisplayName = "<" + cloneableHtmlTag.TagName;
                cloneableHtmlTag.Type = TagType.EndTag;
                cloneableHtmlTag.Clone = TagClone.NotCloneable;
            }
            return cloneableHtmlTag;
        }

        public string DisplayName
        {
            get
            {
                return m_displayName;
            }
            set
            {
                m_displayName = value;
            }
        }

        public string TagName
        {
            get
            {
                return m_tagName;
            }
            set
            {
                m_tagName = value;
            }
        }
        private List<HtmlAttribute> m_attributes = new List<HtmlAttribute>();

        public int AttributeCount
        {
            get
            {
                return m_attributes.Count;
            }
        }

        public int Xid
        {
            get
            {
                return m_xid;
            }
            set
            {
                m_xid = value;
            }
        }

        public int Iid
        {
            get
            {
                return m_iid;
            }
            set
            {
                m_iid = value;
            }
        }

        public TagType Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }

        public TagClone Clone
        {
            get
            {
                return m_clone;
            }
            set
            {
                m_clone = value;
            }
        }

        /// <summary>
        /// Builds STX, a type letter (s for start, e for end, p for anything else), Xid and Iid in
        /// hex, and c or n for the clone flag. The display text, or a single preview character,
        /// follows. Then come EOT-separated segments that reproduce the tag markup, and ETX closes
        /// the string.
        /// </summary>
        public string GetTaggedString(enmTagReasons reason)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Control.STX);
            string s;
            switch (Type)
            {
                case TagType.StartTag:
                    sb.Append("s");
                    break;
                case TagType.EndTag:
                    sb.Append("e");
                    break;
                default:
                    sb.Append("p");
                    break;
            }

            // Values below 16 get a leading zero so each number has at least two hex digits: Xid
            // 10 gives "0a", 255 gives "ff", and 300 gives the three digits "12c" with nothing
            // cut.
            s = String.Format("{0:x}", Xid);
            if (Xid < 16)
                s = "0" + s;
            sb.Append(s);
            s = String.Format("{0:x}", Iid);
            if (Iid < 16)
                s = "0" + s;
            sb.Append(s);

            switch (Clone)
            {
                case TagClone.Cloneable:
                    sb.Append("c");
                    break;
                case TagClone.NotCloneable:
                    sb.Append("n");
                    break;
            }

            // In preview mode the display text is replaced by one character: Control.LF for a br
            // tag in any letter case, a space for every other tag.
            if (reason == enmTagReasons.TAGFORPREVIEW)
            {
                if (TagName.ToUpper().Equals("BR"))
                {
                    sb.Append(Control.LF);
                }
                else
                {
                    sb.Append(' ');
                }
            }
            else
            {
                sb.Append(DisplayName);
            }

            sb.Append(Control.EOT);
            sb.Append("x:=");
            // Entities keep their own leading '&', so no '<' is written here and no closing '>' is
            // added later; "&amp;" is emitted as "x:=&amp;".
            if (!TagName.StartsWith("&"))
            {
                sb.Append("<");
            }
            if (Type == TagType.EndTag)
            {
                sb.Append('/');
            }
            sb.Append(TagName);


            if (reason == enmTagReasons.TAGFORREVIEW)
            {
                bool hasNoEditSegement = false;
                int count = 0;
                foreach (HtmlAttribute attr in m_attributes)
                {
                    if (attr.IsEditable)
                        count++;
                }
                // Only a tag with exactly one editable attribute gets an e: segment; with none or
                // several editable attributes, every attribute segment is marked x:.
                if (count != 1)
                {
                    hasNoEditSegement = true;
                }

                string state = "x:";
                foreach (HtmlAttribute attr in m_attributes)
                {
                    if (attr.IsEditable && !hasNoEditSegement)
                    {
                        state = "e:";
                    }
                    else
                    {
                        state = "x:";
                    }

                    // An editable attribute is split so its value sits alone in a segment. For
                    // title="Hi" as the single editable attribute this writes a space and title=",
                    // then EOT and e:=Hi, then EOT and x:=" for the closing quote.
                    if (attr.IsEditable)
                    {
                        sb.Append(" ");
                        sb.Append(attr.Key.Trim());
                        sb.Append("=");
                        sb.Append(attr.QuotationString);
                        sb.Append(Control.EOT);
                        sb.Append(state);
                        sb.Append("=");
                        sb.Append(attr.Value.Trim());
                        sb.Append(Control.EOT);
                        sb.Append("x:");
                        sb.Append("=");
                        sb.Append(attr.QuotationString);
                    }
                    else
                    {
                        // Non-editable attributes stay inline in the current segment with their
                        // trimmed value; one without a value, such as nowrap, is written as its
                        // key alone.
                        sb.Append(" ");
                        sb.Append(attr.Key.Trim());

                        if (attr.Value != null)
                        {
                            sb.Append("=");
                            sb.Append(attr.QuotationString);
                            sb.Append(attr.Value.Trim());
                            sb.Append(attr.QuotationString);
                        }
                    }
                }

                // state holds the marker of the last attribute only. When that was x:, including a
                // tag with no attributes, '>' is appended inline; when it was e:, '>' goes into a
                // new x:= segment.
                if (!TagName.StartsWith("&"))
                {
                    if (state == "x:")
                    {
                        sb.Append(">");
                    }
                    else
                    {
                        sb.Append(Control.EOT);
                        sb.Append("x:=>");
                    }
                }
            }
            else
            {
                // Outside review, each attribute opens its own e: segment with its untrimmed
                // value, whether or not it is editable, and the closing '>' gets an x:= segment of
                // its own.
                foreach (HtmlAttribute attr in m_attributes)
                {
                    string attrTag = "e:";
                    sb.Append(Control.EOT);
                    sb.Append(attrTag);
                    sb.Append(" ");
                    sb.Append(attr.Key.Trim());

                    if (attr.Value != null)
                    {
                        sb.Append("=");
                        sb.Append(attr.QuotationString);
                        sb.Append(attr.Value);
                        sb.Append(attr.QuotationString);
                    }
                }

                if (!TagName.StartsWith("&"))
                {
                    sb.Append(Control.EOT);
                    sb.Append("x:=");
                    // Restores self-closing syntax. A tag whose source ended in '/' but whose name
                    // lacks it, such as "<img src=a />" with name img, is closed with "/>". A name
                    // like "br/" already holds the slash.
                    if (isPlaceholder && !TagName.EndsWith("/")) {
                        sb.Append("/");
                    }
                    sb.Append(">");
                }
            }
            sb.Append(Control.ETX);

            return sb.ToString();
        }

        /// <summary>
        /// Attributes keep insertion order, which is both the order the parser met them and the
        /// order they are written out; duplicate keys are not merged.
        /// </summary>
        public void AddHtmlAttribute(string key, string value, bool editable, AttributeQuotation quotation)
        {
            m_attributes.Add(new HtmlAttribute(key, value, editable, quotation));
        }

        /// <summary>
        /// Indexes the list directly, so an index outside 0 to AttributeCount - 1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public HtmlAttribute GetAttribute(int index)
        {
            return m_attributes[index];
        }

        /// <summary>
        /// Compares each trimmed key case-insensitively and returns the first match, or null when
        /// no attribute has that name.
        /// </summary>
        public HtmlAttribute GetAttribute(string name)
        {
            foreach (HtmlAttribute attribute in m_attributes)
            {
                if (String.Compare(attribute.Key.Trim(), name, true) == 0)
                    return attribute;
            }
            return null;
        }

        /// <summary>
        /// Framing characters for the tagged string: STX opens it, ETX ends it and EOT starts each
        /// segment after the header. LF is what preview mode writes for a br tag.
        /// </summary>
        static class Control
        {
            public const char STX = '\x2';


            public const char ETX = '\x3';

            public const char EOT = '\x4';

            public const char LF = '\x5';
        }
    }
}
