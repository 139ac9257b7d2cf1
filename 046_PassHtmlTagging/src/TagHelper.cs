// Written from its callers (046 HtmlTag, 029 tagging component, HTML Help parsers, entity conversion): the
// host tagged-string form of HTML text and the entity tables.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Pass.AddIn.Core;

namespace Pass.HtmlTagging
{
    public static class TagHelper
    {
        /// <summary>
        /// Characters that stay escaped in text: the entity (column 0) for the character (column 1).
        /// </summary>
        public static readonly string[,] m_entityXMLTable = new string[,]
        {
            {"&amp;", "&"}, {"&lt;", "<"}, {"&gt;", ">"}, {"&quot;", "\""}
        };

        /// <summary>
        /// The HTML 4 named entities: the entity (column 0) and its character (column 1).
        /// </summary>
        public static readonly string[,] m_entityHTMLTable = new string[,]
        {
            {"&quot;", "\u0022"}, {"&amp;", "\u0026"}, {"&lt;", "\u003C"}, {"&gt;", "\u003E"},
            {"&nbsp;", "\u00A0"}, {"&iexcl;", "\u00A1"}, {"&cent;", "\u00A2"}, {"&pound;", "\u00A3"},
            {"&curren;", "\u00A4"}, {"&yen;", "\u00A5"}, {"&brvbar;", "\u00A6"}, {"&sect;", "\u00A7"},
            {"&uml;", "\u00A8"}, {"&copy;", "\u00A9"}, {"&ordf;", "\u00AA"}, {"&laquo;", "\u00AB"},
            {"&not;", "\u00AC"}, {"&shy;", "\u00AD"}, {"&reg;", "\u00AE"}, {"&macr;", "\u00AF"},
            {"&deg;", "\u00B0"}, {"&plusmn;", "\u00B1"}, {"&sup2;", "\u00B2"}, {"&sup3;", "\u00B3"},
            {"&acute;", "\u00B4"}, {"&micro;", "\u00B5"}, {"&para;", "\u00B6"}, {"&middot;", "\u00B7"},
            {"&cedil;", "\u00B8"}, {"&sup1;", "\u00B9"}, {"&ordm;", "\u00BA"}, {"&raquo;", "\u00BB"},
            {"&frac14;", "\u00BC"}, {"&frac12;", "\u00BD"}, {"&frac34;", "\u00BE"}, {"&iquest;", "\u00BF"},
            {"&Agrave;", "\u00C0"}, {"&Aacute;", "\u00C1"}, {"&Acirc;", "\u00C2"}, {"&Atilde;", "\u00C3"},
            {"&Auml;", "\u00C4"}, {"&Aring;", "\u00C5"}, {"&AElig;", "\u00C6"}, {"&Ccedil;", "\u00C7"},
            {"&Egrave;", "\u00C8"}, {"&Eacute;", "\u00C9"}, {"&Ecirc;", "\u00CA"}, {"&Euml;", "\u00CB"},
            {"&Igrave;", "\u00CC"}, {"&Iacute;", "\u00CD"}, {"&Icirc;", "\u00CE"}, {"&Iuml;", "\u00CF"},
            {"&ETH;", "\u00D0"}, {"&Ntilde;", "\u00D1"}, {"&Ograve;", "\u00D2"}, {"&Oacute;", "\u00D3"},
            {"&Ocirc;", "\u00D4"}, {"&Otilde;", "\u00D5"}, {"&Ouml;", "\u00D6"}, {"&times;", "\u00D7"},
            {"&Oslash;", "\u00D8"}, {"&Ugrave;", "\u00D9"}, {"&Uacute;", "\u00DA"}, {"&Ucirc;", "\u00DB"},
            {"&Uuml;", "\u00DC"}, {"&Yacute;", "\u00DD"}, {"&THORN;", "\u00DE"}, {"&szlig;", "\u00DF"},
            {"&agrave;", "\u00E0"}, {"&aacute;", "\u00E1"}, {"&acirc;", "\u00E2"}, {"&atilde;", "\u00E3"},
            {"&auml;", "\u00E4"}, {"&aring;", "\u00E5"}, {"&aelig;", "\u00E6"}, {"&ccedil;", "\u00E7"},
            {"&egrave;", "\u00E8"}, {"&eacute;", "\u00E9"}, {"&ecirc;", "\u00EA"}, {"&euml;", "\u00EB"},
            {"&igrave;", "\u00EC"}, {"&iacute;", "\u00ED"}, {"&icirc;", "\u00EE"}, {"&iuml;", "\u00EF"},
            {"&eth;", "\u00F0"}, {"&ntilde;", "\u00F1"}, {"&ograve;", "\u00F2"}, {"&oacute;", "\u00F3"},
            {"&ocirc;", "\u00F4"}, {"&otilde;", "\u00F5"}, {"&ouml;", "\u00F6"}, {"&divide;", "\u00F7"},
            {"&oslash;", "\u00F8"}, {"&ugrave;", "\u00F9"}, {"&uacute;", "\u00FA"}, {"&ucirc;", "\u00FB"},
            {"&uuml;", "\u00FC"}, {"&yacute;", "\u00FD"}, {"&thorn;", "\u00FE"}, {"&yuml;", "\u00FF"},
            {"&OElig;", "\u0152"}, {"&oelig;", "\u0153"}, {"&Scaron;", "\u0160"}, {"&scaron;", "\u0161"},
            {"&Yuml;", "\u0178"}, {"&fnof;", "\u0192"}, {"&circ;", "\u02C6"}, {"&tilde;", "\u02DC"},
            {"&Alpha;", "\u0391"}, {"&Beta;", "\u0392"}, {"&Gamma;", "\u0393"}, {"&Delta;", "\u0394"},
            {"&Epsilon;", "\u0395"}, {"&Zeta;", "\u0396"}, {"&Eta;", "\u0397"}, {"&Theta;", "\u0398"},
            {"&Iota;", "\u0399"}, {"&Kappa;", "\u039A"}, {"&Lambda;", "\u039B"}, {"&Mu;", "\u039C"},
            {"&Nu;", "\u039D"}, {"&Xi;", "\u039E"}, {"&Omicron;", "\u039F"}, {"&Pi;", "\u03A0"},
            {"&Rho;", "\u03A1"}, {"&Sigma;", "\u03A3"}, {"&Tau;", "\u03A4"}, {"&Upsilon;", "\u03A5"},
            {"&Phi;", "\u03A6"}, {"&Chi;", "\u03A7"}, {"&Psi;", "\u03A8"}, {"&Omega;", "\u03A9"},
            {"&alpha;", "\u03B1"}, {"&beta;", "\u03B2"}, {"&gamma;", "\u03B3"}, {"&delta;", "\u03B4"},
            {"&epsilon;", "\u03B5"}, {"&zeta;", "\u03B6"}, {"&eta;", "\u03B7"}, {"&theta;", "\u03B8"},
            {"&iota;", "\u03B9"}, {"&kappa;", "\u03BA"}, {"&lambda;", "\u03BB"}, {"&mu;", "\u03BC"},
            {"&nu;", "\u03BD"}, {"&xi;", "\u03BE"}, {"&omicron;", "\u03BF"}, {"&pi;", "\u03C0"},
            {"&rho;", "\u03C1"}, {"&sigmaf;", "\u03C2"}, {"&sigma;", "\u03C3"}, {"&tau;", "\u03C4"},
            {"&upsilon;", "\u03C5"}, {"&phi;", "\u03C6"}, {"&chi;", "\u03C7"}, {"&psi;", "\u03C8"},
            {"&omega;", "\u03C9"}, {"&thetasym;", "\u03D1"}, {"&upsih;", "\u03D2"}, {"&piv;", "\u03D6"},
            {"&ensp;", "\u2002"}, {"&emsp;", "\u2003"}, {"&thinsp;", "\u2009"}, {"&zwnj;", "\u200C"},
            {"&zwj;", "\u200D"}, {"&lrm;", "\u200E"}, {"&rlm;", "\u200F"}, {"&ndash;", "\u2013"},
            {"&mdash;", "\u2014"}, {"&lsquo;", "\u2018"}, {"&rsquo;", "\u2019"}, {"&sbquo;", "\u201A"},
            {"&ldquo;", "\u201C"}, {"&rdquo;", "\u201D"}, {"&bdquo;", "\u201E"}, {"&dagger;", "\u2020"},
            {"&Dagger;", "\u2021"}, {"&bull;", "\u2022"}, {"&hellip;", "\u2026"}, {"&permil;", "\u2030"},
            {"&prime;", "\u2032"}, {"&Prime;", "\u2033"}, {"&lsaquo;", "\u2039"}, {"&rsaquo;", "\u203A"},
            {"&oline;", "\u203E"}, {"&frasl;", "\u2044"}, {"&euro;", "\u20AC"}, {"&image;", "\u2111"},
            {"&weierp;", "\u2118"}, {"&real;", "\u211C"}, {"&trade;", "\u2122"}, {"&alefsym;", "\u2135"},
            {"&larr;", "\u2190"}, {"&uarr;", "\u2191"}, {"&rarr;", "\u2192"}, {"&darr;", "\u2193"},
            {"&harr;", "\u2194"}, {"&crarr;", "\u21B5"}, {"&lArr;", "\u21D0"}, {"&uArr;", "\u21D1"},
            {"&rArr;", "\u21D2"}, {"&dArr;", "\u21D3"}, {"&hArr;", "\u21D4"}, {"&forall;", "\u2200"},
            {"&part;", "\u2202"}, {"&exist;", "\u2203"}, {"&empty;", "\u2205"}, {"&nabla;", "\u2207"},
            {"&isin;", "\u2208"}, {"&notin;", "\u2209"}, {"&ni;", "\u220B"}, {"&prod;", "\u220F"},
            {"&sum;", "\u2211"}, {"&minus;", "\u2212"}, {"&lowast;", "\u2217"}, {"&radic;", "\u221A"},
            {"&prop;", "\u221D"}, {"&infin;", "\u221E"}, {"&ang;", "\u2220"}, {"&and;", "\u2227"},
            {"&or;", "\u2228"}, {"&cap;", "\u2229"}, {"&cup;", "\u222A"}, {"&int;", "\u222B"},
            {"&there4;", "\u2234"}, {"&sim;", "\u223C"}, {"&cong;", "\u2245"}, {"&asymp;", "\u2248"},
            {"&ne;", "\u2260"}, {"&equiv;", "\u2261"}, {"&le;", "\u2264"}, {"&ge;", "\u2265"},
            {"&sub;", "\u2282"}, {"&sup;", "\u2283"}, {"&nsub;", "\u2284"}, {"&sube;", "\u2286"},
            {"&supe;", "\u2287"}, {"&oplus;", "\u2295"}, {"&otimes;", "\u2297"}, {"&perp;", "\u22A5"},
            {"&sdot;", "\u22C5"}, {"&lceil;", "\u2308"}, {"&rceil;", "\u2309"}, {"&lfloor;", "\u230A"},
            {"&rfloor;", "\u230B"}, {"&lang;", "\u2329"}, {"&rang;", "\u232A"}, {"&loz;", "\u25CA"},
            {"&spades;", "\u2660"}, {"&clubs;", "\u2663"}, {"&hearts;", "\u2665"}, {"&diams;", "\u2666"}
        };

