/*
 * Splits an HTML stream into translatable text segments and writes it back with translated text,
 * charset, language and direction applied. The constructor runs Import. Import detects the
 * encoding, then reads tags one at a time through readTag into the shared _currentTag and folds
 * inline tags into the running text. Each stretch of non-blank text becomes a segment, as does the
 * non-blank body of comments, title, style and script blocks. The markup between segments is kept
 * in _preceedingCodes, which always holds one more entry than there are segments. Callers read and
 * replace segment text through GetSegment and SetSegmentText, then Export rewrites meta, html and
 * lang markup and writes markup and target text alternately.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections;
using System.Globalization;


namespace Pass.HtmlEditor
{
	public sealed partial class HtmlParser : IDisposable
	{
		#region Definitions & Variables #region
		private readonly List<int> _embeddedComments = new List<int>();
		private enum ProcessMode
		{
			Parsing,
			Rendering
		}
		static string oldRegExp = "<meta\\s([^>]+)=[\"']?([^>]+)[\"']?\\s([^>]+)=[\"']?([^>]+)[\"']?/?>";
		/// <summary>
		/// Matches a meta tag with two attribute=value pairs whose last value is quoted and which
		/// ends in "/&gt;"; groups 1 to 4 are first name, first value, second name and second
		/// value.
		/// </summary>
		static string regexp = "<meta\\s([^>]+)=[\"']?([^>]+)[\"']?\\s([^>]+)=[\"']?([^>]+)[\"']\\s?\\/>";
		static Regex RegExMatchMetaData = new Regex(regexp, RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
		/// <summary>
		/// Searched by isInlineTag with a binary search, so a new name must go where String.Compare
		/// orders it; tags listed here stay inside the surrounding text segment instead of
		/// splitting it.
		/// </summary>
		static string[] inlineTags = {"", "a", "abbr", "acronym", "applet",	"area", 
										  "asp:adrotator", "asp:button", "asp:calendar", "asp:calendarday", 
										  "asp:checkbox", "asp:checkboxlist", "asp:datagrid", "asp:datalist",
										  "asp:dropdownlist", "asp:hyperlink", "asp:image", "asp:imagebutton", 
										  "asp:label", "asp:linkbutton", "asp:listbox", "asp:listitem",
										  "asp:literal", "asp:panel", "asp:placeholder", "asp:radiobutton", 
										  "asp:radiobuttonlist", "asp:bulletedlist", "asp:repeater", "asp:style",
										  "asp:table", "asp:tablecell", "asp:tablerow", "asp:textbox", "asp:xml",
										  "audio", "b", "bdo", "big", "blink", "br", "button", "cite", "code", "del", "dfn", "em",
										  "embed", "face", "font", "i", "iframe", "img", "input", "ins",
										  "kbd", "label", "madcap:keyword", "madcap:variable", "madcap:xref", 
										  "map", "mark", "meter", "nobr", "object", "param", "progress", 
										  "q", "rb", "rbc", "rp", "rt", "rtc", "ruby", "s", "samp", "small",
										  "spacer", "span", "strike", "strong", "sub", "sup", "symbol", "textarea", "time",
										  "tt", "u", "var", "video", "wbr"};
		/// <summary>
		/// Each row pairs a tag name with the attribute that holds the file it refers to;
		/// isRefFileTag and GetRefFileFromTag scan the rows in order, case-insensitively.
		/// </summary>
		static string[,] reffileTags = 
			{
				{"a", "href"},
				{"area", "href"},
				{"img", "src"},
				{"link", "href"},
			};
		/// <summary>
		/// _sources and _targets hold the original and current text of each segment, and
		/// _preceedingTags the enclosing element name, or the tag whose body the segment is; all
		/// three are indexed by segment number.
		/// </summary>
		List<string> _sources;
		List<string> _targets;
		List<string> _preceedingTags;
		/// <summary>
		/// Entry i is the markup written before segment i, and one extra final entry holds the
		/// markup after the last segment.
		/// </summary>
		List<string> _preceedingCodes;
		private Encoding _detectedEncoding;
		private bool _disposed;
		/// <summary>
		/// Paths referenced by a, area, img and link tags, with the fragment stripped, decoded and
		/// de-duplicated case-insensitively; filled during Import.
		/// </summary>
		public List<string> RefFiles { get; set; }
		/// <summary>
		/// Comments (name "!") count as inline only when DeleteComments is set, which makes Import
		/// leave them out of segment text; other names are lowercased and looked up by binary
		/// search in inlineTags.
		/// </summary>
		private bool isInlineTag(string tag)
		{
			if (tag == "!" && _Options.DeleteComments)
			{
				return true;
			}
			tag = tag.ToLower();
			int a = 0;
			int b = inlineTags.Length - 1;
			while (a <= b)
			{
				int c = (a + b) / 2;
				int comparison = String.Compare(tag, inlineTags[c]);
				if (comparison > 0) 
				{
					a = c + 1;
				}
				else if (comparison < 0) 
				{
					b = c - 1;
				}
				else 
				{
					return true;
				}
			}
			return false;
		}

		private bool isRefFileTag(string tag)
		{
			for (int i = 0; i <reffileTags.GetLength(0); ++i)
			{
				if (String.Compare(reffileTags[i, 0], tag, true) == 0)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Parses the whole tag text and returns the listed attribute's value without any fragment,
		/// e.g. href="intro.htm#top" gives "intro.htm"; returns an empty string when the tag is not
		/// listed or lacks the attribute.
		/// </summary>
		private string GetRefFileFromTag(string tag, string fulltag)
		{
			for (int i = 0; i < reffileTags.GetLength(0); ++i)
			{
				if (String.Compare(reffileTags[i, 0], tag, true) == 0)
				{
					HtmlTagging.HtmlTag t = HtmlTagging.HtmlTag.FromHtmlString(fulltag);
					HtmlTagging.HtmlAttribute at = t.GetAttribute(reffileTags[i, 1]);
					if (at != null)
					{
						string href = at.Value;
						int j = href.IndexOf('#');
						if (j >= 0)
							href = href.Substring(0, j);
						return href;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// One unit read from the stream: the text before a tag and the tag itself. For comments,
		/// title/style blocks and scripts, FullTag spans the whole block and
		/// TranslateFrom/TranslateTo mark the body as offsets into FullTag.
		/// </summary>
		struct Tag
		{
			public string PrecText;
			public string FullTag;
			/// <summary>
			/// Empty also covers self-closing, "&lt;!" and "&lt;?" tags, whole blocks and the empty
			/// read at end of input; only Opening and Closing change the element stack in Import.
			/// </summary>
			public enum	Types
			{
				Opening   =  1,
				Empty     =  0,
				Closing   = -1
			} public Types Type;
			public string TagName;
			public bool IsTranslateable;
			public int TranslateFrom;
			public int TranslateTo;
		};

		/// <summary>
		/// Scratch state written by readTag and its helpers and read right afterwards by Import;
		/// skipTag calls readTag again and then restores the outer tag's fields.
		/// </summary>
		Tag _currentTag;
		string _preprocessedDocument;
		string _segmentContainerElement = "div";
		/// <summary>
		/// Reused read buffer, cleared at the start of each readTag and handed to processComment so
		/// it can extend the tag in place.
		/// </summary>
		StringBuilder _sb = new StringBuilder();
		ParsingOptions _Options = new ParsingOptions();
		MetaTagCollection _metaTags = new MetaTagCollection();

		//Alternative target language code for lang attributes
		public string TargetLangCodeAlt = "";

		#endregion

		/// <summary>
		/// All parsing happens here, so the stream must support Length and seeking: detectEncoding
		/// reads it fully and rewinds it to position 0 before Import reads it again.
		/// </summary>
		public HtmlParser(Stream stream, Encoding defaultEncoding, ParsingOptions options)
		{
			_Options = options;
			Import(stream, defaultEncoding);
		}

		#region Properties #region
		/// <summary>
		/// Valid segment indexes for GetSegment and SetSegmentText run from 0 to SegmentCount - 1.
		/// </summary>
		public int SegmentCount
		{
			get {return _sources.Count;}
		}
		public Encoding SourceFileEncoding
		{
			get {return _detectedEncoding;}
		}
		#endregion

        #region Public #region

		public MetaTagCollection MetaTags
		{
			get {return _metaTags;}
		}
        public string GetPreprocessedDocument()
        {
            return _preprocessedDocument;
        }

        /// <summary>
        /// Pairs the enclosing element name with the current target text, so edits made through
        /// SetSegmentText are visible; an index outside the lists throws.
        /// </summary>
        public HtmlSegment GetSegment(int index)
        {
            return new HtmlSegment(_preceedingTags[index], _targets[index]);
        }
        
        /// <summary>
        /// An index at or past the end is ignored; a negative index still reaches the list indexer
        /// and throws.
        /// </summary>
        public void SetSegmentText(int index, string text)
        {
            if (_targets.Count > index)
                _targets[index] = text;
        }

		//Preserve RTL direction on the html element (e.g. Arabic)
		private string HandleRTL(string precCode, bool isRTL)
		{
			// When the markup parses as an html tag, an existing dir is set to rtl or ltr, and a
			// missing dir is added only for RTL output, so LTR documents without dir stay
			// unchanged.
			AttributeString html = new AttributeString();
			if (html.TryParse("html", precCode))
			{
				if (html.HasAttribute("dir"))
				{
					html.SetAttribute("dir", isRTL ? "rtl" : "ltr");
				}
				else
				{
					if (isRTL)
					{
						html.SetAttribute("dir", "rtl");
					}
				}
				precCode = html.ToString();
			}
            return precCode;
        }

        //Replace the source language in lang attributes with the target language
        private string HandleLang(string precCode, string langAttribute)
        {
            // Each tag carrying the given lang attribute is parsed in turn and, if its lang equals
            // the source code, switched to TargetLangCodeAlt when set or to the target code
            // otherwise; precCode is replaced after each tag, so later tags see earlier edits.
            string[] tags = Utils.Tags.GetAttributeTagsFromHtmlCode(precCode, langAttribute);
            foreach (string tag in tags)
            {
                AttributeString html = new AttributeString();
                if (html.TryParse(tag, precCode))
                {
                    if (html.HasAttribute("lang", Utils.LangCodes.SourceLangCode))
                    {
						if (TargetLangCodeAlt == "")
						{
							html.SetAttribute("lang", Utils.LangCodes.TargetLangCode);
						}
						else
						{
							html.SetAttribute("lang", TargetLangCodeAlt);
						}
                    }
                    precCode = html.ToString();
                }
            }
            return precCode;
        }

        public void Export(Stream outputStream, Encoding encoding, string lang, bool isRTL)
        {
            // precCodes is the same list object as _preceedingCodes, so the edits below stay in
            // the parser.
            List<string> precCodes = _preceedingCodes;

            //Processing meta data
			for (int i = 0; i < precCodes.Count; ++i)
			{
				// Only entries containing a meta tag are touched: charset and content-language
				// values are rewritten first, then named meta values are swapped for entries found
				// in MetaTags.
				if (precCodes[i].ToLower().IndexOf("<meta") != -1)
				{
					precCodes[i] = ProcessMetaEncoding(precCodes[i], encoding, lang);
					precCodes[i] = ProcessMetaTranslations(precCodes[i]);
				}
			}

			//Handling RTL <html> tag settings, this is done on the html element because stylesheets
			//in the head may change the text flow too. If no "dir" attribute is set and isRTL, it is added
			for (int i = 0; i < precCodes.Count; ++i)
			{
				// Stops at the first entry containing <html, so later occurrences are left as they
				// are.
				if (precCodes[i].ToLower().Contains("<html"))
				{
					precCodes[i] = HandleRTL(precCodes[i], isRTL);
					//assuming the 'first' html tag is the one we want to change...
					break;
				}
			}

			//Handling lang attribute settings
			for (int i = 0; i < precCodes.Count; ++i)
			{
                // Built from the source code, e.g. lang="en" for source "en"; only entries
                // containing this exact double-quoted form go to HandleLang.
                String langCode = String.Format("lang=\"{0}\"", Utils.LangCodes.SourceLangCode);
				if (precCodes[i].Contains(langCode))
				{
					precCodes[i] = HandleLang(precCodes[i], langCode);
				}
			}

            // Disposing the writer also closes outputStream, so the caller cannot write to it
            // afterwards.
            using (StreamWriter writer = new StreamWriter(outputStream, encoding))
			{
                int i = 0;
                // Writes markup i, then target i; because precCodes has one more entry than there
                // are segments, i equals _sources.Count after the loop and indexes the trailing
                // markup.
                for (; i < _sources.Count; ++i)
                {
                    writer.Write(precCodes[i]);
                    writer.Write(_targets[i]);
                }
                //the last preceedingTag
                writer.Write(precCodes[i]);
			}
        } 

        private string ProcessMetaEncoding(string precCode, Encoding encoding, string lang)
        {
            int offset = 0;
            string precLow = precCode.ToLower();
			//<meta http-equiv="Content-Type" content="text/html; charset=windows-1251"> FORMAT 1
			//<meta charset="windows-1251"> FORMAT 2 HTML5
			string pattern = @"http-equiv=""?content-type""?";
			// Format 1 has the charset inside content="text/html; charset=..." with no quote
			// before the value. Format 2 has the value right after charset=, quoted or not.
			if (Regex.IsMatch(precLow, pattern)) //different meta-tag formats
			{
				// Format 1: the value runs from after charset= to the closing quote of content,
				// e.g. "windows-1251" in content="text/html; charset=windows-1251".
				offset = ChangeCharsetAttribute(ref precCode, encoding, @"charset=");
			}
			else
			{
				// The quoted form is tried first so the quote is kept; if charset=" is absent
				// (offset -1), the unquoted form such as charset=utf-8 is tried.
				offset = ChangeCharsetAttribute(ref precCode, encoding, @"charset=""");
				if (offset < 0)
					offset = ChangeCharsetAttribute(ref precCode, encoding, @"charset=");
			}
			// The charset offset is not needed any more; offset is reused for the content-language
			// search.
			offset = 0;
			if ((offset = precCode.ToLower().IndexOf(@"http-equiv=""content-language""")) != -1)
			{
				// The search starts at the tag's '<', so content= is found before or after http-equiv.
				int htmlDividend = precCode.LastIndexOf('<', offset);
				string precSub = precCode.Substring(htmlDividend, precCode.Length - htmlDividend);
				precSub = precSub.ToLower();
				offset= precSub.IndexOf("content=");
				// lets find position
				offset += 8; // add length content=
				// Skips one opening quote so that only the value is replaced.
				if ((precSub[offset] == '"' || precSub[offset] == '\''))
				{
					offset += 1;
				}
				char _Check = '\uffff';
				int a = offset;
				// Scans to the first double quote, space or '>' after the value; a ends one past
				// it and is stepped back, so for content="de-de" exactly "de-de" is replaced by
				// lang.
				while ((_Check != '"') && (_Check != ' ') && (_Check != '>'))
				{
					_Check = precSub.Substring(a++, 1).ToCharArray()[0];
				}
				a -= 1;
				//Remove old LANGUAGE here
				string _lang = lang;
				// Offsets were found in the lowercased substring that starts at htmlDividend, so
				// htmlDividend is added back to address precCode.
				precCode = precCode.Remove(htmlDividend + offset, (htmlDividend + a) - (htmlDividend + offset));
				precCode = precCode.Insert(htmlDividend + offset, _lang);
			}
			return precCode;
        }
        /// <summary>
        /// Replaces the value after the first occurrence of charsetAttributeName and returns the
        /// index just past the old value, or -1 when the name is absent. The scan starts one
        /// character into the value, so the first value character is never taken as a terminator;
        /// it stops at a double quote, space or '&gt;'.
        /// </summary>
        private static int ChangeCharsetAttribute(ref string precCode, Encoding encoding, string charsetAttributeName)
        {
            int offset;
            string precLow = precCode.ToLower();
            if ((offset = precLow.IndexOf(charsetAttributeName)) >= 0)
            {
                offset += charsetAttributeName.Length;
                int htmlDividend = offset;
                char _Check = '\uffff';
                while ((_Check != '"') && (_Check != ' ') && (_Check != '>'))
                {
                    _Check = precLow.Substring(++offset, 1).ToCharArray()[0];
                }
				string _oe = precCode.Substring(htmlDividend, (offset - htmlDividend));
				string newEncoding = "";
				// A value naming an ISO charset gets the new encoding's BodyName and any other
				// value its HeaderName; koi8-r output always uses HeaderName.
				if (_oe.ToLower().Contains("iso") && !encoding.BodyName.Equals("koi8-r"))
				{
					newEncoding += encoding.BodyName;
				}
				else
				{
					newEncoding += encoding.HeaderName;
				}
				//Remove old ENCODING here
				precCode = precCode.Remove(htmlDividend, (offset - htmlDividend));
				precCode = precCode.Insert(htmlDividend, newEncoding);
            }
            return offset;
        }
 
        private string ProcessMetaTranslations(string precCode)
        {
			// Matches are handled from last to first, so replacing text in a later tag does not
			// shift the group indexes of earlier matches.
			MatchCollection matches = RegExMatchMetaData.Matches(precCode);
			for (int i = matches.Count - 1; i >= 0; --i)
			{
				if (matches[i].Groups.Count >= 5)
				{
					MetaAttribute ma1 = new MetaAttribute(matches[i].Groups[1].Value, matches[i].Groups[2].Value.Trim('"','\''));
					MetaAttribute ma2 = new MetaAttribute(matches[i].Groups[3].Value, matches[i].Groups[4].Value.Trim('"','\''));
					int index = -1, length = -1;
					// The attribute that is not name holds the value to replace: with name first
					// it is the second value (group 4), with name second the first value (group
					// 2); a tag without a name attribute is skipped.
					if (ma1.Name.ToLower() == "name")
					{
						index = matches[i].Groups[4].Index;
						length = ma2.Value.Length;
					}
					else if (ma2.Name.ToLower() == "name")
					{
						index = matches[i].Groups[2].Index;
						length = ma1.Value.Length;
					}
					else 
					{
						continue;
					}
					string translation = null;
					string metaCategory = ma1.Name.ToLower() == "name" ? ma1.Value : ma2.Value;
					// Searches MetaTags from the end for an entry whose name value equals this
					// tag's name value, takes its content and removes it, so two meta tags with
					// the same name consume two separate entries.
					for (int j = MetaTags.Count - 1; j >= 0; --j)
					{
						MetaTag mt = MetaTags[j];
						string content = null;
						string name = null;
						foreach (MetaAttribute ma in mt.Attributes)
						{
							if (ma.Name.ToLower() == "content")
							{
								content = ma.Value;
							}
							if (ma.Name.ToLower() == "name")
							{
								name = ma.Value;
							}
						}
						if (name == metaCategory)
						{
							translation = content;
							MetaTags.RemoveAt(j);
							break;
						}
					}
					// Without a matching entry the tag stays unchanged.
					if (translation != null)
					{
						precCode = precCode.Remove(index, length);
						precCode = precCode.Insert(index, translation);
					}
				}
			}
            return precCode;
        }

        private void Import(Stream inputStream, Encoding defaultEncoding)
        {
            // detectEncoding leaves the stream at position 0, so the reader starts from the
            // beginning.
            Encoding encoding = detectEncoding(inputStream, defaultEncoding);
            this._detectedEncoding = encoding;
            using (StreamReader reader = new StreamReader(inputStream, encoding))
            {
                StringBuilder preprocessedDocument = new StringBuilder();
                _sources = new List<string>();
                _targets = new List<string>();
                _preceedingTags = new List<string>();
                _preceedingCodes = new List<string>();
                RefFiles = new List<string>();
                Stack htmlDividends = new Stack();
                Stack corpse = new Stack();

                // Seeds the markup list with the leading entry and the element stack with an empty
                // name, so the first segment has markup before it and Peek has a value before any
                // element opens.
                _preceedingCodes.Add("");
                htmlDividends.Push(String.Empty);

                bool done = false;
                while (!done)
                {
                    readTag(reader);
                    string precText = _currentTag.PrecText;
                    // Inline tags and the text after them are appended to the running text until a
                    // block tag or the end of input; with DeleteComments, comments are read but
                    // left out. Example: in <p>Hello <b>world</b></p> the text becomes "Hello
                    // <b>world</b>" and stops at </p>.
                    while (isInlineTag(_currentTag.TagName) && _currentTag.FullTag != "")
                    {
                        if (_currentTag.TagName != "!")
                        {
                            precText = precText + _currentTag.FullTag;
                        }
                        readTag(reader);
                        precText = precText + _currentTag.PrecText;
                    }
                    string allInlineTags = "";
                    // Blank text is merged into the last markup entry along with the tag, so no
                    // segment is created; allInlineTags keeps that merged prefix for the split
                    // below.
                    if (isOnlyWS(precText))
                    {
                        allInlineTags = _preceedingCodes[_preceedingCodes.Count - 1] + precText;
                        _preceedingCodes[_preceedingCodes.Count - 1] = allInlineTags + _currentTag.FullTag;
                        preprocessedDocument.Append(precText);
                    }
                    else
                    {
                        // Continuing the example, segment 0 is "Hello <b>world</b>" with preceding
                        // tag p, the initial entry is "<p>", and "</p>" starts the next markup
                        // entry.
                        _sources.Add(precText);
                        _targets.Add(precText);
                        string precedingTag = (string)htmlDividends.Peek();
                        _preceedingTags.Add(precedingTag);
                        _preceedingCodes.Add(_currentTag.FullTag);
                        // Each segment is wrapped in a div carrying its index, e.g. <div
                        // segmentID=0>Hello <b>world</b></div>.
                        preprocessedDocument.Append("<" + _segmentContainerElement + " segmentID=" + (_sources.Count - 1) + ">");
                        preprocessedDocument.Append(precText);
                        preprocessedDocument.Append("</" + _segmentContainerElement + ">");
                    }
                    if (_currentTag.IsTranslateable)
                        //Translateable - means that tag contains both translateable
                        //(in this case it is attribute-value text) and non-translateable text
                    {
                        // The body between TranslateFrom and TranslateTo becomes its own segment.
                        // The tag's markup entry is split into the part before the body, with any
                        // merged prefix, and the part after it, which keeps one more markup entry
                        // than segments.
                        string translateableText = _currentTag.FullTag.Substring(_currentTag.TranslateFrom, _currentTag.TranslateTo - _currentTag.TranslateFrom);
                        if (!isOnlyWS(translateableText))
                        {
                            _sources.Add(translateableText);
                            _targets.Add(translateableText);
                            _preceedingTags.Add(_currentTag.TagName);
                            _preceedingCodes.RemoveAt(_preceedingCodes.Count - 1);
                            _preceedingCodes.Add(allInlineTags + _currentTag.FullTag.Substring(0, _currentTag.TranslateFrom));
                            _preceedingCodes.Add(_currentTag.FullTag.Substring(_currentTag.TranslateTo, _currentTag.FullTag.Length - _currentTag.TranslateTo));
                        }
                        // PHP and script blocks are left out of the preprocessed document; title,
                        // style and comment blocks stay in it.
                        if (_currentTag.TagName != "?php"
                            && _currentTag.TagName != "script")
                        {
                            preprocessedDocument.Append(_currentTag.FullTag);
                        }
                    }
                    else
                    {
                        //Non-translateable - means that tag contains only non-translateable text
                        //(for example <b> and </b>) or tag is self-closing or tag is module or
                        //comment or PHP-block
                        preprocessedDocument.Append(_currentTag.FullTag);
                    }
                    // An opening tag pushes its name. A closing tag pops up to and including the
                    // nearest matching name; if none matches, the popped names are pushed back
                    // from corpse in their original order, so a stray closing tag leaves the stack
                    // as it was.
                    if (_currentTag.Type == Tag.Types.Opening)
                    {
                        htmlDividends.Push(_currentTag.TagName);
                    }
                    else if (_currentTag.Type == Tag.Types.Closing)
                    {
                        while (htmlDividends.Count > 0)
                        {
                            string s = (string)htmlDividends.Pop();
                            corpse.Push(s);
                            if (String.Compare(_currentTag.TagName, s, true) == 0)
                                break;
                        }
                        if (htmlDividends.Count <= 0)
                        {
                            while (corpse.Count > 0)
                            {
                                htmlDividends.Push(corpse.Pop());
                            }
                        }
                        else
                        {
                            corpse.Clear();
                        }
                    }
                    // An empty FullTag means readTag reached the end of input without finding a
                    // tag.
                    done = _currentTag.FullTag == "";
                }
                _preprocessedDocument = preprocessedDocument.ToString();
            }
        }

        private bool isOnlyWS(string str)
        {
            foreach (char ch in str)
                if (!Char.IsWhiteSpace(ch))
                    return false;
            return true;
        }
        private void readTag(StreamReader reader)
        {
            // Reads the text up to the next '<' into PrecText, then the tag up to and including
            // the next '>' into FullTag. If input ends before '>', the partial text is kept as a
            // nameless Empty tag; an empty FullTag marks the end of input.
            _sb.Remove(0, _sb.Length);
            //preceeding characters
            while (! (reader.Peek() < 0 || (char)reader.Peek() == '<'))
            {
                _sb.Append((char)reader.Read());
            }
            _currentTag.PrecText = _sb.ToString();
            _sb.Remove(0, _sb.Length);
            char ch = '\0';
            //The rest of tag
            while (reader.Peek() >= 0 && ch != '>')
            {
                _sb.Append(ch = (char)reader.Read());
            }
            _currentTag.FullTag = _sb.ToString();
            if (ch != '>')
            {
                _currentTag.Type = Tag.Types.Empty;
                _currentTag.TagName = "";
                _currentTag.IsTranslateable = false;
                return;
            }
            
            // Comments are completed and classified entirely by processComment.
            if (processComment(reader, _sb)) { return; }
            int start;
            if (_sb[1] == '/')
            {
                _currentTag.Type = Tag.Types.Closing;
                start = 2;
            }
            else 
            {
                // A tag ending in "/>" or starting with "<!" or "<?" is Empty; any other
                // non-closing tag opens an element.
                _currentTag.Type = (_sb[_sb.Length - 2] == '/' || _sb[1] == '!' || _sb[1] == '?') ?
                    Tag.Types.Empty : Tag.Types.Opening;
                start = 1;
            }
            int end = start;
            // The name runs from after '<' or '</' to the first whitespace and stops before a
            // trailing '/' or the '>'; e.g. "<br/>" gives "br" and "<!DOCTYPE html>" gives
            // "!doctype".
            while (!Char.IsWhiteSpace(ch = _sb[end]) &&
                (end < _sb.Length - 2 ||
                  end == _sb.Length - 2 && ch != '/'))
            {
                end++;
            }
            _currentTag.TagName = _sb.ToString(start, end - start).ToLower();
            _currentTag.IsTranslateable = false;
            // Some names pull in more input or record data: PHP blocks go to processPhp, title and
            // style read up to their closing tag, script reads up to </script>, and meta and
            // file-referencing tags are recorded.
            if (_currentTag.TagName == "?php") 
            {
                processPhp(reader, _sb);
            }
            else if (_currentTag.TagName == "title" || _currentTag.TagName == "style")
            {
                skipTag(reader);
            }
            else if (_currentTag.TagName == "script")
            {
                SkipScript(reader);
            }
            else if (_currentTag.TagName == "meta")
            {
                processMeta();
            }
            else if (isRefFileTag(_currentTag.TagName))
            {
                ProcessRefFile();
            }
        }

        private void processMeta() 
        {
			// Records the name/value pairs from groups 1-2 and 3-4 of the meta pattern, with
			// surrounding quotes trimmed, as one MetaTag.
			Match m = RegExMatchMetaData.Match(_currentTag.FullTag);
			if (m == null || m.Groups.Count < 5)
			{
				return;
			}

			MetaTag mt = new MetaTag();
			for (int i = 1; i < 5; i += 2)
			{
				MetaAttribute ma = new MetaAttribute(m.Groups[i].Value.Trim('"','\''),
					m.Groups[i + 1].Value.Trim('"','\''));
				mt.Attributes.Add(ma);
			}

			_metaTags.Add(mt);
		}

		private string ConvertRefFileString(string path)
		{
			// Returns the path unchanged when it has no '%' after the first character and no '&'.
			// Otherwise each '%' followed by two decimal digits is read as a hex byte and replaced
			// by that character, e.g. "my%20file.htm" becomes "my file.htm"; a sequence whose
			// value is 0 is dropped.
			if (path.IndexOf('%') <= 0 && path.IndexOf('&') < 0)
				return path;
			StringBuilder spath = new StringBuilder();
			int start = 0;
			//convert percent-escaped characters in the path
			Regex re = new Regex("%\\d\\d"); 
			Match m = re.Match(path, start);
			while (m.Success)
			{
				int value = 0;
				int.TryParse(m.Value.Substring(1), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out value);

				spath.Append(path, start, m.Index-start);
				if (value > 0)
					spath.Append((char)value);

				start = m.Index + m.Length;
				m = m.NextMatch();
			}
			spath.Append(path, start, path.Length-start);
			return spath.ToString();
		}

		private void ProcessRefFile()
		{
			string href = GetRefFileFromTag(_currentTag.TagName, _currentTag.FullTag);
			if (String.IsNullOrEmpty(href))
				return;
			// The duplicate check compares the raw attribute value, case-insensitively, with the
			// stored paths; the new value is decoded only after this check.
			foreach (string s in RefFiles)
			{
				if (String.Compare(href, s, true) == 0)
					return;
			}
			href = ConvertRefFileString(href);
			href = href.Replace("&amp;", "&");
			RefFiles.Add(href);
		}

        private void SkipScript(StreamReader reader)
        {
            // Appends raw characters until the collected text ends with </script> in any case or
            // input ends. Everything after the opening tag, including the closing </script>, is
            // marked as the translatable range; Type becomes Empty, so the element stack is not
            // changed.
            int TranslateFrom = _currentTag.FullTag.Length;
            StringBuilder script = new StringBuilder();
            while (reader.Peek() != -1 && !script.ToString().ToLower().EndsWith("</script>"))
            {
                script.Append((char)reader.Read()); 
            }
            _currentTag.FullTag = _currentTag.FullTag + script.ToString();
			int TranslateTo = _currentTag.FullTag.Length;
            _currentTag.Type = Tag.Types.Empty;
            _currentTag.IsTranslateable = true; //Temporarily translateable
            _currentTag.TranslateFrom = TranslateFrom;
            _currentTag.TranslateTo = TranslateTo;
        }

        private void skipTag(StreamReader reader)
        {
			// Only an opening title or style tag starts a block. Tags are read until a closing tag
			// of the same name or end of input and joined into one FullTag whose translatable
			// range is the text between the two tags. Example: <title>Home</title> gives
			// TranslateFrom 7 and TranslateTo 11.
			if (_currentTag.Type != Tag.Types.Opening)
			{
				return;
			}
			string precText = _currentTag.PrecText;
            string tagName = _currentTag.TagName;
            string fullTag = _currentTag.FullTag;
            int tranlateFrom = fullTag.Length;
            readTag(reader);
            while ((_currentTag.TagName != tagName || _currentTag.Type != Tag.Types.Closing) &&
                    reader.Peek() >= 0)
            {
                fullTag = fullTag + _currentTag.PrecText + _currentTag.FullTag;
                readTag(reader);
            }
            fullTag += _currentTag.PrecText;
			int tranlateTo = fullTag.Length;
            fullTag += _currentTag.FullTag;
            // Restores the outer tag's name and preceding text, which the nested readTag calls
            // overwrote.
            _currentTag.TagName = tagName;
            _currentTag.Type = Tag.Types.Empty;
            _currentTag.PrecText = precText;
            _currentTag.FullTag = fullTag;
            _currentTag.IsTranslateable = true;
            _currentTag.TranslateFrom = tranlateFrom;
            _currentTag.TranslateTo = tranlateTo;
        }

        private bool processComment(StreamReader reader, StringBuilder sb)
        {
			// Only text starting with "<!--" is handled here; any other tag returns false and is
			// parsed normally.
			if (sb.Length < 4 || ((sb.ToString(0, 4)) != "<!--"))
			{
				return false;
			}
			_currentTag.Type = Tag.Types.Empty;
			char ch = sb[sb.Length - 1];
			// Reads on until the text ends with "-->"; the minimum length of 7 makes "<!---->" the
			// shortest closed comment, so the dashes of "<!--" cannot also close it.
			while (!(ch == '>' && sb.Length >= 7 && sb.ToString(sb.Length - 3, 3) == "-->") && (reader.Peek() >= 0))
			{
				ch = (char)reader.Read();
				sb.Append(ch);
			}
			_currentTag.FullTag = sb.ToString();
			// A closed comment gets the name "!" and its body between "<!--" and "-->" as its
			// translatable range; an unterminated one spans the rest of the input and has no name.
			if (ch == '>' && sb.Length >= 7 && (sb.ToString(sb.Length - 3, 3) == "-->"))
			{
				_currentTag.TagName = "!";
				_currentTag.IsTranslateable = true; //Temporarily translatable
				_currentTag.TranslateFrom = 4;
				_currentTag.TranslateTo = sb.Length - 3;
			}
			else
			{
				_currentTag.TagName = "";
				_currentTag.IsTranslateable = false;
			}
			return true;
        }

        private Encoding detectEncoding(Stream inputStream, Encoding defaultEncoding)
        {
            // A byte-order mark selects UTF-8, UTF-16 LE or UTF-16 BE; without one the content is
            // scanned as ASCII and the stream is rewound to position 0 afterwards.
            Encoding fileEncoding = Encoding.ASCII;
            byte[] buffer = new byte[1024];
            inputStream.Read(buffer, 0, 3);
            if ((buffer[0] == 0xEF) && (buffer[1] == 0xBB) && (buffer[2] == 0xBF)) { fileEncoding = Encoding.UTF8; }
            else if ((buffer[0] == 0xFF) && (buffer[1] == 0xFE)) { fileEncoding = Encoding.Unicode; }
            else if ((buffer[0] == 0xFE) && (buffer[1] == 0xFF)) { fileEncoding = Encoding.BigEndianUnicode; }
            byte[] buffer2 = new byte[inputStream.Length];
            inputStream.Read(buffer2, 0, (int)inputStream.Length);
            inputStream.Position = 0;
            string content = fileEncoding.GetString(buffer2);
            // Without Singleline, '.' stops at line ends, so each match runs from <meta to the
            // last '>' on its line.
            Regex regex = new Regex("<meta .*>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            MatchCollection matches = regex.Matches(content);
            if (matches.Count == 0)
            {
                return fileEncoding == Encoding.ASCII ? defaultEncoding : fileEncoding; 
            }
            foreach (Match m in matches)
            {
                string str = m.Value;
                str = str.ToLower();
                int offset = str.IndexOf("charset="); //format 1
                if (offset != -1)
                {
                    string charset = str.Substring(offset + 8, str.Length - (offset + 8));
                    string charset_value = null;
                    int q = 0;
                    int ch = 0;
                    // The value ends at a space, quote, CR, LF or '>'; an empty result means it
                    // began with a quote, as in charset="utf-8", so the scan is repeated one
                    // character later.
                    while (charset[q] != ' ' && charset[q] != '\'' && charset[q] != '"' && charset[q] != '\r' && charset[q] != '\n' && charset[q] != '>')
                    {
                        ch++;
                        q++;
                    }
                    charset_value = charset.Substring(0, ch);
                    if (charset_value == string.Empty)
                    {
                        charset = str.Substring(offset + 9, str.Length - (offset + 9));
                        q = 0;
                        ch = 0;
                        while (charset[q] != ' ' && charset[q] != '\'' && charset[q] != '"' && charset[q] != '\r' && charset[q] != '\n' && charset[q] != '>')
                        {
                            ch++;
                            q++;
                        }
                        charset_value = charset.Substring(0, ch);
                    }
                    // utf_8 is mapped to utf-8 before the lookup; Encoding.GetEncoding throws for
                    // a name it does not know.
                    if (charset_value == "utf_8") { charset_value = "utf-8"; }
                    Encoding e = Encoding.GetEncoding(charset_value);
                    // The first declared charset that differs from the default wins; if none
                    // differs, the BOM encoding is returned, or the default when there is no BOM.
                    if (e.BodyName != defaultEncoding.BodyName) { return e; }
                }
            }
            return fileEncoding == Encoding.ASCII ? defaultEncoding : fileEncoding;
        }
		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Only records that disposal ran; repeated calls and the finalizer change nothing further.
		/// </summary>
		private void Dispose(bool		disposing) 
		{
			if (!_disposed) 
			{
				_disposed = true;
			}
		}

		~HtmlParser() 
		{
			Dispose(false);
		}

		#endregion
    }

    #region ParsingOptions Class
    /// <summary>
    /// With DeleteComments set, isInlineTag treats comments as inline, so Import leaves them out of
    /// segment text.
    /// </summary>
    public class ParsingOptions
    {
        public bool DeleteComments { get; set; }
        public bool ExtractMetaData { get; set; }
    }
	#endregion
}
