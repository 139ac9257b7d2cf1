/*
 * Walks a string list resource by resource and token by token, turning each token that passes the
 * translatability check, the export-option position filter and the translation-state filter into a
 * bilingual paragraph unit with one source and one target segment, and streams it through a
 * paragraph buffer to the Output handler. Token text is parsed by Tagging into a tag tree, which
 * is converted into text, placeholder and tag-pair markup. Tag attributes collected from the
 * target text are emitted afterwards as separate paragraph units. ParseNext drives the whole
 * export in one call, so Output must be assigned first. The tag ID counter, the alternating
 * context colour and the first-paragraph flag persist across tokens.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Garletor.Core.Globalization;
using Garletor.FileTypeSupport.Framework.Core.Utilities;
using Garletor.FileTypeSupport.Framework.NativeApi;
using Garletor.FileTypeSupport.Framework.BilingualApi;
using Garletor.FileTypeSupport.Framework.Bilingual;
using Garletor.FileTypeSupport.Framework.Core.Utilities.BilingualApi;
using Garletor.FileTypeSupport.Framework.Core.Utilities.NativeApi;
using Garletor.FileTypeSupport.Framework.Formatting;
using Pass.AddIn.Core;

namespace AlvoTec
{
    internal class PassoloDocumentWriter : AbstractBilingualFileTypeComponent, IBilingualDocumentParser, IBilingualParser
    {
        /// <summary>
        /// Selects which colour scheme set_color applies: the token context, the length-limit
        /// context or the attribute context.
        /// </summary>
        private enum ESegType { SegNormal, SegLength, SegAttr };
        private IDocumentProperties _docInfo;
        private PassoloDocument _outputDoc;
        private DocumentItemFactory _itemFactory = new DocumentItemFactory();
        private ParagraphUnitBuffer _outputBuffer = new ParagraphUnitBuffer();
        /// <summary>
        /// Cleared after the first exported paragraph, so only that paragraph's context carries the
        /// list ID metadata.
        /// </summary>
        private bool FirstExportedItem = true;
        private CPAIStringList _stringList;
        private CPAIApplicationTools _appTools;
        private CPAIExportOptions _exportOptions;
        /// <summary>
        /// Static, so it is shared by every writer instance; when true, hidden, other-version and
        /// phantom tokens are exported too.
        /// </summary>
        private static bool _includeDeleted;
        /// <summary>
        /// Running tag ID counter, reset to 0 by ParseNext and incremented for every tag pair and
        /// placeholder, so tag IDs stay unique across the whole document.
        /// </summary>
        private int TagIdx;
        /// <summary>
        /// Flipped on every set_color call, so successive contexts alternate between two shades.
        /// </summary>
        private bool toggleColor = true;
        /// <summary>
        /// The underlying values 0 to 3 match the integer passed to the constructor; any other
        /// integer falls through to the default case of token_is_filtered and exports everything.
        /// </summary>
        private enum FilterMode { None, OnlyUntranslated, OnlyTranslated, Fuzzy };
        private FilterMode FilterTranslated;
        private bool Exp100MatchAsConfirmed;

        /// <summary>
        /// The filter integer is cast straight to FilterMode, for example 2 becomes OnlyTranslated.
        /// </summary>
        public PassoloDocumentWriter(PassoloDocument doc, CPAIStringList stringlist, CPAIApplicationTools apptools, CPAIExportOptions export_options, int filter_translated, bool exp100MatchAsConfirmed)
        {
            _outputDoc = doc;
            _stringList = stringlist;
            _appTools = apptools;
            _exportOptions = export_options;
            FilterTranslated = (FilterMode)(filter_translated);
            Exp100MatchAsConfirmed = exp100MatchAsConfirmed;
        }

        /// <summary>
        /// Paragraphs are written through the buffer, so this handler is the one that finally
        /// receives them.
        /// </summary>
        public IBilingualContentHandler Output
        {
            get { return _outputBuffer.Output; }
            set { _outputBuffer.Output = value; }
        }

        public DependencyFileLocator DependencyFileLocator
        {
            get { return null; }
            set { }
        }

        public IDocumentProperties DocumentProperties
        {
            get { return _docInfo; }
            set { _docInfo = value; }
        }

        public event EventHandler<ProgressEventArgs> Progress;

        public Predicate<IPersistentFileConversionProperties> FileRestriction
        {
            get { return null; }
            set { }
        }

        public void Dispose() { }

        /// <summary>
        /// Returns true when the token must be skipped. Fuzzy skips tokens that are translated but
        /// neither pretranslated nor under review, so untranslated, pretranslated and revised
        /// tokens remain.
        /// </summary>
        private bool token_is_filtered(bool is_translated, bool is_pretranslated, bool is_review)
        {
            switch (FilterTranslated)
            {
                case FilterMode.None: return (false);
                case FilterMode.OnlyUntranslated: return (is_translated);                   // untranslated if translated (already a translation) != 0
                case FilterMode.OnlyTranslated: return (!is_translated);                    // translated if translated (already a translation) == 0
                case FilterMode.Fuzzy: return (is_translated && !is_review && !is_pretranslated);
                default: return (false);
            }
        }

        /// <summary>
        /// Builds one paragraph unit for a token: IDs, contexts, lock state, confirmation level,
        /// origin, comments and tagged source/target content. It then sends the unit to the buffer,
        /// followed by one unit per tag attribute.
        /// </summary>
        private void output_token(CPAIResource res, CPAIToken tok)
        {
            string tok_num = tok.GetProperty(enmTokenProperties.TokenNum, PropSelectionType.Cached).ToString();
            string tok_idx = tok.GetProperty(enmTokenProperties.TokenStrIdx, PropSelectionType.Cached).ToString();
            string tok_ref_name = tok.GetProperty(enmTokenProperties.TokenRefElem, PropSelectionType.Cached).ToString();
            string tok_shortrun = tok.GetProperty(enmTokenProperties.TokenShortRun, PropSelectionType.Cached).ToString();
            string tok_shortrun_noncached = tok.GetProperty(enmTokenProperties.TokenShortRun, PropSelectionType.NonCached).ToString();

            // Boolean token flags arrive as strings and count as set only when they equal "1".
            bool tok_islocked = tok.GetProperty(enmTokenProperties.TokenIsLocked).ToString().Equals("1");
            bool tok_translated = tok.GetProperty(enmTokenProperties.TokenIsTranslated).ToString().Equals("1");
            bool tok_pretranslated = tok.GetProperty(enmTokenProperties.TokenIsPreTranslated).ToString().Equals("1");
            bool tok_revised = tok.GetProperty(enmTokenProperties.TokenIsRevised).ToString().Equals("1");
            // Max size and match percent are parsed as integers, so these properties must yield
            // numeric strings.
            int tok_max_length = int.Parse(tok.GetProperty(enmTokenProperties.TokenMaxSize).ToString());
            int tok_match_percent = int.Parse(tok.GetProperty(enmTokenProperties.TokenMatchPercent).ToString());
            bool res_is_protected = res.GetProperty(enmDefaultResourceProperties.ResCfgProtected).ToString().Equals("1") ||
                tok.GetProperty(enmTokenProperties.TokenCfgProtected).ToString().Equals("1");

            string tok_trans_comment = tok.GetProperty(enmTokenProperties.TokenTransComment).ToString();
            string tok_comment = tok.GetProperty(enmTokenProperties.TokenComment).ToString();
            string tok_token_comment = tok.GetProperty(enmTokenProperties.TokenTokenComment).ToString();
            string tok_origin_system = tok.GetProperty(enmTokenProperties.TokenTranslationOrigin).ToString();
            string tok_origin_type = tok.GetProperty(enmTokenProperties.TokenTranslationOriginType).ToString();

            // The filter runs only after all properties have been read, so filtered tokens still
            // cost the full property lookups.
            if (token_is_filtered(tok_translated, tok_pretranslated, tok_revised)) return;

            string list_id = _stringList.GetListInfo().ID.ToString();
            string item_idx = tok_num;

            // A string index of "0" is omitted. Token number 12 with index 3 gives item ID "12-3",
            // and with list ID 7 the paragraph ID becomes "7_12-3".
            if (!tok_idx.Equals("0")) item_idx += "-" + tok_idx;

            string paragraph_id = list_id + "_" + item_idx;

            // We use a locked text unit to make Studio not modify the paragraph
            IParagraphUnit paragraph = _itemFactory.CreateParagraphUnit(res_is_protected ? LockTypeFlags.Manual : LockTypeFlags.Unlocked);

            // The paragraph lock depends on resource or token protection, while the segment lock
            // set below comes from the token's own lock flag.
            paragraph.Properties.ParagraphUnitId = new ParagraphUnitId(paragraph_id);

            IContextInfo pct_ref = null;
            IContextInfo context_logical = _itemFactory.PropertiesFactory.CreateContextInfo("paragraph");
            context_logical.DisplayName = tok_ref_name;
            context_logical.DisplayCode = "ID";
            set_color(context_logical, ESegType.SegNormal);

            // A length-limit context is added only for a positive max size, and the limit is
            // stated in characters.
            if (tok_max_length > 0)
            {
                pct_ref = _itemFactory.PropertiesFactory.CreateContextInfo("x-tm-length-info");
                pct_ref.DisplayName = StandardContextTypes.StandardContextData["x-tm-length-info"].Name;
                pct_ref.DisplayCode = StandardContextTypes.StandardContextData["x-tm-length-info"].Code;
                pct_ref.Purpose = ContextPurpose.Location;
                pct_ref.SetMetaData("length_type", "chars");
                pct_ref.SetMetaData("length_max_value", tok_max_length.ToString());
                set_color(pct_ref, ESegType.SegLength);
            }

            IContextProperties context_props = _itemFactory.PropertiesFactory.CreateContextProperties();
            context_props.Contexts.Add(context_logical);
            if (pct_ref != null) context_props.Contexts.Add(pct_ref);

            paragraph.Properties.Contexts = context_props;

            // Attaching the list ID to the first paragraph's logical context records it once per
            // export.
            if (FirstExportedItem)
            {
                context_logical.SetMetaData("passoloListID", list_id);
                FirstExportedItem = false;
            }

            ISegmentPairProperties ispp = _itemFactory.CreateSegmentPairProperties();
            ispp.Id = new SegmentId(item_idx);
            ispp.IsLocked = tok_islocked;

            // Pretranslation takes priority over the review and translated flags. A 100%
            // pretranslated match counts as Translated only when the constructor option is on;
            // otherwise it stays Draft.
            if (tok_pretranslated)
            {
                ispp.ConfirmationLevel = (tok_match_percent == 100 && Exp100MatchAsConfirmed) ? ConfirmationLevel.Translated : ConfirmationLevel.Draft;
            }
            else if (tok_revised)
            {
                ispp.ConfirmationLevel = ConfirmationLevel.Translated;
            }
            else if (tok_translated)
            {
                ispp.ConfirmationLevel = ConfirmationLevel.ApprovedTranslation;
            }
            else
                ispp.ConfirmationLevel = ConfirmationLevel.Unspecified;
            
            // Called after the confirmation level is set and before the segments are created, so
            // both segments share these properties.
            set_origin(ispp, tok_match_percent, tok_origin_system, tok_origin_type);

            // Each non-empty comment is stored with its prefix, giving up to three comments per
            // paragraph.
            add_comment(paragraph, "P:", tok_trans_comment);
            add_comment(paragraph, "C:", tok_comment);
            add_comment(paragraph, "T:", tok_token_comment);


            ISegment src_seg = _itemFactory.CreateSegment(ispp);
            ISegment tgt_seg = _itemFactory.CreateSegment(ispp);

            List<TagAttribute> tag_attr = new List<TagAttribute>();

            // When cached and non-cached text match, the text is parsed once and the target is a
            // clone of that segment, leaving src_seg unused. Otherwise each side is parsed
            // separately, and only the target parse collects tag attributes.
            if (tok_shortrun.Equals(tok_shortrun_noncached))
            {
                add_tagged_text(tgt_seg, tok_shortrun_noncached, tag_attr);
                paragraph.Source.Add(tgt_seg);
                paragraph.Target.Add((ISegment)tgt_seg.Clone());
            }
            else
            {
                add_tagged_text(src_seg, tok_shortrun, null);
                add_tagged_text(tgt_seg, tok_shortrun_noncached, tag_attr);

                paragraph.Source.Add(src_seg);
                paragraph.Target.Add(tgt_seg);
            }

            // The token paragraph is buffered before its attribute paragraphs, so they follow it
            // in the output.
            _outputBuffer.ProcessParagraphUnit(paragraph);

            // Attribute units inherit the token's confirmation level and lock flag, but are always
            // created with an unlocked paragraph.
            output_tag_attributes(tag_attr, item_idx, ispp.ConfirmationLevel, tok_islocked);
        }

        /// <summary>
        /// Leaves the origin unset for rates of 0 or less. A rate of 200 becomes an "nmt" origin
        /// with 0%. Rates from 1 to 100 are "tm". Rates from 101 to 199 get an empty type and drop
        /// by 100, so 150 becomes 50. Rates above 200 are capped at 100 with an empty type.
        /// </summary>
        private void set_origin(ISegmentPairProperties seg_prop, int match_rate, string origin, string origin_type)
        {
            if (match_rate <= 0) return;

            // Two marker values of the origin string are replaced by fixed system names; any other
            // origin passes through unchanged.
            if (origin.Equals("{{Google}}")) origin = "Google";
            if (origin.Contains("{{GARLETOR_LC2_PNG}} (NMT)")) origin = "Language Weaver";

            string ttype = "";
            if (match_rate == 200)
            {
                ttype = "nmt";
                match_rate = 0;
            }
            else if (match_rate <= 100 && match_rate > 0)
            {
                ttype = "tm";
            }
            // Runs after type selection on the possibly zeroed rate, so 200 is not reduced again
            // here.
            if (match_rate > 100)
            {
                if (match_rate <= 200)
                    match_rate -= 100;
                else match_rate = 100;
            }

            // The byte cast is safe because the steps above leave the rate between 0 and 100.
            seg_prop.TranslationOrigin = _itemFactory.CreateTranslationOrigin();
            seg_prop.TranslationOrigin.MatchPercent = (byte)match_rate;
            seg_prop.TranslationOrigin.OriginType = ttype;
            seg_prop.TranslationOrigin.OriginSystem = origin;
        }

        /// <summary>
        /// Empty comments are dropped. Otherwise the comment text is the prefix, a space and the
        /// comment, and the prefix is also kept as metadata. The comment collection is created on
        /// first use.
        /// </summary>
        private void add_comment(IParagraphUnit unit, string prefix, string comment)
        {
            if (comment.Length == 0) return;

            IComment cmt = _itemFactory.PropertiesFactory.CreateComment(prefix + " " + comment, "", Severity.Low);
            cmt.SetMetaData("prefix", prefix);
            if (unit.Properties.Comments == null) unit.Properties.Comments = _itemFactory.PropertiesFactory.CreateCommentProperties();
            unit.Properties.Comments.Add(cmt);
        }

        private void output_tag_attributes(List<TagAttribute> attr, string item_id, ConfirmationLevel conf_level, bool is_locked)
        {   // Actually a ParagraphUnit is created for each attribute.

            for (int at = 0; at < attr.Count; at++)
            {
                TagAttribute a = attr[at];
                // Attribute IDs are "a", the item ID, a dot and a 1-based index; item "12-3" gives
                // "a12-3.1", "a12-3.2" and so on.
                a.Id = "a" + item_id + "." + (at + 1).ToString();
                output_tag_attributes(a, conf_level, is_locked);
            }
        }

        /// <summary>
        /// Emits one unlocked paragraph unit holding an attribute's text unchanged in both source
        /// and target, under an "attribute" context named after the attribute.
        /// </summary>
        private void output_tag_attributes(TagAttribute attr, ConfirmationLevel conf_level, bool is_locked)
        {
            IParagraphUnit paragraph = _itemFactory.CreateParagraphUnit(LockTypeFlags.Unlocked);

            paragraph.Properties.ParagraphUnitId = new ParagraphUnitId(attr.Id);

            IContextInfo cctx_info = _itemFactory.PropertiesFactory.CreateContextInfo("attribute");
            cctx_info.DisplayName = attr.Name;
            cctx_info.DisplayCode = "ATT";
            set_color(cctx_info, ESegType.SegAttr);

            cctx_info.SetMetaData("tagNo", attr.TagNo.ToString());
            // textPos records the attribute's offset and text length as "offset,length", for
            // example "5,8".
            cctx_info.SetMetaData("textPos", attr.StrOfs.ToString() + "," + attr.Text.Length.ToString());

            IContextProperties props = _itemFactory.PropertiesFactory.CreateContextProperties();
            props.Contexts.Add(cctx_info);
            paragraph.Properties.Contexts = props;

            ISegmentPairProperties ispp = _itemFactory.CreateSegmentPairProperties();
            ispp.Id = new SegmentId(attr.Id);
            ispp.IsLocked = is_locked;
            ispp.ConfirmationLevel = conf_level;

            ISegment src_seg = _itemFactory.CreateSegment(ispp);
            ISegment tgt_seg = _itemFactory.CreateSegment(ispp);

            src_seg.Add(create_text(attr.Text));
            tgt_seg.Add(create_text(attr.Text));

            paragraph.Source.Add(src_seg);
            paragraph.Target.Add(tgt_seg);

            _outputBuffer.ProcessParagraphUnit(paragraph);
        }

        /// <summary>
        /// Length contexts take the standard length-info colour. Attribute and token contexts
        /// alternate between two shades, and the toggle flips after every call, including length
        /// contexts.
        /// </summary>
        private void set_color(IContextInfo ctx_info, ESegType type)
        {
            if (type == ESegType.SegLength)
            {
                ctx_info.DisplayColor = StandardContextTypes.StandardContextData["x-tm-length-info"].Color;
            }
            else if (type == ESegType.SegAttr)
            {
                ctx_info.DisplayColor = toggleColor ? Color.FromArgb(0xc0, 0xe0, 0xc0) : Color.FromArgb(0xdd, 0xf0, 0xdd);
            }
            else if (type == ESegType.SegNormal)
            {
                ctx_info.DisplayColor = toggleColor ? Color.FromArgb(0xf0, 0xf0, 0xf0) : Color.FromArgb(0xff, 0xff, 0xff);
            }

            toggleColor = !toggleColor;
        }

        /// <summary>
        /// Parses the text into a tag tree and appends each top-level child as markup. A non-null
        /// list receives the attributes found while parsing.
        /// </summary>
        private void add_tagged_text(ISegment seg, string txt, List<TagAttribute> attr)
        {
            Tagging tagging = new Tagging(attr);

            Tag tag = tagging.ParseTags(txt);

            for (int ti = 0; ti < tag.Tags.Count; ti++)
            {
                IAbstractMarkupData child_tag = create_tag(tag.Tags[ti]);
                seg.Add(child_tag);
            }
        }


        /// <summary>
        /// Start, end and placeholder tags all become placeholders; unknown types become empty
        /// text.
        /// </summary>
        private IAbstractMarkupData create_tag(Tag tag)
        {
            switch (tag.Type)
            {
                case TagType.Text: return (create_text(tag.Data.Text));
                case TagType.TagList: return (create_tag_pair_list(tag));
                case TagType.Start:
                case TagType.End:
                case TagType.Placeholder: return (create_placeholder(tag));
                default: return (create_text(""));
            }
        }

        /// <summary>
        /// Treats the first child as the start tag and the last as the end tag, and recursively
        /// converts the children in between into the pair's content. A list needs at least one
        /// child.
        /// </summary>
        private IAbstractMarkupData create_tag_pair_list(Tag tag)
        {
            int last = tag.Tags.Count;
            last--;
            Tag tend = tag.Tags[last];

            ITagPair res = create_tag_pair(tag.Tags[0], tend);
            for (int i = 1; i < last; i++)
            {
                IAbstractMarkupData child_tag = create_tag(tag.Tags[i]);
                res.Add(child_tag);
            }
            return (res);
        }

        /// <summary>
        /// The original tag content is stored with control characters 1 to 4 escaped, so the
        /// metadata holds no such characters.
        /// </summary>
        private void set_tag_info(IAbstractBasicTagProperties prop, Tag tag)
        {
            prop.SetMetaData("tagNo", tag.Data.TagNo.ToString());
            prop.SetMetaData("origText", EncodeXMLIllegalChars(tag.Data.OrigContent));

            prop.DisplayText = tag.Data.TextDisplay;
            prop.TagContent = tag.Data.TextTooltip;
        }

        /// <summary>
        /// Replaces each character with code 1 to 4 by its number in angle brackets, so code 2
        /// becomes "&lt;2&gt;".
        /// </summary>
        public static string EncodeXMLIllegalChars(string text)
        {
            for (int ti = 1; ti <= 4; ti++)
            {
                string xml_code = char.ConvertFromUtf32(ti);
                string encoded = string.Format("<{0}>", ti);
                text = text.Replace(xml_code, encoded);
            }

            return text;
        }

        /// <summary>
        /// Reverses EncodeXMLIllegalChars by turning "&lt;1&gt;" to "&lt;4&gt;" back into
        /// characters 1 to 4.
        /// </summary>
        public static string DecodeXMLIllegalChars(string text)
        {
            for (int ti = 1; ti <= 4; ti++)
            {
                string xml_code = char.ConvertFromUtf32(ti);
                string encoded = string.Format("<{0}>", ti);
                text = text.Replace(encoded, xml_code);
            }

            return text;
        }

        /// <summary>
        /// Uses the inherited factories and takes a new ID from TagIdx for the start tag only. Both
        /// tags are marked as not hideable.
        /// </summary>
        private ITagPair create_tag_pair(Tag tstart, Tag tend)
        {
            IStartTagProperties start_props = PropertiesFactory.CreateStartTagProperties("");
            IEndTagProperties end_props = PropertiesFactory.CreateEndTagProperties("");

            IFormattingGroup fmt = PropertiesFactory.FormattingItemFactory.CreateFormatting();
            start_props.Formatting = fmt;
            set_pair_formatting(fmt, tstart, tend);

            start_props.TagId = new TagId(TagIdx.ToString());
            TagIdx++;

            set_tag_info(start_props, tstart);
            start_props.CanHide = false;
            set_tag_info(end_props, tend);
            end_props.CanHide = false;
            return (ItemFactory.CreateTagPair(start_props, end_props));
        }

        /// <summary>
        /// Formatting is added only when the trimmed, lower-cased display texts of start and end
        /// match, so "B" and "b " give bold. Recognised names map to bold, italic, underline, blue
        /// underlined link styling, superscript or subscript; anything else adds nothing.
        /// </summary>
        private void set_pair_formatting(IFormattingGroup fmt, Tag ts, Tag te)
        {
            string ts_disp = ts.Data.TextDisplay.Trim().ToLower();
            string te_disp = te.Data.TextDisplay.Trim().ToLower();

            if (!ts_disp.Equals(te_disp)) return;

            switch (ts_disp)
            {
                case "b":
                case "strong":
                    fmt.Add(new Bold());
                    break;
                case "i":
                    fmt.Add(new Italic());
                    break;
                case "u":
                    fmt.Add(new Underline());
                    break;
                case "a":
                    fmt.Add(new TextColor(Color.Blue));
                    fmt.Add(new Underline());
                    break;
                case "sup":
                    fmt.Add(new TextPosition(TextPosition.SuperSub.SuperScript));
                    break;
                case "sub":
                    fmt.Add(new TextPosition(TextPosition.SuperSub.SubScript));
                    break;
                default: break;
            }
        }

        /// <summary>
        /// The tooltip text becomes the placeholder's tag content, and the placeholder takes the
        /// next TagIdx value.
        /// </summary>
        private IPlaceholderTag create_placeholder(Tag tag)
        {
            IPlaceholderTagProperties props = PropertiesFactory.CreatePlaceholderTagProperties(tag.Data.TextTooltip);

            props.TagId = new TagId(TagIdx.ToString());
            TagIdx++;

            set_tag_info(props, tag);
            return (ItemFactory.CreatePlaceholderTag(props));
        }

        private IText create_text(string txt)
        {
            ITextProperties props = _itemFactory.PropertiesFactory.CreateTextProperties(txt);
            return _itemFactory.CreateText(props);
        }



        /// <summary>
        /// A token with empty cached text is never translatable. A phantom deleted, inserted or
        /// empty token is translatable only when _includeDeleted is set.
        /// </summary>
        public static bool token_is_translatable(CPAIToken tok)
        {
            // Also skip deleted, inserted or empty tokens
            bool is_deleted = tok.GetProperty(enmTokenProperties.TokenIsPhantomDeleted).ToString().Equals("1");
            bool is_inserted = tok.GetProperty(enmTokenProperties.TokenIsPhantomInserted).ToString().Equals("1");
            bool is_empty = tok.GetProperty(enmTokenProperties.TokenIsPhantomEmpty).ToString().Equals("1");
            string tok_text = tok.GetProperty(enmTokenProperties.TokenStr, PropSelectionType.Cached).ToString();

            if (tok_text.Length == 0) return (false);
            else return ((!(is_deleted | is_inserted | is_empty)) || _includeDeleted);
        }

        /// <summary>
        /// Skips hidden or other-version resources unless _includeDeleted is set, then sends each
        /// token through the position filter and the translatability check before output_token.
        /// </summary>
        private void output_resource(CPAIResource res)
        {
            bool is_hidden = (res.GetProperty(enmDefaultResourceProperties.ResIsHidden).ToString().Equals("1"));
            bool is_from_other_version = (res.GetProperty(enmDefaultResourceProperties.ResIsFromOtherVersion).ToString().Equals("1"));
            if ((is_hidden | is_from_other_version) && !_includeDeleted) return;

            int tok_num = res.GetTokenCount();
            int res_start = (int)res.GetProperty(enmDefaultResourceProperties.ResNum);

            for (int i = 0; i < tok_num; i++)
            {
                CPAIToken tok = res.GetToken(i, false);
                object tpos = tok.GetProperty(enmTokenProperties.TokenPosition);
                // The absolute position is the resource number plus the token's position, and the
                // export options filter on that value.
                int abs_pos = (res_start + (int)tpos);
                if (!_exportOptions.TokenInFilter(abs_pos)) continue;

                if (token_is_translatable(tok)) output_token(res, tok);
            }
        }

        /// <summary>
        /// Produces the whole document in one call and returns false to signal that no further
        /// parsing is needed.
        /// </summary>
        public bool ParseNext() //IParser interface
        {
            // The handler is initialised with the document and file properties before any
            // paragraph is emitted.
            Output.Initialize(_outputDoc.DocumentProperties);
            Output.SetFileProperties(_outputDoc.FileProperties);
            // Resetting the counter here restarts tag IDs at 0 for each document.
            TagIdx = 0;

            int res_count = _stringList.GetResourceCount();

            for (int ri = 0; ri < res_count; ri++)
            {
                CPAIResource res = _stringList.GetResource(ri);
                output_resource(res);
            }

            // The file is closed before the overall completion, after the last resource has been
            // processed.
            Output.FileComplete();
            Output.Complete();

            return false;
        }
    }
}