        /// <summary>
        /// Entities kept as entities in the text and shown as placeholder tags: the entity (column 0)
        /// and its decimal code (column 1).
        /// </summary>
        public static readonly string[,] m_entityTagTable = new string[,]
        {
            {"&amp;", "38"}, {"&lt;", "60"}, {"&gt;", "62"}, {"&nbsp;", "160"}, {"&shy;", "173"},
            {"&ensp;", "8194"}, {"&emsp;", "8195"}, {"&thinsp;", "8201"}, {"&zwnj;", "8204"},
            {"&zwj;", "8205"}, {"&lrm;", "8206"}, {"&rlm;", "8207"}
        };

        /// <summary>
        /// Attributes whose values are text to translate: the tag name (column 0, "*" for any tag)
        /// and the attribute name (column 1).
        /// </summary>
        static readonly string[,] m_editableAttributes = new string[,]
        {
            {"*", "title"}, {"*", "alt"}, {"*", "summary"}, {"*", "label"}, {"*", "placeholder"},
            {"*", "abbr"}, {"*", "standby"}, {"input", "value"}, {"button", "value"}, {"option", "value"}
        };

        const char STX = '\x2';
        const char ETX = '\x3';
        const char EOT = '\x4';

        static readonly Regex m_markup = new Regex(@"<!--.*?-->|<[^<>]+>|&(#[0-9]+|#[xX][0-9a-fA-F]+|[A-Za-z][A-Za-z0-9]*);", RegexOptions.Singleline);

