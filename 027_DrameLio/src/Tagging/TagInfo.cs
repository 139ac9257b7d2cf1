/*
 * Parses one tag body that follows an EE_BEGINTAG: a four-character head, a caption optionally in
 * angle brackets, and optional fields after EE_SEPTAG that may hold nested tags. Parse fills the
 * head, caption, content and style bits, and MakeTagString rebuilds head, caption and fields.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DrameLio.Tagging
{
    public class TagInfo
    {
        /// <summary>
        /// Bit flags from TagTools that record whether the caption was wrapped in '&lt;' or '&gt;'.
        /// Parse only ever adds bits.
        /// </summary>
        private int _style;
        private Char[] _head;
        private List<string> _fieldArray;
        private string _tagCaption = string.Empty;
        private string _tagContent = string.Empty;
    
        public TagInfo()
        {
            _style = 0;
            _head = new Char[5];
            _fieldArray = new List<string>();
        }

        public string TagCaption
        {
            get { return _tagCaption; }
        }

        public string TagContent
        {
            get { return _tagContent; }
        }

        public int GetTagType()
        {
            return _head[0];
        }

        public int GetClone()
        {
            return _head[3];
        }

        public int GetFieldCount()
        {
            return _fieldArray.Count;
        }

        /// <summary>
        /// Returns the index in tagString of the closing EE_ENDTAG, or 0 on failure: fewer than
        /// five characters or unbalanced nested tags. Example: "abcd&lt;B&gt;" + END gives head
        /// "abcd", caption "B", both arrow bits, content "abcd&lt;B&gt;" and a return value of 7.
        /// </summary>
        public int Parse(string tagString, StoreFlag flags)
        {
            if (tagString.Length < 5) {
		return 0;
	    }
	    tagString.CopyTo(0, _head, 0,4);
	    _head[4]='\0';
	    _tagCaption=string.Empty;
	    _tagContent=string.Empty;
	    
	    string str = tagString.Substring(4,tagString.Length-4);
	    char ch='\0';
	    int tagsiz;
	    for (tagsiz=0; tagsiz<str.Length; tagsiz++) {
		ch=str[tagsiz];
		if (ch==TagTools.EE_ENDTAG || 
		            ch==TagTools.EE_SEPTAG ||
		            ch=='\0') 
		{
        		int beginpos=0;
		        int endpos=tagsiz;
		        if (str[0]=='<') {
		            _style |= TagTools.TAGSTYLE_LEFTARROW;
		            beginpos=1;
		        }
		        if (tagsiz>1 && str[tagsiz-1]=='>') {
		            _style |= TagTools.TAGSTYLE_RIGHTARROW;
		            endpos=tagsiz-1;
		        }
		        _tagCaption = str.Substring(beginpos, endpos-beginpos);
		    break;
		}
	    }
	    // The caption stopped at a separator, so the fields are skipped up to the EE_ENDTAG that
	    // does not close a nested EE_BEGINTAG.
	    if (ch!='\0' && ch!=TagTools.EE_ENDTAG) {
		int i=tagsiz+1;
		int tagRecursionCnt=0;
		for (tagsiz=i; tagsiz<str.Length; tagsiz++) {
		    ch=str[tagsiz];
		    if (ch==TagTools.EE_BEGINTAG) {
			tagRecursionCnt++;
		    }
		    else if (ch==TagTools.EE_ENDTAG) {
		        if (tagRecursionCnt>0) {
			    tagRecursionCnt--;
			}
			else {
		            break;
			}
		    }
		}
		if (tagRecursionCnt!=0) {
		    /// tagged recursion(s) weren't closed
		    return 0;
		}
	    }
	    if ((flags & StoreFlag.storeContent)!=0) {
			_tagContent=tagString.Substring(0,tagsiz+4);
		}
	    // tagsiz counts from index 4, so adding 4 turns it back into a position in tagString.
	    return tagsiz+4;
	}

        /// <summary>
        /// Each field is appended after an EE_SEPTAG; no end marker is added.
        /// </summary>
        public string MakeTagString()
        {
            StringBuilder builder = new StringBuilder(new string(_head, 0, 4));
            if ((_style & TagTools.TAGSTYLE_LEFTARROW) != 0)
            {
                builder.Append('<');
            }
            builder.Append(_tagCaption);
            if ((_style & TagTools.TAGSTYLE_RIGHTARROW) != 0)
            {
                builder.Append('>');
            }
            for (int i = 0; i < _fieldArray.Count; i++)
            {
                builder.Append(TagTools.EE_SEPTAG);
                builder.Append(_fieldArray[i]);
            }
            return builder.ToString();
        }
    }
}
