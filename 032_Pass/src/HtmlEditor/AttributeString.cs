/*
 * Parses the first opening tag of a given element out of an HTML string into a prefix, element
 * name, attribute list and suffix, lets callers query, add, change or remove attributes, and
 * writes the tag back with ToString. TryParse drives the parse, calling ReadText for each name and
 * value and recording each value's original quote in an AttributeItem. On output each item picks a
 * quote and escapes itself through QuotedValue, while prefix and suffix are copied unchanged, so
 * only the tag itself is rebuilt. TryParse clears earlier state through Reset, so one instance can
 * be reused for several parses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pass.HtmlEditor
{
    /// <summary>
    /// One attribute of the tag; Value stays null for a bare attribute with no '=', and Quote is
    /// '\0' when the value was unquoted.
    /// </summary>
    internal class AttributeItem
    {
        public string Name;
        public string Value;
        public char Quote;
        // Qoute to use if output a HTML attributes
        char RecommendedQuote
        {
            get
            {
                // If a value with whitespaces is attached
                // If the seachr does not contain an quote character, take a quote character
                // Otherwise take the other one, if exists the original character is prefered
                char r = Quote;
                if (r == '\0')
                {
                    if (Value == null || Value.IndexOfAny(new char[] { '\"', '\'', ' ', '\t' }) < 0)
                        return r;
                    r = '\"';
                }
                // Example: the unquoted value it's contains a ' so r became ", which the value
                // lacks, so " is returned; a value holding both kinds keeps r and leaves the
                // escaping to QuotedValue.
                if (Value.IndexOf(r) < 0)
                    return r;
                char o = r == '\'' ? '\"' : '\'';
                if (Value.IndexOf(o) < 0)
                    return o;
                return r;
            }
        }
        /// <summary>
        /// Returns the value wrapped in the recommended quote, with that quote turned into an
        /// entity when it also appears in the value; with no quote the raw value is returned.
        /// ToString calls it only when Value is not null.
        /// </summary>
        public string QuotedValue
        {
            get
            {
                // Use appropriate quotes
                // If the string contains quotes escape them
                char q = RecommendedQuote;
                string v = Value;
                // Only needed when both quote kinds occur in the value, since otherwise
                // RecommendedQuote picks the absent one. For example, a"b'c with quote " becomes
                // "a&quot;b'c".
                if (q != '\0' && Value.IndexOf(q)>=0)
                {
                    if (q == '\'')
                    {
                        v = v.Replace("\'", "&apos;");
                    }
                    else
                    {
                        v = v.Replace("\"", "&quot;");
                    }
                }
                StringBuilder tvs = new StringBuilder();
                if (q != '\0')
                    tvs.Append(q);
                tvs.Append(v);
                if (q != '\0')
                    tvs.Append(q);
                return tvs.ToString();
            }
        }
    }

    public class AttributeString
    {
        public AttributeString()
        {
        }

        public void Reset()
        {
            _Prefix = "";
            _Suffix = "";
            _ElementName = "";
            _StandAlone = false;
            _Items.Clear();
        }

        private void SkipSpaces(ref int p, string str)
        {
            while (p < str.Length)
            {
                if (!char.IsWhiteSpace(str[p]))
                    break;
                p++;
            }
        }

        /// <summary>
        /// Reads one name or value at p after skipping whitespace and leaves p just past a closing
        /// quote, or on the character that ended unquoted text. Quoted text comes back without its
        /// quotes and reports its quote char through quote; unquoted text stops at '=', '&gt;' or
        /// whitespace. Returns null at the end of the string or when a '&gt;' is met inside quotes.
        /// </summary>
        private string ReadText(ref int p, string str, ref char quote)
        {
            SkipSpaces(ref p, str);
            int startPos = p;
            quote = '\0';
            if (p >= str.Length)
                return null;
            // Check if the text starts with a " or '
            if (str[p] == '\'' || str[p] == '\"')
                quote = str[p++];
            while (p < str.Length)
            {
                char c = str[p];
                if (quote!='\0' )
                {
                    if (c == quote)
                    {
                        p++;
                        // startPos holds the opening quote and p is now past the closing one, so
                        // both are cut off: for 'a b' at 0, p is 5 and the substring starts at 1
                        // with length 3, giving a b.
                        return str.Substring(startPos + 1, p - startPos - 2);
                    }
                }
                if (quote=='\0')
                {
                    if (c == '=' || c == '>' || char.IsWhiteSpace(c))
                        return str.Substring(startPos, p - startPos);
                }
                if (c == '>')
                    return null;
                p++;
            }
            return null;
        }

        /// <summary>
        /// Accepts the first &lt;element that is directly followed by whitespace or '&gt;', so
        /// &lt;a does not match inside &lt;abbr; element must be lower case because it is searched
        /// in a lowered copy of str. Returns false when no such tag exists or the tag does not end
        /// with '&gt;' or '/&gt;'.
        /// </summary>
        public bool TryParse(string element, string str)
        {
            Reset();
            string lower = str.ToLower();
            int pos = lower.IndexOf("<"+element);
            if (pos < 0)
                return false;
            int p = pos + 1 + element.Length;
            while (p >= str.Length || !(char.IsWhiteSpace(str[p]) || str[p] == '>'))
            {
                pos = lower.IndexOf("<"+element, pos + 1);
                if (pos < 0)
                    return false;
                p = pos + 1 + element.Length;
            }
            // The prefix keeps everything before '<', and the element name keeps the case found in
            // str.
            _Prefix = str.Substring(0, pos);
            _ElementName = str.Substring(pos + 1, p - pos - 1);
            while (true)
            {
                SkipSpaces(ref p, str);
                if (p >= str.Length)
                    return false;
                if (str[p] == '/' && p<str.Length-1 && str[p+1]=='>')
                {
                    _StandAlone = true;
                    p += 2;
                    break;
                }
                if (str[p] =='>')
                {
                    p++;
                    break;
                }
                // A name without '=' gives a bare attribute whose Value stays null; a quoted name
                // is accepted but its quote is not kept.
                AttributeItem item = new AttributeItem();
                char quote = '\0';
                item.Name = ReadText(ref p, str, ref quote);
                if (item.Name == null)
                    return false;
                SkipSpaces(ref p, str);
                if (p < str.Length && str[p] == '=')
                {
                    p++;
                    SkipSpaces(ref p, str);
                    // The value's quote is stored straight into item.Quote so ToString can reuse
                    // the original quoting.
                    item.Value = ReadText(ref p, str,ref item.Quote);
                    if (item.Value == null)
                        return false;
                }
                _Items.Add(item);
            }
            _Suffix = str.Substring(p);
            return true;
        }

        /// <summary>
        /// Matches names ignoring case and returns the first hit; with bCreate a new double-quoted
        /// item with a null value is appended at the end of the list.
        /// </summary>
        private AttributeItem FindAttribute(string name, bool bCreate=false)
        {
            foreach (AttributeItem attribute in _Items)
            {
                if (string.Compare(name, attribute.Name, true)==0)
                    return attribute;
            }
            if (bCreate)
            {
                AttributeItem attribute = new AttributeItem() { Name = name, Quote = '\"' };
                _Items.Add(attribute);
                return attribute;
            }
            return null;
        }

        public bool HasAttribute(string name)
        {
            return FindAttribute(name) == null ? false : true;
        }

        public bool HasAttribute(string name, string value)
        {
            AttributeItem item = FindAttribute(name);
            // The name matches ignoring case, but the value must match exactly, case included.
            return item != null && item.Value == value;
        }

        /// <summary>
        /// Only the first attribute with that name is removed; any duplicates stay.
        /// </summary>
        public void DeleteAttribute(string name)
        {
            AttributeItem attribute = FindAttribute(name);
            if (attribute == null)
                return;
            int p = _Items.IndexOf(attribute);
            if (p >= 0)
                _Items.RemoveAt(p);
            return;
        }

        public void SetAttribute(string name, string value)
        {
            // An existing attribute keeps its place and quote; a new one goes last. A null value
            // writes the attribute bare.
            AttributeItem item = FindAttribute(name, true);
            item.Value = value;
        }

        /// <summary>
        /// Each attribute is written after a single space, so the original whitespace between
        /// attributes is not kept; a standalone tag ends with '/&gt;'.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(_Prefix);
            builder.Append('<');
            builder.Append(_ElementName);
            foreach(AttributeItem attribute in _Items)
            {
                builder.Append(" ");
                builder.Append(attribute.Name);
                if (attribute.Value != null)
                {
                    builder.Append('=');
                    builder.Append(attribute.QuotedValue);
                }
            }
            if (_StandAlone)
            {
                builder.Append('/');
            }
            builder.Append('>');
            builder.Append(_Suffix);
            return builder.ToString();
        }

        bool _StandAlone;
        string _Prefix = "";
        string _Suffix = "";
        string _ElementName = "";
        List<AttributeItem> _Items = new List<AttributeItem>();
    }
}
