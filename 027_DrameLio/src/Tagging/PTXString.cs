/*
 * Splits a PTX string into plain text and embedded tags delimited by TagTools.EE_BEGINTAG and
 * EE_ENDTAG. The constructor removes a leading XMLMarker. ReplaceTags then walks the string once
 * and fills three parallel records: a stripped string where each tag is collapsed to one
 * EE_BEGINTAG character, a TagPosArray locating those characters, and a PTXInfoArray listing text
 * and tag pieces in order. PTXTagArray is built afterwards from the TagPos entries, so its order
 * matches the Tag entries of PTXInfoArray. GetITDString later reverses the collapse, putting ITD
 * tags back at the recorded positions.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DrameLio.Tagging
{
    public class PTXString
    {
        /// <summary>
        /// Set only when ReplaceTags finishes, so it stays empty if any tag fails to parse.
        /// </summary>
        private String _strippedString = String.Empty;
        private TagPosArray _tagPosArray = new TagPosArray();
        private PTXTagArray _ptxTagArray = new PTXTagArray();
        private PTXInfoArray _ptxInfoArray = new PTXInfoArray();

        public PTXString(String ptxString)
        {
            String xmlMarker = TagTools.XMLMarker();
            if (ptxString.StartsWith(xmlMarker))
            {
                ptxString = ptxString.Substring(xmlMarker.Length);
            }
            // On a parse failure the constructor stops here. PTXTagArray stays empty, while
            // TagPosArray and PTXInfoArray keep whatever was recorded before the failing tag.
            if (!ReplaceTags(ptxString, TagTools.EE_BEGINTAG.ToString(), _tagPosArray))
            {
                return;
            }
            for (int i = 0; i < _tagPosArray.Count; i++)
            {
                _ptxTagArray.Add(new PTXTag(_tagPosArray[i].TagString));
            }
        }

        public PTXTagArray PTXTagArray
        {
            get { return _ptxTagArray; }
        }

        public PTXInfoArray PTXInfoArray
        {
            get { return _ptxInfoArray; }
        }

        private void AddPTXInfo(string content, PTXInfoType type)
        {
            PTXInfo item = new PTXInfo(type);
            item.Content = content;

            _ptxInfoArray.Add(item);
        }

        /// <summary>
        /// Example: "ab" + tag + "cd" yields the stripped string "ab" + EE_BEGINTAG + "cd", one
        /// TagPos with From 2 and Length 1, and the infos Text "ab", Tag, Text "cd". The final Text
        /// entry is added even when it is empty.
        /// </summary>
        private bool ReplaceTags(String text0, String repl0, TagPosArray tagPosArray)
        {
            tagPosArray.Clear();
            String text = text0;
            StringBuilder builder = new StringBuilder();
            while (true)
            {
                int tagStart = text.IndexOf(TagTools.EE_BEGINTAG);
                if (tagStart == -1)
                {
                    builder.Append(text);
                    AddPTXInfo(text, PTXInfoType.Text);
                    break;
                }
                if (tagStart > 0)
                {
                    builder.Append(text.Substring(0, tagStart));
                    AddPTXInfo(text.Substring(0, tagStart), PTXInfoType.Text);
                    text = text.Substring(tagStart + 1);
                }
                else
                {
                    text = text.Substring(1);
                }
                TagInfo tagInfo = new TagInfo();
                // Parse returns the index of the tag's end character, so tagEnd + 1 skips that
                // character.
                int tagEnd = tagInfo.Parse(text, StoreFlag.storeContent);
                // Parse returns 0 for a tag it cannot read, which aborts the whole string.
                if (tagEnd == 0)
                {
                    return false;
                }
                String str = null;
                // The constructor passes EE_BEGINTAG, so the last branch applies there and each
                // tag takes one character; replCaption and replCaptionFirst substitute the caption
                // or its first letter instead.
                if (repl0 == TagTools.replCaption)
                {
                    str = tagInfo.TagCaption;
                }
                else if (repl0 == TagTools.replCaptionFirst)
                {
                    str = tagInfo.TagCaption.Substring(0, 1);
                }
                else
                {
                    str = repl0;
                }
                TagPos item = new TagPos();
                item.From = builder.Length;
                item.Length = str.Length;
                // TagContent excludes the begin and end markers, so both are re-added here to give
                // the complete tag.
                item.TagString = TagTools.EE_BEGINTAG + tagInfo.TagContent + TagTools.EE_ENDTAG;
                tagPosArray.Add(item);
                AddPTXInfo(item.TagString, PTXInfoType.Tag);
                builder.Append(str);
                text = text.Substring(tagEnd + 1);
            }
            _strippedString = builder.ToString();
            return true;
        }

        /// <summary>
        /// Works from the last TagPos backwards, so each replacement, which may differ in length
        /// from its placeholder, leaves the From offsets of earlier entries valid. Always returns
        /// true.
        /// </summary>
        private bool RefillTags(String text0, ref String text, TagPosArray arrTagPos)
        {
            text = text0;
            for (int i = arrTagPos.Count - 1; i >= 0; i--)
            {
                TagPos pos = arrTagPos[i];
                text = text.Remove(pos.From, pos.Length);
                text = text.Insert(pos.From, pos.TagString);
            }
            return true;
        }

        /// <summary>
        /// Returns an empty string unless retagInfo has exactly one helper per tag. The helpers'
        /// ITD strings, such as "&lt;3&gt;" or "&lt;/3&gt;", overwrite the stored TagStrings, so
        /// later calls also see them.
        /// </summary>
        public string GetITDString(PTXTagHelperArray retagInfo)
        {
            string strTarget = string.Empty;
            if (retagInfo != null && retagInfo.Count == _tagPosArray.Count)
            {
                for (int i = 0; i < _tagPosArray.Count; i++)
                {
                    _tagPosArray[i].TagString = retagInfo[i].GetITDTagAsString();
                }
                RefillTags(this._strippedString, ref strTarget, _tagPosArray);
            }
            return strTarget;
        }
    }
}
