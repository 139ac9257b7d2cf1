/*
 * Converts XML-markup string fragments into a tagged form and back. TagString wraps each top-level
 * element in control-character tags that carry a display text and the raw markup, and UntagString
 * strips the tags to recover that markup. Each tag runs from TAG_BEGIN to TAG_END and holds a type
 * letter, four id digits, 'n', the display text, TAG_DELIM, 'x:=' and the raw XML.
 */
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System.Text;
using System.Xml;

namespace BelviVel.Components
{
    /// <summary>
    /// Based on the PO35 xliff mapping implementation.
    /// </summary>
    public class TaggingComponent : Tagging
    {
        /// <summary>
        /// These control characters frame a tag and separate its display part from its raw-XML
        /// part; the untagger splits on them.
        /// </summary>
        const char TAG_BEGIN = '\u0002';
        const char TAG_END = '\u0003';
        const char TAG_DELIM = '\u0004';

        private static string GetTaggedString(string native) {
            try {
                XmlDocument root = new XmlDocument();
                root.PreserveWhitespace = true;
                StringBuilder result = new StringBuilder();

                // Wrapping the fragment in a root element that declares the xliff prefix lets
                // several top-level nodes or xliff-prefixed elements load as one document. A parse
                // error falls to the catch, which returns the input unchanged.
                root.LoadXml("<s xmlns:xliff=\"urn:oasis:names:tc:xliff:document:1.2\">" + native + "</s>");

                // Both counters start at 1 and advance together for each top-level element only,
                // so the third element gets ids 03. Nested elements stay untagged inside their
                // parent's InnerXml.
                int tag = 1;
                int runtag = 1;

                foreach (XmlNode node in root.DocumentElement.ChildNodes) {
                    // Text nodes are appended as OuterXml, so characters such as & stay escaped
                    // and untagging gives back valid markup.
                    if (node is XmlText || node is XmlWhitespace || node is XmlSignificantWhitespace) {
                        result.Append(node.OuterXml);
                    }
                    else if (node is XmlElement) {
                        result.Append(TagElement(node as XmlElement, runtag, tag));
                        tag++;
                        runtag++;
                        // The counters wrap from 255 back to 1 so each id fits the two hex digits
                        // written by TagContentElement.
                        if (tag > 0xFF) {
                            tag = 1;
                        }
                        if (runtag > 0xFF) {
                            runtag = 1;
                        }
                    }
                }
                return result.ToString();
            }
            catch { }
            return native;
        }

        /// <summary>
        /// Chooses the tag shape. An element with an id attribute becomes one placeholder holding
        /// its whole markup. An empty self-closing element becomes a placeholder rebuilt from its
        /// name and attributes. Anything else, including &lt;b&gt;&lt;/b&gt;, becomes a start and
        /// end tag pair.
        /// </summary>
        private static string TagElement(XmlElement xmlElement, int tagIID, int tagXID) {
            if (xmlElement.Attributes["id"] != null) {
                return TagIdElement(xmlElement);
            }
            if (!xmlElement.HasChildNodes && xmlElement.OuterXml.EndsWith("/>")) {
                return TagSingleElement(xmlElement);
            }
            return TagContentElement(xmlElement, tagIID, tagXID);
        }

        /// <summary>
        /// The placeholder display shows the id value and a space, then the example attribute when
        /// present. Its ids are fixed at 0000.
        /// </summary>
        private static string TagIdElement(XmlElement xmlElement) {
            StringBuilder result = new StringBuilder();
            result.Append(TAG_BEGIN.ToString());
            result.Append('p');
            result.Append("0000");
            result.Append('n');
            result.Append(xmlElement.Attributes["id"].Value + " ");
            if (xmlElement.Attributes["example"] != null) {
                result.Append("Example: " + xmlElement.Attributes["example"].Value);
            }
            result.Append(TAG_DELIM.ToString());
            result.Append("x:=");
            result.Append(xmlElement.OuterXml);
            result.Append(TAG_END.ToString());
            return result.ToString();
        }