        public static bool IsEditable(string tagName, string attrName)
        {
            if (tagName == null || attrName == null)
                return false;
            string tag = tagName.Trim();
            string attr = attrName.Trim();
            for (int i = 0; i < m_editableAttributes.GetLength(0); i++)
            {
                if ((m_editableAttributes[i, 0] == "*" || String.Compare(m_editableAttributes[i, 0], tag, true) == 0)
                    && String.Compare(m_editableAttributes[i, 1], attr, true) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The entity from the tag table for "&amp;name;" or "&amp;#code;", or null.
        /// </summary>
        static string TagEntity(string entity)
        {
            string code = null;
            if (entity[1] == '#')
            {
                bool hex = entity[2] == 'x' || entity[2] == 'X';
                code = Convert.ToInt32(entity.Substring(hex ? 3 : 2, entity.Length - (hex ? 4 : 3)), hex ? 16 : 10).ToString();
            }
            for (int i = 0; i < m_entityTagTable.GetLength(0); i++)
            {
                if (m_entityTagTable[i, 0] == entity || m_entityTagTable[i, 1] == code)
                    return entity;
            }
            return null;
        }

        /// <summary>
        /// Turns the HTML tags and the tag-table entities of the text into host tags; the text between
        /// them stays as it is. A start tag and its end tag share their ids; other tags get internal id 0.
        /// </summary>
        public static string CreateTaggedString(string str, enmTagReasons reason)
        {
            if (string.IsNullOrEmpty(str))
                return str;
            List<Match> parts = new List<Match>();
            List<HtmlTag> tags = new List<HtmlTag>();
            foreach (Match m in m_markup.Matches(str))
            {
                HtmlTag tag;
                if (m.Value[0] == '&')
                {
                    if (TagEntity(m.Value) == null)
                        continue;
                    tag = HtmlTag.FromEntity(m.Value);
                }
                else if (m.Value.StartsWith("<!") || m.Value.StartsWith("<?") || m.Value.StartsWith("<%"))
                {
                    tag = new HtmlTag();
                    tag.TagName = m.Value.Substring(1, m.Value.Length - 2);
                    tag.DisplayName = m.Value.StartsWith("<!--") ? "<!-->" : "<" + tag.TagName.Split(' ')[0] + ">";
                    tag.Type = TagType.PlaceHolder;
                }
                else
                {
                    tag = HtmlTag.FromHtmlString(m.Value);
                }
                parts.Add(m);
                tags.Add(tag);
            }

            int id = 0;
            for (int i = 0; i < tags.Count; i++)
            {
                HtmlTag tag = tags[i];
                if (tag.Type == TagType.EndTag && tag.Xid != 0)
                    continue;
                // Ids run from 1 to 255 and wrap, so that each keeps its two hex digits.
                id = id % 0xFF + 1;
                tag.Xid = id;
                if (tag.Type != TagType.StartTag)
                    continue;
                int depth = 0;
                for (int j = i + 1; j < tags.Count; j++)
                {
                    if (String.Compare(tags[j].TagName, tag.TagName, true) != 0)
                        continue;
                    if (tags[j].Type == TagType.StartTag)
                        depth++;
                    else if (tags[j].Type == TagType.EndTag && depth-- == 0)
                    {
                        if (tags[j].Xid == 0)
                        {
                            tag.Iid = tag.Xid;
                            tags[j].Xid = tag.Xid;
                            tags[j].Iid = tag.Xid;
                        }
                        break;
                    }
                }
            }

            StringBuilder sb = new StringBuilder();
            int pos = 0;
            for (int i = 0; i < parts.Count; i++)
            {
                sb.Append(str, pos, parts[i].Index - pos);
                sb.Append(tags[i].GetTaggedString(reason));
                pos = parts[i].Index + parts[i].Length;
            }
            sb.Append(str, pos, str.Length - pos);
            return sb.ToString();
        }

        /// <summary>
        /// Puts back the markup of each host tag: the segments after the tag's head, each without its
        /// "x:" or "e:" prefix and the '=' that may follow it.
        /// </summary>
        public static string CreateUntaggedString(string tagstr, enmTagReasons reason)
        {
            if (string.IsNullOrEmpty(tagstr))
                return tagstr;
            StringBuilder sb = new StringBuilder();
            int pos = 0;
            while (pos < tagstr.Length)
            {
                int start = tagstr.IndexOf(STX, pos);
                if (start < 0)
                    break;
                int end = tagstr.IndexOf(ETX, start);
                if (end < 0)
                    break;
                sb.Append(tagstr, pos, start - pos);
                string[] fields = tagstr.Substring(start + 1, end - start - 1).Split(EOT);
                for (int i = 1; i < fields.Length; i++)
                {
                    string field = fields[i];
                    if (field.StartsWith("x:") || field.StartsWith("e:"))
                        field = field.Substring(2);
                    if (field.StartsWith("="))
                        field = field.Substring(1);
                    sb.Append(field);
                }
                pos = end + 1;
            }
            sb.Append(tagstr, pos, tagstr.Length - pos);
            return sb.ToString();
        }

        /// <summary>
        /// Plain text as HTML text: the characters of the XML table become their entities.
        /// </summary>
        public static string SimpleTagString(string str)
        {
            if (str == null)
                return null;
            StringBuilder sb = new StringBuilder(str.Length);
            foreach (char ch in str)
            {
                string entity = null;
                for (int i = 0; i < m_entityXMLTable.GetLength(0); i++)
                {
                    if (m_entityXMLTable[i, 1][0] == ch)
                    {
                        entity = m_entityXMLTable[i, 0];
                        break;
                    }
                }
                if (entity != null)
                    sb.Append(entity);
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// HTML text as plain text: named entities of the tables and numeric ones become their
        /// characters; unknown entities stay as they are.
        /// </summary>
        public static string SimpleUntagString(string str)
        {
            if (str == null)
                return null;
            return m_markup.Replace(str, m =>
            {
                string e = m.Value;
                if (e[0] != '&')
                    return e;
                if (e[1] == '#')
                {
                    bool hex = e[2] == 'x' || e[2] == 'X';
                    return ((char)Convert.ToInt32(e.Substring(hex ? 3 : 2, e.Length - (hex ? 4 : 3)), hex ? 16 : 10)).ToString();
                }
                for (int i = 0; i < m_entityHTMLTable.GetLength(0); i++)
                {
                    if (m_entityHTMLTable[i, 0] == e)
                        return m_entityHTMLTable[i, 1];
                }
                return e;
            });
        }
    }
}
