/*
 * Builds a source and a target Garletor segment from the PTX strings of a store request. Source
 * tags are numbered with CalcualteITDTags. Target tags get no numbering of their own; RemapTags
 * gives each one the number and type of the source tag with the same static content, so matching
 * tags share an ITD number across both segments. Target tags with no source counterpart are left
 * out of the target segment.
 */
using System;

namespace DrameLio.Tagging
{
    using System.Globalization;
    using Garletor.LanguagePlatform.Core;
    using Garletor.Core.Globalization;
    using Tools;

    public class StoreTagHandler
    {
        private Segment _sourceSegment = null;
        private Segment _targetSegment = null;

        public StoreTagHandler()
        {
        }

        public Segment SourceSegment
        {
            get { return _sourceSegment; }
        }

        public Segment TargetSegment
        {
            get { return _targetSegment; }
        }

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
        /// Resolves the numeric language code to a culture through PTools.
        /// </summary>
        CultureInfo GetLanguageCulture(int lang)
        {
            return PTools.GetLanguageWithRegionCode(lang);
        }

        /// <summary>
        /// Tag entries with no matching helper are skipped without error. Always returns true.
        /// </summary>
        public bool PrepareSegmentsFromPTX(DrameLio.Contracts.ITranslationStoreData reqData)
        {
            PTXString ptxSource = new PTXString(reqData.SourceString);
            PTXTagHelperArray ptxSrcHelperArray = new PTXTagHelperArray(ptxSource);
            ptxSrcHelperArray.CalcualteITDTags();
            _sourceSegment = new Segment(GetLanguageCulture(reqData.SourceLanguage));

            int index = 0;
            foreach (PTXInfo info in ptxSource.PTXInfoArray)
            {
                if (info.Type == PTXInfoType.Text)
                {
                    _sourceSegment.Add(new Text(info.Content));
                }
                else if (ptxSrcHelperArray.Count > index)
                {
                    PTXTagHelper ptxHelper = ptxSrcHelperArray[index];
                    var tt = AlignTagType(ptxHelper.TagType);
                    // Tag identifiers take the form "x=n", e.g. "x=7" for ITDTag 7, while the
                    // anchor stays the plain number.
                    var tagIndex = string.Format("x={0}",ptxHelper.ITDTag);
                    _sourceSegment.Add(new Tag(tt, tagIndex, ptxHelper.ITDTag));
                    index++;
                }
            }
            
            // Must follow the source loop, because RemapTags reads the ITD numbers that
            // CalcualteITDTags assigned to the source helpers.
            PTXString ptxTarget = new PTXString(reqData.TargetString);
            PTXTagHelperArray ptxTrgHelperArray = new PTXTagHelperArray(ptxTarget);
            ptxTrgHelperArray.RemapTags(ptxSrcHelperArray);
            _targetSegment = new Segment(GetLanguageCulture(reqData.TargetLanguage));
            index = 0;

            foreach (PTXInfo info in ptxTarget.PTXInfoArray)
            {
                if (info.Type == PTXInfoType.Text)
                {
                    _targetSegment.Add(new Text(info.Content));
                }
                else if (ptxTrgHelperArray.Count > index)
                {
                    PTXTagHelper ptxHelper = ptxTrgHelperArray[index];
                    // Dangling tags still use up a helper, so index advances to keep later tags
                    // aligned.
                    if (ptxHelper.TagType != TagType.DanglingTag)
                    {
                        var tt = AlignTagType(ptxHelper.TagType);
                        var tagIndex = string.Format("x={0}", ptxHelper.ITDTag);
                        _targetSegment.Add(new Tag(tt, tagIndex, ptxHelper.ITDTag));
                    }
                    index++;
                }
            }
            return true;
        }
    }
}
