/*
 * Converts a PTX search string into a Garletor segment and converts a segment back into PTX.
 * CreateSegmentFromPTX parses the string, numbers its tags with CalcualteITDTags and keeps the
 * helper array in a field. BuildSegmentFromPTX then emits Text and Tag elements in string order.
 * GetPTXFromSegment uses the stored helper array to replace each Start, End or Placeholder tag
 * with its PTX tag text, so CreateSegmentFromPTX must have run first.
 */
using System.Text;
using Garletor.LanguagePlatform.Core;
using Garletor.Core.Globalization;
using System.Globalization;

namespace DrameLio.Tagging
{
    public class SearchTagHandler : DrameLio.Contracts.ISearchTagHandler
    {
        private PTXTagHelperArray _ptxTagHelperArray = null;
        private Segment _searchSegment = null;
        private string _ptxSearchString = string.Empty;

        public SearchTagHandler()
        {
        }

        #region ISearchTagHandler Members

        public Segment SearchSegment
        {
            get { return _searchSegment; }
        }

        #endregion

        #region ISearchTagHandler Members

        /// <summary>
        /// Always returns true; exceptions from parsing or tag pairing propagate to the caller.
        /// </summary>
        public bool CreateSegmentFromPTX(string searchString, CultureInfo culture)
        {
            _ptxSearchString = searchString;
            PTXString ptxString = new PTXString(_ptxSearchString);
            _ptxTagHelperArray = new PTXTagHelperArray(ptxString);
            _ptxTagHelperArray.CalcualteITDTags();
            CultureCode cc = new CultureCode(culture);
            BuildSegmentFromPTX(ptxString, cc);
            return true;
        }

        /// <summary>
        /// Isolated start and end tags, dangling tags and any other type map to Standalone.
        /// </summary>
        private Garletor.LanguagePlatform.Core.TagType AlignTagType(DrameLio.Tagging.TagType type)
        {
            switch (type)
            {
                case DrameLio.Tagging.TagType.StartTag: return Garletor.LanguagePlatform.Core.TagType.Start;
                case DrameLio.Tagging.TagType.EndTag: return Garletor.LanguagePlatform.Core.TagType.End;
                case DrameLio.Tagging.TagType.Placehoder: return Garletor.LanguagePlatform.Core.TagType.Placeholder;
                default: return Garletor.LanguagePlatform.Core.TagType.Standalone;
            }
        }

        /// <summary>
        /// Both hooks return their input unchanged; they mark where text passes between PTX and
        /// segment form.
        /// </summary>
        public static string NormalizeString(string str)
        {
            return str;
        }

        public static string DeNormalizeString(string str)
        {
            return str;
        }

        /// <summary>
        /// Walks the PTXInfo entries in order and takes helpers by a running index, relying on Tag
        /// entries and helpers matching one to one. If there are more Tag entries than helpers, it
        /// throws ArgumentException. Each tag uses its ITD number as identifier and anchor, so
        /// ITDTag 3 gives the id "3".
        /// </summary>
        private void BuildSegmentFromPTX(PTXString ptxSourceStr, CultureCode culture)
        {
            int index = 0;
            _searchSegment = new Segment(culture);
            foreach (PTXInfo info in ptxSourceStr.PTXInfoArray)
            {
                if (info.Type == PTXInfoType.Text)
                {
                    _searchSegment.Add(new Text(NormalizeString(info.Content)));
                }
                else
                {
                    if (_ptxTagHelperArray.Count <= index)
                    {
                        throw new System.ArgumentException();
                    }
                    PTXTagHelper ptxHelper = _ptxTagHelperArray[index];
                    Garletor.LanguagePlatform.Core.TagType type = AlignTagType(_ptxTagHelperArray[index].TagType);
                    _searchSegment.Add(new Tag(type, ptxHelper.ITDTag.ToString(), ptxHelper.ITDTag));
                    index++;
                }
            }
        }

        /// <summary>
        /// Returns the rebuilt PTX tag of the first helper whose ITD string matches, or an empty
        /// string when none does.
        /// </summary>
        private string GetRelatedPTXTag(string itdtag)
        {
            for (int i = 0; i < _ptxTagHelperArray.Count; i++)
            {
                if (itdtag == _ptxTagHelperArray[i].GetITDTagAsString())
                {
                    return _ptxTagHelperArray[i].GetTranslatedPTXTag();
                }
            }
            return string.Empty;
        }

        public string GetPTXFromSegment(Segment segment)
        {
            StringBuilder sb = new StringBuilder();
            foreach(SegmentElement segElem in segment.Elements)
            {
                if (segElem != null)
                { 
                    // Null elements are skipped, and elements that are neither Text nor Tag throw
                    // ArgumentException.
                    if (segElem is Text)
                    {
                        sb.Append(DeNormalizeString(segElem.ToString()));
                    }
                    else if (segElem is Tag)
                    {
                        // first handle internal tags
                        Tag itdTag = segElem as Tag;
                        // Start and placeholder keys are built from the anchor as "<n>" and
                        // "<n/>", matching GetITDTagAsString; Standalone tags add nothing to the
                        // output.
                        if (itdTag.Type == Garletor.LanguagePlatform.Core.TagType.Start)
                        {
                            string itdstr = "<" + itdTag.Anchor.ToString() + ">";
                            sb.Append(GetRelatedPTXTag(itdstr));
                        }
                        else if (itdTag.Type == Garletor.LanguagePlatform.Core.TagType.End)
                        {
                            sb.Append(GetRelatedPTXTag(itdTag.ToString()));
                        }
                        else if (itdTag.Type == Garletor.LanguagePlatform.Core.TagType.Placeholder)
                        {
                            string itdstr = "<" + itdTag.Anchor.ToString() + "/>";
                            sb.Append(GetRelatedPTXTag(itdstr));
                        }
                    }
                    else
                    {
                        throw new System.ArgumentException();
                    }
                }
            }
            return sb.ToString();
        }

        #endregion
    }
}