        private static string TagSingleElement(XmlElement xmlElement) {
            StringBuilder result = new StringBuilder();
            result.Append(TAG_BEGIN.ToString());
            result.Append('p');
            result.Append("0000");
            result.Append('n');
            result.Append('<');
            result.Append(xmlElement.Name);
            result.Append('>');

            result.Append(TAG_DELIM.ToString());
            result.Append("x:=");
            result.Append('<');
            result.Append(xmlElement.Name);

            if (xmlElement.Attributes != null) {
                result.Append(GetAttributes(xmlElement.Attributes));
            }
            result.Append("/>");
            result.Append(TAG_END.ToString());
            return result.ToString();
        }

        /// <summary>
        /// Emits a start tag, the element's InnerXml as plain text, then an end tag with the same
        /// ids. For a first element &lt;b&gt;Hi&lt;/b&gt;, the ids read 0101, the start display is
        /// 'b&gt;' and the end display is '&lt;b'.
        /// </summary>
        private static string TagContentElement(XmlElement xmlElement, int tagIID, int tagXID) {
            StringBuilder result = new StringBuilder();
            result.Append(TAG_BEGIN.ToString());
            result.Append('s');
            result.Append(tagXID.ToString("X2"));
            result.Append(tagIID.ToString("X2"));
            result.Append('n');
            result.Append(xmlElement.Name);
            result.Append('>');

            result.Append(TAG_DELIM.ToString());
            result.Append("x:=");
            result.Append('<');
            result.Append(xmlElement.Name);
            if (xmlElement.Attributes != null) {
                result.Append(GetAttributes(xmlElement.Attributes));
            }
            result.Append('>');
            result.Append(TAG_END.ToString());

            result.Append(xmlElement.InnerXml);

            result.Append(TAG_BEGIN.ToString());
            result.Append('e');
            result.Append(tagXID.ToString("X2"));
            result.Append(tagIID.ToString("X2"));
            result.Append('n');
            result.Append('<');
            result.Append(xmlElement.Name);

            result.Append(TAG_DELIM.ToString());
            result.Append("x:=");
            result.Append("</");
            result.Append(xmlElement.Name);
            result.Append('>');
            result.Append(TAG_END.ToString());

            return result.ToString();
        }

        private static string GetAttributes(XmlAttributeCollection xmlAttributeCollection) {
            StringBuilder result = new StringBuilder();
            foreach (XmlNode attrib in xmlAttributeCollection) {
                result.Append(' ');
                result.Append(attrib.Name);
                result.Append('=');
                result.Append('"');
                result.Append(attrib.Value);
                result.Append('"');
            }
            return result.ToString();
        }

        /// <summary>
        /// Splitting on TAG_BEGIN and TAG_END leaves tag bodies, which contain TAG_DELIM,
        /// alternating with plain text. From each body only the raw XML after the delimiter is
        /// kept.
        /// </summary>
        private static string GetUntaggedString(string tagged) {
            string result = "";
            char[] delim = { TAG_BEGIN, TAG_END };
            foreach (string str in tagged.Split(delim)) {
                int pos1 = str.IndexOf(TAG_DELIM);
                // The offset of 4 covers the delimiter plus the three characters of x:=, so a body
                // ending in TAG_DELIM followed by x:=</b> yields </b>.
                if (pos1 >= 0) {
                    result += str.Substring(pos1 + 4); //Skip tag prefix 'x:=' part, drop Po10 tag features
                }
                else {
                    result += str;
                }
            }
            return result;
        }

        public override string TagString(string str, enmTagReasons reason, enmTagMode tagmode, int flags) {
            return GetTaggedString(str);
        }

        public override string UntagString(string tagstr, enmTagReasons reason, enmTagMode tagmode, int flags) {
            return GetUntaggedString(tagstr);
        }
    }
}
