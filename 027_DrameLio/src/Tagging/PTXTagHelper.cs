/*
 * Interprets a single PTX tag for conversion to and from ITD markup. PTXTagHelper reads hex
 * indices and a type letter from the tag text. It also splits the tag body into alternating static
 * parts and editable fragments, so fragments can be replaced and the tag rebuilt with
 * GetTranslatedPTXTag. PTXTagHelperArray wraps one helper per tag of a PTXString or PTXTagArray.
 * CalcualteITDTags must run on a source array before its ITDTag numbers mean anything, and
 * RemapTags copies those numbers onto a target array by matching static content.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DrameLio.Tagging
{
    public class PTXTagHelper
    {
        private PTXTag _ptxTag = null;
        private int _externalIndex;
        private int _internalIndex;
        private string _tagPrefix = string.Empty;
        /// <summary>
        /// Alternates static text and editable fragment text, with static parts at even indices and
        /// fragments at odd ones; after SplitTag the count is always odd.
        /// </summary>
        private List<string> _segmentation = new List<string>();
        /// <summary>
        /// Concatenation of the even segments. Tags that differ only in their editable fragments
        /// compare equal on this value, which RemapTags uses for matching.
        /// </summary>
        private string _staticTagContent = string.Empty;

        public PTXTagHelper(PTXTag ptxTag)
        {
            _ptxTag = ptxTag;
            SplitTag();
            // SplitTag makes sure segmentation is not empty. 
            for (int i = 0; i < _segmentation.Count; i += 2)
            {
                _staticTagContent += _segmentation[i];
            }
            string tag = _ptxTag.TagString;
            // tag[0] is the begin marker and tag[1] a type letter; a non-digit at index 2 shifts
            // the four hex digits one place right. Example: the digits "0102" give external index
            // 0*16+1 = 1 and internal index 0*16+2 = 2.
            int pos = 2;

            if (!Char.IsNumber(tag[pos]))
            {
                pos++;
            }
            _externalIndex = GetIntValue(tag[pos]) * 16;
            _externalIndex += GetIntValue(tag[pos + 1]);
            _internalIndex = GetIntValue(tag[pos + 2]) * 16;
            _internalIndex += GetIntValue(tag[pos + 3]);
            this.ITDTag = 0;
            TagType = TagType.Placehoder;
            // The type stays Placeholder unless a type letter is found. An internal index of 0
            // marks a start or end as isolated, so CalcualteITDTags does not try to pair it. The
            // 'e' check runs last and wins if both letters appear.
            if (tag[1] == 's' || tag[2] == 's')
            {
                TagType = (_internalIndex == 0) ? TagType.IsolatedStartTag : TagType.StartTag;
            }
            if (tag[1] == 'e')
            {
                TagType = (_internalIndex == 0) ? TagType.IsolatedEndTag : TagType.EndTag;
            }
        }

        public TagType TagType { get; set; }
        public int ITDTag { get; set; }
        public bool MappedToTarget { get; set; }

        public int InternalIndex
        {
            get { return _internalIndex; }
        }

        public int ExternalIndex
        {
            get { return _externalIndex; }
        }

        public String StaticTagContent
        {
            get { return _staticTagContent; }
        }

        /// <summary>
        /// Case-insensitive hex digit value: '7' gives 7, and 'B' or 'b' gives 11. Other characters
        /// are not rejected.
        /// </summary>
        int GetIntValue(char x)
        {
            if (x >= '0' && x <= '9')
            {
                return x - '0';
            }
            return Char.ToLower(x) - 'a' + 10;
        }

        public bool IsEditableFragment(String str)
        {
            return str[0] == 'e';
        }

        /// <summary>
        /// Returns the index just past the first '=', e.g. 2 for "e=x". Throws if a NUL character
        /// is reached first.
        /// </summary>
        public int OffsetToEditableFragment(String str)
        {
            for (int pos = 0; str[pos] != 0; pos++)
            {
                if (str[pos] == '=')
                {
                    return pos + 1;
                }
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Empty until an ITD number has been assigned, so PopulateTagcontainer stores empty values
        /// for tags still at 0.
        /// </summary>
        public string GetPTXTag()
        {
            if (ITDTag != 0)
            {
                return _ptxTag.TagString;
            }
            return String.Empty;
        }

        /// <summary>
        /// Editable fragments sit at the odd indices, so 3 segments give 1 fragment and 5 give 2;
        /// the pos argument of GetSubSegment and SetSubSegment counts only those fragments.
        /// </summary>
        public int GetSubSegmentCount()
        {
            if (_segmentation.Count != 0)
            {
                return (_segmentation.Count - 1) / 2;
            }
            return 0;
        }

        public String GetSubSegment(int pos)
        {
            return _segmentation[pos * 2 + 1];
        }

        public void SetSubSegment(int pos, String str)
        {
            _segmentation[pos * 2 + 1] = str;
        }

        /// <summary>
        /// Throws ArgumentException when the tag has no EE_SEPTAG. The prefix, up to and including
        /// the first separator, is kept apart from the segments. Each later subtag ends at a
        /// separator or EE_ENDTAG. Ordinary subtags are appended to the current static part. A
        /// subtag starting with 'e' closes the static part after its '=', stores the text up to the
        /// separator as an editable fragment, and starts a new static part with that separator.
        /// </summary>
        public void SplitTag()
        {
            _segmentation.Clear();
            String ptxtag = _ptxTag.TagString;
            int tagpos = 0;

            while (tagpos < ptxtag.Length)
            {
                if (ptxtag[tagpos] == TagTools.EE_SEPTAG)
                {
                    break;
                }
                tagpos++;
            }
            if (tagpos >= ptxtag.Length)
            {
                throw new ArgumentException();
            }
            tagpos++;
            _tagPrefix = ptxtag.Substring(0, tagpos);

            String str = String.Empty;

            int pos = tagpos;

            // Example: a body of "a=1" + SEP + "e=x" + END gives the segments ["a=1" + SEP + "e=",
            // "x", END].
            for (int i = tagpos; i < ptxtag.Length; i++)
            {
                if (ptxtag[i] == TagTools.EE_SEPTAG || ptxtag[i] == TagTools.EE_ENDTAG)
                {
                    /// subtag contains a tagged fragment
                    if (ptxtag[pos] == 'e')
                    {
                        int offset = OffsetToEditableFragment(ptxtag.Substring(pos));
                        str += ptxtag.Substring(pos, offset);
                        pos += offset;
                        _segmentation.Add(str);
                        /// editable fragment
                        str = ptxtag.Substring(pos, i - pos);
                        _segmentation.Add(str);
                        /// trailing separator
                        str = ptxtag[i].ToString();
                        pos = i + 1;
                    }
                    /// ordinary subtag
                    else
                    {
                        str += ptxtag.Substring(pos, i - pos + 1);
                        pos = i + 1;
                    }
                }
            }
            _segmentation.Add(str);
        }

        /// <summary>
        /// Dangling tags yield an empty string. Starts give "&lt;n&gt;", ends give "&lt;/n&gt;" and
        /// anything else gives "&lt;n/&gt;", where n is ITDTag; an end tag with ITDTag 4 gives
        /// "&lt;/4&gt;".
        /// </summary>
        public string GetITDTagAsString()
        {
            string result = string.Empty;
            if (TagType == TagType.DanglingTag)
            {
                return result;
            }
            if (TagType == TagType.StartTag || TagType == TagType.IsolatedStartTag)
            {
                result = "<{0}>";
            }
            else if (TagType == TagType.EndTag || TagType == TagType.IsolatedEndTag)
            {
                result = "</{0}>";
            }
            else
            {
                result = "<{0}/>";
            }
            return String.Format(result, ITDTag);
        }

        /// <summary>
        /// The prefix plus all segments reproduces the original tag text, or the tag with new
        /// fragments after SetSubSegment.
        /// </summary>
        public String GetTranslatedPTXTag()
        {
            StringBuilder strb = new StringBuilder();
            strb.Append(_tagPrefix);
            for (int i = 0; i < _segmentation.Count; i++)
            {
                strb.Append(_segmentation[i]);
            }
            return strb.ToString();
        }
    }

    public class PTXTagHelperArray : List<PTXTagHelper>
    {
        public PTXTagHelperArray(PTXString ptxString)
        {
            for (int i = 0; i < ptxString.PTXTagArray.Count; i++)
            {
                this.Add(new PTXTagHelper(ptxString.PTXTagArray[i]));
            }
        }

        public PTXTagHelperArray(PTXTagArray ptxTagArray)
        {
            for (int i = 0; i < ptxTagArray.Count; i++)
            {
                this.Add(new PTXTagHelper(ptxTagArray[i]));
            }
        }

        /// <summary>
        /// Every tag except EndTag, isolated ends included, takes its ExternalIndex as ITD number.
        /// An EndTag takes the number of the nearest earlier StartTag with the same InternalIndex,
        /// so the pair renders as "&lt;n&gt;" and "&lt;/n&gt;". Example: a start with external 5
        /// and internal 2, followed by an end with internal 2, both get 5. An EndTag with no such
        /// partner throws ArgumentException.
        /// </summary>
        public void CalcualteITDTags()
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].TagType == TagType.EndTag)
                {
                    bool found = false;
                    for (int j = i - 1; j >= 0; j--)
                    {
                        if (this[j].TagType == TagType.StartTag && this[j].InternalIndex == this[i].InternalIndex)
                        {
                            this[i].ITDTag = this[j].ITDTag;
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        throw new ArgumentException();
                    }
                }
                else
                {
                    this[i].ITDTag = this[i].ExternalIndex;
                }
            }
        }

        /// <summary>
        /// Each target tag takes ITDTag and TagType from the first source tag with equal
        /// StaticTagContent that is not yet used. MappedToTarget is set on the source helper, so
        /// duplicates pair off in order and the source array stays marked for later calls.
        /// Unmatched targets become DanglingTag.
        /// </summary>
        public void RemapTags(PTXTagHelperArray pthaSource)
        {
            PTXTagHelper srcHelper = null;
            PTXTagHelper trgHelper = null;
            for (int i = 0; i < Count; i++)
            {
                trgHelper = this[i];
                bool mapped = false;
                for (int j = 0; j < pthaSource.Count; j++)
                {
                    srcHelper = pthaSource[j];
                    if (trgHelper.StaticTagContent == srcHelper.StaticTagContent && !srcHelper.MappedToTarget)
                    {
                        trgHelper.ITDTag = srcHelper.ITDTag;
                        trgHelper.TagType = srcHelper.TagType;
                        srcHelper.MappedToTarget = true;
                        mapped = true;
                        break;
                    }
                }
                if (!mapped)
                {
                    trgHelper.TagType = TagType.DanglingTag;
                }
            }
        }

        /// <summary>
        /// Keys are ITD strings and values are PTX tags; when a key repeats, the last helper's
        /// value is kept.
        /// </summary>
        public void PopulateTagcontainer(TagContainer tagContainer)
        {
            string itdstring = string.Empty;
            for (int i = 0; i < this.Count; i++)
            {
                itdstring = string.Format("{0}", this[i].GetITDTagAsString());
                tagContainer[itdstring] = this[i].GetPTXTag();
            }
        }

        /// <summary>
        /// Matches by ITD string and returns the first match, or null when none matches.
        /// </summary>
        public PTXTagHelper FindTag(PTXTagHelper pth)
        {
            string itdtag = pth.GetITDTagAsString();
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].GetITDTagAsString() == itdtag)
                {
                    return this[i];
                }
            }
            return null;
        }
    }
}
