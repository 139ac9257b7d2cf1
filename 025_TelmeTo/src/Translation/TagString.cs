using System.Collections.Generic;
using System.Text;

namespace TelmeTo.Translation
{
    /// <summary>
    /// Provide some services around translating between PTX tag strings and WorldServer tag strings.
    /// 
    /// WorldServer can't accept a tag string with tags like ours (though it can have tags like
    /// ours stored in TMs). We get around this by substituting our tags with new integers in one
    /// direction and putting them back in the other.
    /// </summary>
    public class TagString
    {
        public const char EE_BEGINTAG = '\x0002';       // RWS begin tag
        public const char EE_ENDTAG = '\x0003';         // RWS end tag
        public const char EE_SEPTAG = '\x0004';         // RWS separator tag (not used)

        string _WSString;
        string _PTXPrefix;
        List<string> _Tags = new List<string>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ptxString">A string as given by a PTX file.</param>
        public TagString(string ptxString)
        {
            SetPTXString(ptxString);
        }

        /// <summary>
        /// Return WorldServer-friendly string (i.e. {1}, {2}, ...).
        /// </summary>
        public string WSString
        {
            get
            {
                return _WSString;
            }
        }

        /// <summary>
        /// Set the PTX string.
        /// </summary>
        /// <param name="ptxString"></param>
        public void SetPTXString(string ptxString)
        {
            //
            // Make WSString and list of tags
            //
            StringBuilder wsString = new StringBuilder();
            _WSString = null;
            _PTXPrefix = null;
            _Tags.Clear();

            //
            // Drarovex (at least, newer versions) may prefix the string with "ï»¿<t 0>" (which
            // is the UTF8 byte order mark, i.e. hex codes EFBBBF). But WorldServer itself
            // may strip that or they might return other tags along with it. So we save the
            // BOM in separately, when necessary.
            //
            const string BOM = "\uefbb\ufffd\u003c\u0074\u0030\u003e";

            if (ptxString.StartsWith(BOM))
            {
                _PTXPrefix = BOM;
                ptxString = ptxString.Substring(BOM.Length);
            }

            //
            // Scan the PTX string and replace all tags with {1}, {2} and so on. Save
            // the old tags in _Tags.
            // 
            int beginScan = 0;
            while (true)
            {
                int beginTag = ptxString.IndexOf(EE_BEGINTAG, beginScan);
                if (beginTag < 0)
                {
                    wsString.Append(ptxString, beginScan, ptxString.Length - beginScan);
                    break;
                }
                int endTag = ptxString.IndexOf(EE_ENDTAG, beginTag);
                if (endTag < 0)
                    break;                  // something wrong; don't know what to do

                // Append the non-tag data to _WSString
                wsString.Append(ptxString, beginScan, beginTag - beginScan);

                // Add the next tag index ({1}, {2}, ...) to _WSString
                int index = _Tags.Count + 1;
                wsString.AppendFormat("{{{0}}}", index);

                // Add the tag to our array
                _Tags.Add(ptxString.Substring(beginTag, endTag - beginTag + 1));

                // Start next scan (the character after the end tag)
                beginScan = endTag + 1;
            }

            _WSString = wsString.ToString();
        }

        /// <summary>
        /// Given a string from WorldServer using "{n}" to represent tag n, return a PTX string.
        /// </summary>
        /// <param name="wsString"></param>
        /// <returns></returns>
        public string MakePTXString(string wsString)
        {
            StringBuilder ptxString = new StringBuilder();

            if (!string.IsNullOrEmpty(_PTXPrefix))
                ptxString.Append(_PTXPrefix);

            int beginScan = 0;
            while (true)
            {
                int indexOpenBrace = wsString.IndexOf('{', beginScan);
                if (indexOpenBrace < 0)
                {
                    ptxString.Append(wsString, beginScan, wsString.Length - beginScan);     // copy the rest out
                    break;
                }
                int indexCloseBrace = wsString.IndexOf('}', indexOpenBrace);
                if (indexCloseBrace < 0)
                {
                    ptxString.Append(wsString, beginScan, wsString.Length - beginScan);     // no tag: copy the rest out
                    break;
                }

                // Copy the string to the start of the tag replacement string
                ptxString.Append(wsString, beginScan, indexOpenBrace - beginScan);

                // Copy the tag replacement string, which came from the PTX file, to the destination
                int index;
                if (int.TryParse(wsString.Substring(indexOpenBrace + 1, indexCloseBrace - indexOpenBrace - 1), out index) && index >= 1 && index <= _Tags.Count)
                    ptxString.Append(_Tags[index-1]);
                else
                {
                    ptxString.Append('{');          // no tag: keep the brace and scan on after it
                    beginScan = indexOpenBrace + 1;
                    continue;
                }
            

                // Start next scan (the character after the close brace)
                beginScan = indexCloseBrace + 1;
            }

            return ptxString.ToString();
        }
    }
}
