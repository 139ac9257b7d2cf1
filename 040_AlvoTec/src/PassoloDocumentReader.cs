/*
 * Imports translated XLIFF paragraph units back into the host application's string lists by
 * matching each unit to a token through a shared item-id key. ReadFrom first walks the buffered
 * units and builds the Items table, one entry per item id with any attribute units attached. A
 * list-id marker on a unit flushes the previous list's items into tokens and selects the new list.
 * import_token then looks up each token's item and writes the text, status flags, origin data,
 * comments and lock state. The _imported field holds the item being read so that tag rebuilding,
 * comment collection and error logging all see the same item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pass.AddIn.Core;
using Garletor.FileTypeSupport.Framework.Core.Utilities.BilingualApi;
using Garletor.FileTypeSupport.Framework.Bilingual;
using Garletor.FileTypeSupport.Framework.BilingualApi;
using Garletor.FileTypeSupport.Framework.NativeApi;
using Garletor.Core.Globalization;

namespace AlvoTec
{
    partial class PassoloDocumentReader
    {
        private DocumentItemFactory _itemFactory = new DocumentItemFactory();
        /// <summary>
        /// Keyed by the bare item id ("12") or by id and instance index ("12-3"), so keys built
        /// here and in import_token must use the same form.
        /// </summary>
        private Dictionary<string, ImportItem> Items = new Dictionary<string, ImportItem>();
        private CPAIImport _import;
        private CPAIApplicationTools _appTools;
        private AddInSettings _settings;
        private ImportedItemData _imported;
        /// <summary>
        /// Stays 0 until the first list marker is seen, so the first marker has no earlier list to
        /// flush.
        /// </summary>
        private int _prev_list_id;
        /// <summary>
        /// Set to 0 once any list marker is seen, which tells ReadFrom the lists were already
        /// selected during item collection.
        /// </summary>
        private int _first_list_id;
        /// <summary>
        /// Null when no filter is given, otherwise the comma-wrapped id list built in ReadFrom.
        /// </summary>
        string SelectedStringListIDs;

        public PassoloDocumentReader(CPAIImport import, CPAIApplicationTools app_tools,
            int list_id, AddInSettings settings)
        {
            _import = import;
            _appTools = app_tools;
            _first_list_id = list_id;
            _settings = settings;
        }

        public void ReadFrom(ParagraphUnitBuffer buffer, string selectedStringListIDs)
        {
            if (!string.IsNullOrEmpty(selectedStringListIDs))
            {
                // Wrapping in commas makes the later lookup match whole ids only: "3,15" becomes
                // ",3,15,", and searching for ",5," finds nothing, whereas a plain "5" would match
                // inside "15".
                SelectedStringListIDs = "," + selectedStringListIDs + ",";
            }

            // build item list from the XLIFF document
            create_item_list(buffer);

            // select the input string list
            if (_first_list_id != 0 && !select_string_list(_first_list_id))
            {
                // The selected list was rejected, so no tokens are imported for it.
                return;
            }

            // import the tokens from the item list
            import_tokens();
        }

        private bool select_string_list(int list_id)
        {
            // An id that is not in a non-empty filter is rejected without defining the list.
            if (!string.IsNullOrEmpty(SelectedStringListIDs)
                && SelectedStringListIDs.IndexOf("," + list_id.ToString() + ",") == -1)

            {
                return false;
            }
            // DefineID returning 0 counts as success; any other value logs a warning with the id
            // as eight hex digits, for example 255 as "000000ff".
            if (_import.DefineID(list_id) == 0)
            {
                return true;
            }
            _appTools.WriteLog("string list " + list_id.ToString("x8") + 
                                " cannot be imported", ATLogType.atlWarning);
            return false;
        }

        private bool on_list_start(int list_id)
        {
            // Items gathered for the previous list are imported into it before the next list is
            // defined, because Items holds only one list at a time.
            if (_prev_list_id != 0)
            {
                import_tokens();
                Items.Clear();
            }
            // _prev_list_id is updated even when the new list is rejected, so the next marker
            // still flushes.
            _prev_list_id = list_id;
            _first_list_id = 0;
            return select_string_list(list_id);
        }

        /// <summary>
        /// An item's main paragraph unit plus any attribute units that follow it in the buffer.
        /// </summary>
        class ImportItem
        {
            public ParagraphUnit unit;
            public List<ParagraphUnit> attr;

            public ImportItem(ParagraphUnit u)
            {
                unit = u;
            }

            public void addAttr(ParagraphUnit a)
            {
                // The list is created on the first attribute only, so an item without attributes
                // keeps a null attr, which import_attributes treats as "no attributes".
                if (attr == null)
                    attr = new List<ParagraphUnit>();
                attr.Add(a);
            }
        }

        /// <summary>
        /// Units are read in buffer order, which matters because attribute units attach to the most
        /// recent item and list markers apply to all units until the next marker.
        /// </summary>
        private void create_item_list(ParagraphUnitBuffer buffer)
        {
            ImportItem prev_item = null;
            bool skip_list = false;

            foreach (ParagraphUnit unit in buffer.BufferedParagraphUnits)
            {
                // check for string list start marker
                // (string list ids)
                string s = null;
                if (unit.Properties.Contexts != null)
                {
                    // Only the first context of a unit is checked for the list-id marker.
                    s = unit.Properties.Contexts.Contexts[0].
                        GetMetaData("passoloListID");
                }
                if (s != null)
                {
                    if (!on_list_start(Convert.ToInt32(s)))
                    {
                        // skip_list persists, so every unit up to the next marker is dropped along
                        // with the marked one.
                        skip_list = true;
                    }
                    else
                    {
                        skip_list = false;
                    }
                }
                if (skip_list)
                    continue;

                // string (list item) ids
                string a_item_id = unit.Properties.ParagraphUnitId.Id;
                // Ids starting with "a" are attribute units, not items, and are stored on the item
                // read just before them.
                if (a_item_id.Substring(0, 1).Equals("a"))
                {
                    // an item attribute (like ALT in HTML)
                    prev_item.addAttr(unit);
                    continue;
                }
                int p = a_item_id.IndexOf('_');
                if (p != -1)
                {
                    // Everything up to and including the first underscore is dropped, so "x_12-3"
                    // becomes "12-3".
                    a_item_id = a_item_id.Substring(p + 1);
                }
                p = a_item_id.IndexOf('-');
                if (p == -1)
                {
                    // The parsed value is discarded; the only effect is that a non-numeric id
                    // throws FormatException.
                    Convert.ToInt32(a_item_id);
                }
                else
                {
                    // Both sides of the hyphen must parse as integers, so "12-3" passes while
                    // "12-b" throws.
                    Convert.ToInt32(a_item_id.Substring(0, p));
                    Convert.ToInt32(a_item_id.Substring(p + 1));
                }
                var import_item = new ImportItem(unit);
                prev_item = import_item;
                // Dictionary.Add throws on a repeated id within one list.
                Items.Add(a_item_id, import_item);
            }
        }

        private void import_tokens()
        {
            // Every token of the currently defined list is visited, and each one is matched to
            // Items by its own id.
            int c = _import.GetTokenCount();
            for (int i = 0; i < c; i++)
            {
                import_token(i);
            }
        }

        private void import_token(int idx)
        {
            CPAIToken token = _import.GetToken(idx);
            // Tokens that the writer class does not treat as translatable are skipped, so they are
            // never matched against imported items.
            if (!PassoloDocumentWriter.token_is_translatable(token))
                return;

            bool is_locked =
                token.GetProperty(enmTokenProperties.tpLocked).ToString().Equals("1");
            // A token already locked in the host is left alone unless locked strings may be
            // updated.
            if (is_locked && !_settings.UpdateLockedStrings)
                return;

            // get item id and index of first instance (target field)
            // combine into item id string
            string itemId = token.GetProperty(enmTokenProperties.tpItemID,
                PropSelectionType.psFirstInstance).ToString();
            int item_no = Convert.ToInt32(itemId);
            int instanceIdx = Convert.ToInt32(token.GetProperty(enmTokenProperties.tpsTargetInstanceIdx,
                PropSelectionType.psFirstInstance).ToString());
            // Instance 0 uses the bare id and any other instance appends "-n", matching the keys
            // built in create_item_list; for example item 12 instance 3 looks up "12-3".
            if (instanceIdx != 0)
                itemId = itemId + "-" + instanceIdx.ToString();
            ImportItem ci;
            // Tokens with no matching unit are left unchanged.
            if (!Items.TryGetValue(itemId, out ci))
                return;

            ParagraphUnit unit = ci.unit;
            // Attribute text is built before the main text so that re_tag can insert it into the
            // tags of the main text.
            List<TagAttribute> attr = import_attributes(itemId, ci.attr);
            ImportedItemData imported = new ImportedItemData(itemId, attr);
            if (import_item_data(unit, imported))
            {
                // string should have been localized in the native file since it is not in the sdlxliff file
                if (imported.is_locked && !is_locked && !_settings.UpdateLockedOutsideStrings)
                    return;

                // tag
                string localized = token.TransformTags(imported.text, 0, 4);
                // translate
                int alt_list_id =
                    _import.Translate(item_no, instanceIdx, 65536, localized);
                // state attribute
                string targetBeforeTranslate = token.GetProperty(enmTokenProperties.tpTRText, PropSelectionType.psFirstInstance).ToString();
                // State becomes 1 when the target text stored before translation differs from the
                // imported source text, and 0 when they are equal.
                token.SetProperty(enmTokenProperties.tpState, targetBeforeTranslate != imported.srcText ? 1 : 0);

                // adjust locked state
                if (is_locked && _settings.UpdateLockedStrings)
                {
                    // current token is locked, for some reason (see is_locked at top of function) 
                    // in export, it was decided that it should remain locked

                    token.SetProperty(enmTokenProperties.tpLocked, 0); // unlocked, 
                }

                // token properties

                int qtPreTranslated = 0;
                // Mapping from confirmation level to flags: Draft sets all three, Translated and
                // both Rejected levels set final and pre-translate, both Approved levels set only
                // final, and Unspecified leaves all at 0.
                int qtReviewed = 0;
                int qtFinal = 0;
                switch (imported.status)
                {
                    case ConfirmationLevel.ApprovedSignOff:
                        qtFinal = 1;
                        break;
                    case ConfirmationLevel.ApprovedTranslation:
                        qtFinal = 1;
                        break;
                    case ConfirmationLevel.Draft:
                        qtReviewed = 1;
                        qtFinal = 1;
                        qtPreTranslated = 1;
                        break;
                    case ConfirmationLevel.RejectedSignOff:
                        qtFinal = 1;
                        qtPreTranslated = 1;
                        break;
                    case ConfirmationLevel.RejectedTranslation:
                        qtFinal = 1;
                        qtPreTranslated = 1;
                        break;
                    case ConfirmationLevel.Translated:
                        qtFinal = 1;
                        qtPreTranslated = 1;
                        break;
                    case ConfirmationLevel.Unspecified:
                    default:
                        break;
                }
                token.SetProperty(enmTokenProperties.tpQTPreTranslate, qtPreTranslated);
                token.SetProperty(enmTokenProperties.tpQTReviewed, qtReviewed);
                token.SetProperty(enmTokenProperties.tpQTFinal, qtFinal);

                // set translation origin properties
                if (imported.match_rate == -1)
                {
                    // A rate of -1 means set_origin recorded no origin for the first segment.
                    imported.match_rate = 0; // ATPercent must be in range 0 to 100
                    imported.origin = "";
                    imported.origin_type = "";
                }
                token.SetProperty(enmTokenProperties.tpPercent, imported.match_rate);
                token.SetProperty(enmTokenProperties.tpATSource, imported.origin);
                token.SetProperty(enmTokenProperties.tpATSuggestionType, imported.origin_type);

                // Comments are written only when some were collected, so an item with none keeps
                // the token's existing comment.
                if (imported.comments.Length > 0)
                {
                    token.SetProperty(enmTokenProperties.tpCommentText, imported.comments);
                }

                // adjust locked state 2
                if (_settings.UpdateLockedStrings && imported.is_locked)
                {
                    // ~current token is not locked, for some reason (see is_locked at top of function)
                    // in export, it was decided that it should remain unlocked

                    if (is_locked || _settings.UpdateLockedOutsideStrings)
                    {
                        // token was unlocked on export, but must now lock since current item is locked
                        token.SetProperty(enmTokenProperties.tpLocked, 1);
                    }
                }

                // Translate's return is treated as a second list id; 0 and -1 mean there is none,
                // and otherwise the same item and instance are translated again against that list
                // with null text.
                if (alt_list_id != 0 && alt_list_id != -1)
                {
                    _import.Translate(item_no, instanceIdx,
                        131072, null, alt_list_id);
                }
            }
        }

        /// <summary>
        /// Returns null when the item has no attribute units; otherwise one TagAttribute per unit,
        /// holding the attribute's target text and its tag number and position.
        /// </summary>
        private List<TagAttribute> import_attributes(string item_id, List<ParagraphUnit> attr)
        {
            if (attr == null)
                return null;

            var attrs = new List<TagAttribute>();
            foreach (var unit in attr)
            {
                ImportedItemData attr_imported = new ImportedItemData(item_id, null);
                import_attr_data(unit, attr_imported);
                IContextInfo cont = unit.Properties.Contexts.Contexts[0];
                var s = cont.GetMetaData("tagNo");
                var s_expr = cont.GetMetaData("textPos");
                // Missing metadata stops the loop, so the attributes gathered so far are still
                // returned.
                if (s == null || s_expr == null)
                {
                    log_error("missing attr metadata");
                    break;
                }
                // textPos holds "start,end", for example "4,9" gives start 4 and end 9.
                int n = s_expr.IndexOf(',');
                int attrStart = Convert.ToInt32(s_expr.Substring(0, n));
                int attrEnd = Convert.ToInt32(s_expr.Substring(n + 1));
                TagAttribute attrNode = new TagAttribute(Convert.ToInt32(s), "", attr_imported.text, attrStart, attrEnd);
                attrs.Add(attrNode);
            }
            return attrs;
        }

        private void import_attr_data(ParagraphUnit unit, ImportedItemData data)
        {
            // The attribute's own data object becomes the current item, so tag rebuilding and
            // logging inside this unit use it.
            _imported = data;

            foreach (var spo in unit.SegmentPairs)
            {
                var seg = spo as SegmentPair;
                string txt = get_segment_text(seg);

                // Segment texts are joined with single spaces, for example "Click" and "here"
                // become "Click here".
                if (data.text.Length > 0)
                    data.text += ' ';
                data.text += txt;
            }
        }

        /// <summary>
        /// Returns false only when the first segment is locked and locked strings may not be
        /// updated; in that case no text is collected.
        /// </summary>
        private bool import_item_data(ParagraphUnit unit, ImportedItemData data)
        {
            _imported = data;

            // comments
            if (unit.Properties.Comments != null)
            {
                foreach (var childItem in unit.Properties.Comments.Comments)
                {
                    // get the xliff:note body string
                    var cmtText = childItem.Text;
                    // Only notes starting with "T: " are imported; the prefix is removed, and
                    // several notes are joined with CRLF.
                    if (cmtText.StartsWith("T: ", StringComparison.Ordinal))
                    {
                        cmtText = cmtText.Substring(3);
                        // append to the data.Comments and add a line break after each xliff:note
                        if (_imported.comments.Length > 0)
                            _imported.comments += "\r\n";
                        _imported.comments += cmtText;
                    }
                }
            }

            // if multiple segments, only the first is imported
            // all should have the same locked state
            bool first_seg = true;

            foreach (var spo in unit.SegmentPairs)
            {
                var seg = spo as SegmentPair;

                if (first_seg)
                {
                    // The first segment alone decides the lock state, origin and confirmation
                    // level for the whole unit.
                    if (seg.Properties.IsLocked)
                    {
                        data.is_locked = true;
                        if (!_settings.UpdateLockedStrings)
                            return false;
                    }

                    set_origin(data, seg);

                    data.status = seg.Properties.ConfirmationLevel;

                    first_seg = false;
                }

                string txt = get_segment_text(seg);

                if (data.text.Length > 0)
                    data.text += ' ';
                data.text += txt;

                // The source text is built the same way as the target text and is compared in
                // import_token to decide the token state.
                txt = get_segment_src_text(seg);
                if (data.srcText.Length > 0)
                    data.srcText += ' ';
                data.srcText += txt;
            }
            return true;
        }

        /// <summary>
        /// Leaves the defaults (rate -1, empty origin) when there is no origin or no origin system,
        /// which import_token treats as "no origin".
        /// </summary>
        private void set_origin(ImportedItemData data, SegmentPair seg)
        {
            if (seg.Properties.TranslationOrigin == null)
            {
                return;
            }

            if (seg.Properties.TranslationOrigin.OriginSystem != null)
            {
                var sys = seg.Properties.TranslationOrigin.OriginSystem;
                var type = seg.Properties.TranslationOrigin.OriginType;
                // The match percentage is truncated to an int.
                var rate = (int)seg.Properties.TranslationOrigin.MatchPercent;

                if (type.Equals("nmt")) // neural machine translation
                {
                    // Two specific machine-translation system names are replaced by display
                    // strings before they are stored as the origin.
                    if (sys.Equals("Google"))
                    {
                        sys = "{{Google}}";
                    }
                    if (sys.Equals("Language Weaver"))
                    {
                        sys = "{{GARLETOR_LC2_PNG}} (NMT)";
                    }
                    if (rate == 0)
                    {
                        // ATConverter2 write XLIFF will not write MATRATE for NMT if ATPercent is 0
                        rate = 200; // don't show percent for NMT (Passolo treats 200% as a special value)
                    }
                }

                data.origin = sys;
                data.origin_type = type;
                data.match_rate = rate;
            }
        }

        private string get_segment_text(SegmentPair seg)
        {
            return get_list_text(seg.Target);
        }

        private string get_segment_src_text(SegmentPair seg)
        {
            return get_list_text(seg.Source);
        }

        private string get_text_text(Text t)
        {
            // Plain text content is used exactly as the Text element renders it.
            return t.ToString();
        }

        /// <summary>
        /// Comments attached to a marker inside the segment are appended to the current item's
        /// comments, and the marker's inner text is returned unchanged.
        /// </summary>
        private string get_comments_text(CommentMarker cm)
        {
            // comment text should already have _imported.comment set
            foreach (var c in cm.Comments.Comments)
            {
                if (_imported.comments.Length > 0)
                    _imported.comments += "\r\n";
                _imported.comments += c.Text;
            }
            return get_list_text(cm);
        }

        private string get_revision_text(RevisionMarker rm)
        {
            // existing changes/comments cannot be updated
            // but are imported with a note that they are non-editable

            RevisionType revType = rm.Properties.RevisionType;
            // Inserted text is kept as normal text.
            if (revType == RevisionType.Insert)
            {
                // ignore text that has been added - 
                // (irrrelevant since user's change to this text cannot be added on updated XLIFF import)
                return get_list_text(rm);
            }
            // Deleted text is dropped from the imported string.
            if (revType == RevisionType.Delete)
            {
                return "";
            }
            // something not supported by this editor

            log_error("unknown revision type " + rm.Properties.ToString() +
                " - " + rm.Properties.RevisionType.ToString());
            return "";
        }

        /// <summary>
        /// Inserted and added-feedback text, as well as feedback comments, are kept; deleted text
        /// and deleted feedback are dropped; any other type is logged and yields "".
        /// </summary>
        private string get_feedback_text(FeedbackMarker fm)
        {
            RevisionType revType = fm.Properties.RevisionType;
            if (revType == RevisionType.Insert)
            {
                // ignore text that has been added - 
                // (irrrelevant since user's feedback on this text cannot be added on updated XLIFF import)
                return get_list_text(fm);
            }
            if (revType == RevisionType.FeedbackAdded)
            {
                return get_list_text(fm);
            }
            if (revType == RevisionType.FeedbackComment)
            {
                return get_list_text(fm);
            }
            if (revType == RevisionType.Delete)
            {
                return "";
            }
            if (revType == RevisionType.FeedbackDeleted)
            {
                return "";
            }
            // something not supported by this editor

            log_error("unknown revision type " + fm.Properties.ToString() +
                " - " + fm.Properties.RevisionType.ToString());
            return "";
        }

        private string get_tag_pair_text(TagPair tp)
        {
            // A tag pair becomes its native start tag, then its content, then its native end tag.
            return re_tag(tp.StartTagProperties)
                 + get_list_text(tp)
                 + re_tag(tp.EndTagProperties);
        }

        private string get_placeholder_text(PlaceholderTag pt)
        {
            // these are placeholder tags, they should be added to _imported.tags only in order of
            // appearance in the item string, with an integer index that refers to this .... ?
            string tag_id = pt.TagProperties.TagId.Id;
            return re_tag(pt.Properties);
        }

        /// <summary>
        /// Rebuilds the native tag text from the stored origText and adds any attribute text
        /// recorded for the same tag number.
        /// </summary>
        private string re_tag(IAbstractBasicTagProperties prop)
        {
            // convert an SDLXLIFF tag into a native tag string
            string txt_orig = prop.GetMetaData("origText");
            string tagno_s = prop.GetMetaData("tagNo");
            if (txt_orig == null || tagno_s == null)
            {
                log_error("tag metadata missing");
                return "";
            }
            // The stored text is decoded with the writer's helper before it is parsed.
            txt_orig = PassoloDocumentWriter.DecodeXMLIllegalChars(txt_orig);

            // create a temp Tagging item, containing attribute info for just this tag
            var tag_list = new List<TagAttribute>();
            var tt = new Tagging(tag_list);

            // With attributes present, ReTag is always called, and the list is empty if none of
            // the attributes match this tag.
            if (_imported.attrs != null)
            {
                int tag_no = Convert.ToInt32(tagno_s);
                // _imported.attrs are in ascending order by tag_no
                // assuming they are contiguously numbered, find the attrs for this tag
                foreach (TagAttribute attrItem in _imported.attrs)
                {
                    // Assumes ascending TagNo order: with TagNos 1,2,2,3 and tag 2, both 2s are
                    // collected and the loop stops at 3.
                    if (attrItem.TagNo == tag_no)
                    {
                        // the tag should be returned with added attr text
                        tag_list.Add(attrItem);
                    }
                    else if (tag_list.Count > 0)
                    {
                        break;
                    }
                }
                return tt.ReTag(txt_orig);
            }

            // Without attributes, only tag number "0" can be rebuilt; any other number is logged
            // and the tag becomes an empty string.
            if (tagno_s.Equals("0"))
            {
                // tag has no attributes (not defined in tag_list)
                return tt.ReTag(txt_orig);
            }

            log_error("unexpected tag");
            return "";
        }

        /// <summary>
        /// Holds one item's collected text, comments, origin, status and lock state between
        /// import_item_data and the token updates in import_token.
        /// </summary>
        class ImportedItemData
        {
            public string itemId;
            public List<TagAttribute> attrs;
            public string srcText = "";
            public string text = "";
            public string comments = "";
            public string origin = "";
            public string origin_type = "";
            /// <summary>
            /// -1 marks that no origin was found; import_token turns it into 0 before writing the
            /// percentage.
            /// </summary>
            public int match_rate = -1;
            public ConfirmationLevel status = ConfirmationLevel.Unspecified;
            public bool is_locked;

            public ImportedItemData(string id, List<TagAttribute> at)
            {
                itemId = id;
                attrs = at;
            }
        }

        /// <summary>
        /// Every message carries the id of the item held in _imported, so this must run only after
        /// import_item_data or import_attr_data has set it.
        /// </summary>
        private void log_error(string err)
        {
            _appTools.WriteLog(err + " - string #" + _imported.itemId, ATLogType.atlError);
        }
    }
}
