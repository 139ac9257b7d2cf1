using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

using Pass.AddIn.Core;
using System.Xml.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using BelviVel.Components;
using PeldeZo;

namespace BelviVel
{
    internal class AndroidParser
    {
        /// <summary>
        /// Set by ParseFile and DummyfyFile just before IsSourceFileOk reads it.
        /// </summary>
        private string _sourceFile = null;
        private enmParsingTypes _action;
        private CPAICustomFile _customFile;
        /// <summary>
        /// Created and loaded as a side effect of IsSourceFileOk; in target generation its nodes
        /// are rewritten in place and the whole document is saved.
        /// </summary>
        private XmlDocumentEx _xDocument;
        private List<string> _sourcePluralForms;
        /// <summary>
        /// Plural category names valid for the target language; null unless generating a target, so
        /// every read of it sits behind an IsGeneratingTarget check or in a method that throws
        /// outside that mode.
        /// </summary>
        private List<string> _targetPluralForms;
        /// <summary>
        /// Language ID that GetAPKLangPath uses to pick the output language folder.
        /// </summary>
        private int _targetLanguage;
        private LayoutsManager _layoutsManager;
        private StringListsManager _stringListsManager;

        /// <summary>
        /// Matches a CDATA section, allowing whitespace after "&lt;!" and between "CDATA" and "[";
        /// the atomic group consumes runs of non-"]" characters or a single "]" not followed by
        /// "]&gt;", so a match ends at the first "]]&gt;".
        /// </summary>
        private static string cdataPatternString = @"<!\s*\[CDATA\s*\[(?<text>(?>[^]]+|](?!]>))*)]]>";
        private static Regex cdataPatter = new Regex(cdataPatternString);
        private static Regex matchEscUniChars = new Regex(@"\\[uU]([0-9A-Fa-f]{4})");
        private static bool specialCharsAlreadyReplaced = false;
        const string CDATA_TAG_BEGIN = "<![CDATA[";
        const string CDATA_TAG_END = "]]>";
        /// <summary>
        /// Placeholder tags that convertTagToCDATAEntry swaps for the real CDATA markers when the
        /// translation of a CDATA value is written back.
        /// </summary>
        const string startTagToInsert = "<CDATASection>";
        const string endTagToInsert = "</CDATASection>";

        /// <summary>
        /// GetTokenText ORs these bits into one value's format as it decodes it, starting from
        /// Normal, and GetXmlTagText tests them one by one to re-encode; e.g. a value written as
        /// "Don\'t" inside double quotes ends as Normal, InsideQuotes and EscapedSigns together.
        /// </summary>
        [Flags]
        private enum XmlTagValueFormat
        {
            Bad = 0,                     // <string REALLY AWFUL ESCAPED CHARS ??? </string>
            Normal = 1,                  // <string> normal text \n</string>
            EscapedSigns = 2,            // <string> \'normal \" text \'</string>
            EscapedNewLine = 4,          // no more used
            InsideQuotes = 8,            // <string>"normal text"</string>
            ContainsCData = 16,          // <string><![CDATA[normal text]]></string>
            MixedCData = 32,             // <string>normal <![CDATA[text]]></string>
            OnlyRealNewLines = 64,       // <string>text
                                         // new line</string> 
            MixedNewLines = 128,         // Combinations cases from NewLineFormat
            OnlyEscapedNewLines = 256    // <string>text\nnew line </string>
        };

        #region Constructors of AndroidParser

        /// <summary>
        /// _action is assigned first because IsGeneratingTarget, read two lines later, depends on
        /// it; the target's plural forms are fetched only in target generation, while the target
        /// language ID is read in every mode.
        /// </summary>
        internal AndroidParser(enmParsingTypes action, CPAICustomFile customfile)
        {
            _action = action;
            _customFile = customfile;
            _layoutsManager = new LayoutsManager(customfile);
            _stringListsManager = new StringListsManager(customfile);

            _sourcePluralForms = ((int)customfile.GetProperty(CustFileProperty.SourceLanguage)).GetPluralisationFormsList();
            _targetPluralForms = IsGeneratingTarget ? ((int)customfile.GetProperty(CustFileProperty.TargetLanguage, PropSelectionType.Target)).GetPluralisationFormsList() : null;
            _targetLanguage = (int)customfile.GetProperty(CustFileProperty.TargetLanguage, PropSelectionType.Target);
        }

        /// <summary>
        /// Sets only the action, plural forms and target language; _customFile and both managers
        /// stay unset, and DummyfyFile, which receives its resource as a parameter, does not touch
        /// them.
        /// </summary>
        internal AndroidParser(enmParsingTypes action, int sourceLanguage, int targetLanguage)
        {
            _action = action;
            _sourcePluralForms = sourceLanguage.GetPluralisationFormsList();
            _targetPluralForms = IsGeneratingTarget ? targetLanguage.GetPluralisationFormsList() : null;
            _targetLanguage = targetLanguage;
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Builds tokens for every supported element of filename and, in target generation, saves
        /// the translated copy. A failed load or validation is logged and then throws
        /// FileCheckFailedException; a null resource from HandleResource returns quietly before the
        /// file is opened.
        /// </summary>
        internal void ParseFile(string filename, bool isAPK = false)
        {
            _sourceFile = filename;
            CPAIResource cpaiResource = null;
            // APK resources are named after the file (strings.xml gives "strings"), so files with
            // different names get separate resources; other files all go to the single "Strings"
            // resource.
            if (isAPK)
            {
                cpaiResource = _customFile.HandleResource("Android Strings", Path.GetFileNameWithoutExtension(_sourceFile), 0, 0);
            }
            else
            {
                cpaiResource = _customFile.HandleResource("Android Strings", "Strings", 0, 0);
            }
            if (cpaiResource == null) return;

            cpaiResource.SetProperty(enmResourceProperties.LanguageCode, "Android Resource File Parser:Android");//sets the current file to Android                        
            cpaiResource.SetProperty(enmResourceProperties.ResnameTransFlag, isAPK ? 1 : 0);
            // Stores the parent folder name joined with the file name, e.g.
            // ...\res\values\strings.xml gives values\strings.xml, with the platform's separator.
            cpaiResource.SetProperty("StringListFile", Path.Combine(Path.GetFileNameWithoutExtension(Path.GetDirectoryName(filename)), Path.GetFileName(filename)));

            // Evaluating this property loads _xDocument from _sourceFile, so it must come before
            // any use of the document.
            if (!IsSourceFileOk)
            {
                throw new FileCheckFailedException();
            }

            if (IsGeneratingTarget)
            {
                // Unsupported and nameless children of the root are removed before the walk, so
                // the loop and the saved target see only string, string-array and plurals elements
                // that have a name attribute.
                CleanXmlRoot(_xDocument);
            }

            string lastTokenComment = null;

            // Root children are visited in document order; an XML comment is held in
            // lastTokenComment and HandleStringTag attaches it to the next string element, then
            // clears it. A comment before a string-array or plurals element stays pending until
            // the next string, and a newer comment replaces it.
            foreach (var xNode in _xDocument.DocumentElement.ChildNodes)
            {
                if (xNode is XmlElementEx)
                {
                    XmlElementEx xElement = xNode as XmlElementEx;
                    switch (xElement.LocalName)
                    {
                        case "string":
                            HandleStringTag(cpaiResource, xElement, ref lastTokenComment);
                            break;
                        case "string-array":
                            HandleStringArrayTag(cpaiResource, xElement);
                            break;
                        case "plurals":
                            HandlePluralsTag(cpaiResource, xElement);
                            break;
                        default:
                            break;
                    }
                }

                if (xNode is XmlComment)
                {
                    XmlComment xComment = xNode as XmlComment;
                    if (xComment != null)
                    {
                        lastTokenComment = xComment.Value;
                    }
                }
            }

            if (!IsGeneratingTarget) return;
            string newFile;
            if(isAPK)
            {
                newFile = GetAPKLangPath(filename);
            }
            else
            {
                newFile = _customFile.GetTargetFile();
            }
            
            _xDocument.Save(newFile);
        }

        /// <summary>
        /// Replaces the folder holding filename with the target language's folder under the same
        /// parent, creating that folder when absent; e.g. app\res\values\strings.xml becomes
        /// app\res, then the language folder, then strings.xml.
        /// </summary>
        private string GetAPKLangPath(string filename)
        {
            var dir = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(filename)), APKTools.GetLanguageFolderName(_targetLanguage));
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return Path.Combine(dir, Path.GetFileName(filename));
        }
        /// <summary>
        /// Does nothing when the folder is missing; otherwise the layout manager lists its content.
        /// </summary>
        internal void ListLayouts(string layoutsFolderPath)
        {
            if (!Directory.Exists(layoutsFolderPath)) return;
            _layoutsManager.ListContent(layoutsFolderPath);
        }

        /// <summary>
        /// For each target language of the custom file, parses the matching language folder under
        /// packPath\res, passing this parser along to the manager. A null or zero language count
        /// lists nothing.
        /// </summary>
        internal void ListStrings(string packPath)
        {
            if (!Directory.Exists(packPath)) return;
            int languageID = 0;
            string langNameCode;
            int? targetLanguagesCount = _customFile.GetProperty(CustFileProperty.TargetLanguagesCount) as int?;
            if (targetLanguagesCount != null && (targetLanguagesCount > 0))
            {
                for (int i = 0; i < targetLanguagesCount; i++)
                {
                    //we go through all Target Languages. We will get strings regarding our target in PopulateStringList
                    languageID = (int)_customFile.GetProperty(CustFileProperty.TargetLanguages + i);
                    langNameCode = APKTools.GetLanguageFolderName(languageID);
                    _stringListsManager.ParseContent(this, Path.Combine(packPath, "res", langNameCode), languageID);
                }
            }
        }

        #endregion

        #region Private Parsing Methods

        /// <summary>
        /// Returns the element's inner XML as written, except when its only child is a CDATA
        /// section: then it returns that section's content without markers and sets the format to
        /// ContainsCData, replacing the caller's Normal. E.g.
        /// &lt;string&gt;&lt;![CDATA[&lt;b&gt;Hi&lt;/b&gt;]]&gt;&lt;/string&gt; yields
        /// &lt;b&gt;Hi&lt;/b&gt;. Whitespace around the section, kept by PreserveWhitespace, adds
        /// text children, so that case falls through to InnerXml with the markers still in the
        /// text.
        /// </summary>
        private string GetElementText(XmlElement element, ref XmlTagValueFormat xmlTagValueFormat)
        {
            var xmlTag = element.InnerXml;
            if ((element.ChildNodes.Count == 1) && (element.ChildNodes.Item(0).NodeType == XmlNodeType.CDATA))
            {
                xmlTagValueFormat = XmlTagValueFormat.ContainsCData;
                xmlTag = element.ChildNodes.Item(0).Value;
            }
            return xmlTag;
        }

        /// <summary>
        /// Validates and loads in one step: _sourceFile must be set and exist, it is loaded into a
        /// new _xDocument, and the root must be named "resources" and have at least one child. Each
        /// failure, load exceptions included, is logged and gives false; each evaluation reloads
        /// the file and replaces the document.
        /// </summary>
        private bool IsSourceFileOk
        {
            get
            {
                // verify if the source file exists and is an xml
                if (_sourceFile == null)
                {
                    Tools.WriteErrorLog(Resources.errSourceFileNull);
                    return false;
                }
                if (!File.Exists(_sourceFile))
                {
                    Tools.WriteErrorLog(string.Format(Resources.errInexistentFile, _sourceFile));
                    return false;
                }
                try
                {
                    _xDocument = new XmlDocumentEx();
                    _xDocument.PreserveWhitespace = true; // to make sure the document is read as it is (with all new lines and spaces"
                    _xDocument.Load(_sourceFile);
                }
                catch (XmlException xe)
                {
                    Tools.WriteErrorLog(xe.Message + Environment.NewLine + xe.StackTrace);
                    return false;
                }
                catch (Exception e)
                {
                    Tools.WriteErrorLog(e.Message + e.StackTrace);
                    return false;
                }

                if (_xDocument == null)
                {
                    Tools.WriteErrorLog(Resources.errCantExtractXml);
                    return false;
                }
                XmlElement root = _xDocument.DocumentElement;
                if (root == null)
                {
                    Tools.WriteErrorLog(Resources.errRootNull);
                    return false;
                }
                if (root.Name != "resources")
                {
                    Tools.WriteErrorLog(Resources.errRootNode);
                    return false;
                }
                if (!root.HasChildNodes)
                {
                    Tools.WriteErrorLog(Resources.errNoRootChildren);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// In ParseFile every action other than TargetGeneration only extracts tokens and writes
        /// nothing back.
        /// </summary>
        private bool IsGeneratingTarget { get { return (_action == enmParsingTypes.TargetGeneration); } }

        /// <summary>
        /// Turns one string element into one token whose ID is the name attribute, then, in target
        /// generation, replaces the element's content with the encoded translation. The pending
        /// comment is consumed here and cleared through the ref parameter.
        /// </summary>
        private void HandleStringTag(CPAIResource resource, XmlElementEx xElement, ref string lastTokenComment)
        {
            var name = xElement.GetAttribute("name");
            if (name == null) return;

            var xmlTagValueFormat = XmlTagValueFormat.Normal;
            var tokenId = name;
            var xmlTag = GetElementText(xElement, ref xmlTagValueFormat);
            var tokenText = GetTokenText(xmlTag, ref xmlTagValueFormat);

            // A value mixing CDATA with plain text is logged with its line number and skipped, so
            // it gets no token and stays unchanged in the target.
            if ((xmlTagValueFormat == XmlTagValueFormat.Bad) || (xmlTagValueFormat & XmlTagValueFormat.MixedCData) == XmlTagValueFormat.MixedCData)
            {
                Tools.WriteWarningLog(string.Format(Resources.wrnBadXmlTagValueFormat, xmlTag, ((IXmlLineInfo)xElement).LineNumber));
                return;
            }

            var token = resource.GetToken(0, true);
            token.SetProperty(enmTokenProperties.TokenID, tokenId);
            token.SetProperty(enmTokenProperties.TokenText, tokenText);

            var translatableAttrValue = xElement.GetAttribute("translatable");
            // The comparison ignores case, so "False" or "FALSE" also marks the token
            // untranslatable; any other value leaves the default.
            if ((translatableAttrValue != null) && (translatableAttrValue.ToLower().Equals("false")))
            {
                token.SetProperty(enmTokenProperties.Translatable, (int)enmTrueFalse.EnmFalse);
            }
            if (lastTokenComment != null)
            {
                token.SetProperty(enmTokenProperties.UserComment, lastTokenComment);
                lastTokenComment = null;
            }

            // Highlight info is set only for non-empty values.
            if (!xmlTag.Equals(String.Empty))
            {
                token.SetHighlightInfo(xElement);
            }

            token.SetProperty(enmTokenProperties.Layer, (int)enmTokenLayer.EnmOriginal);

            resource.HandleToken();

            if (!IsGeneratingTarget) return;

            // The translation is read from the token's target text after HandleToken and encoded
            // with the format found when the source was decoded, so quoting, escaping, CDATA and
            // newline style follow the source element.
            var tokenTranslation = (string)token.GetProperty(enmTokenProperties.TokenText, PropSelectionType.Target);
            xElement.InnerXml = GetXmlTagText(tokenTranslation, xmlTagValueFormat);
        }

        /// <summary>
        /// Each item becomes its own token, and all items share the array's name as token ID; e.g.
        /// an array "colors" with three items yields three tokens with ID "colors", in item order.
        /// </summary>
        private void HandleStringArrayTag(CPAIResource resource, XmlElementEx xElement)
        {
            var name = xElement.GetAttribute("name");
            if (name == null) return;

            if (!xElement.HasChildNodes) return;

            // Only in target generation are non-item children and items carrying any attribute
            // removed (expected attribute count 0); when only extracting, items with attributes
            // are still read.
            if (IsGeneratingTarget)
            {
                CleanStringArrayTag(xElement);
            }

            // Only children named item are taken; text, whitespace and comment nodes are passed
            // over.
            var xElements = xElement.ChildNodes.Cast<XmlNode>().Where(x => x.Name == "item").ToList();
            var tokenId = name;

            foreach (var itemNode in xElements)
            {
                if (!(itemNode is XmlElementEx)) continue;

                var xmlTagValueFormat = XmlTagValueFormat.Normal;
                var xmlTag = GetElementText(itemNode as XmlElementEx, ref xmlTagValueFormat);
                var tokenText = GetTokenText(xmlTag, ref xmlTagValueFormat);
                
                if (xmlTagValueFormat == XmlTagValueFormat.Bad)
                {
                    Tools.WriteWarningLog(string.Format(Resources.wrnBadXmlTagValueFormat, xmlTag, ((IXmlLineInfo)(itemNode as XmlElementEx)).LineNumber));
                    continue;
                }

                var token = resource.GetToken(0, true);
                token.SetProperty(enmTokenProperties.TokenID, tokenId);
                token.SetProperty(enmTokenProperties.TokenText, tokenText);
                token.SetHighlightInfo(itemNode as XmlElementEx);
                token.SetProperty(enmTokenProperties.Layer, (int)enmTokenLayer.EnmOriginal);

                resource.HandleToken();

                if (!IsGeneratingTarget) continue;

                var tokenTranslation = (string)token.GetProperty(enmTokenProperties.TokenText, PropSelectionType.Target);
                itemNode.InnerXml = GetXmlTagText(tokenTranslation, xmlTagValueFormat);
            }
        }

        /// <summary>
        /// Emits one token per plural category from Constants.AllPluralForms, with ID
        /// name.category, e.g. "songs.one". Categories are visited in that constant's order, not
        /// file order. When only extracting, a category absent from the file still yields a token
        /// with empty text.
        /// </summary>
        private void HandlePluralsTag(CPAIResource resource, XmlElementEx xElement)
        {
            var name = xElement.GetAttribute("name");
            if (name == null) return;

            var tagId = name;

            if (!xElement.HasChildNodes) return;

            if (IsGeneratingTarget)
            {
                CleanPluralsTag(xElement);
            }

            // Only item elements whose single attribute is quantity count as plural forms; in
            // target generation CleanPluralsTag has already removed the rest.
            var pluralsNodes = xElement.ChildNodes.Cast<XmlNode>().AsQueryable()
                .Where(x => (x is XmlElementEx) &&
                            (x.Name == "item") &&
                            (x.Attributes["quantity"] != null) &&
                            (x.Attributes.Count == 1)).ToList();

            XmlElementEx lastPluralForm = null;
            foreach (var pluralForm in Constants.AllPluralForms)
            {
                // In target generation a category the target language lacks is skipped; if the
                // file has it, a warning is logged and the element is left in the document as it
                // is.
                if (IsGeneratingTarget && (!_targetPluralForms.Contains(pluralForm)))
                {
                    if (pluralsNodes.FirstOrDefault(x => x.Attributes["quantity"].Value == pluralForm) != null)
                    {
                        Tools.WriteWarningLog(string.Format(Resources.wrnIgnoredUnsupportedPluralForm, pluralForm, 0));
                    }
                    continue;
                }

                var xmlItemNode = pluralsNodes.FirstOrDefault(x => x.Attributes["quantity"].Value == pluralForm);

                if (xmlItemNode == null)
                {
                    // A missing category is built as an empty item with that quantity in a
                    // separate document, and an imported copy is inserted after the last category
                    // seen or, with none yet, as the first child. xmlItemNode keeps pointing at
                    // the detached original, not at the inserted copy.
                    if (IsGeneratingTarget)
                    {
                        // add missing plural form tag
                        xmlItemNode = XElementToXmlElement(new XElement("item", new XAttribute("quantity", pluralForm)));
                        if (lastPluralForm != null)
                        {
                            var importedNode = xElement.OwnerDocument.ImportNode(xmlItemNode, true);
                            (lastPluralForm.ParentNode as XmlElementEx).InsertAfter(importedNode, lastPluralForm);
                        }
                        else
                        {
                            var importedNode = xElement.OwnerDocument.ImportNode(xmlItemNode, true);
                            xElement.InsertBefore(importedNode, xElement.FirstChild);
                        }
                    }
                }
                else
                {
                    lastPluralForm = xmlItemNode as XmlElementEx;
                }

                var tokenId = name + "." + pluralForm;

                var xmlTag = xmlItemNode == null ? "" : xmlItemNode.InnerXml;
                if (_sourcePluralForms.Contains(pluralForm) && (xmlItemNode != null))
                {
                    xmlTag = xmlItemNode.InnerXml;
                }
                var xmlTagValueFormat = XmlTagValueFormat.Normal;
                var tokenText = GetTokenText(xmlTag, ref xmlTagValueFormat);

                if ((xmlTagValueFormat == XmlTagValueFormat.Bad) && (xmlItemNode != null))
                {
                    Tools.WriteWarningLog(string.Format(Resources.wrnBadXmlTagValueFormat, xmlItemNode.InnerXml, ((IXmlLineInfo)xmlItemNode).LineNumber));
                    continue;
                }

                var token = resource.GetToken(0, true);
                token.SetProperty(enmTokenProperties.TokenID, tokenId);
                token.SetProperty(enmTokenProperties.TokenText, tokenText);
                token.SetHighlightInfo(xmlItemNode as XmlElementEx);
                token.SetProperty(enmTokenProperties.Layer, (int)enmTokenLayer.EnmOriginal);

                resource.HandleToken();

                // The translation is written into xmlItemNode; for a category just added that is
                // the detached element, handled below.
                if (IsGeneratingTarget && (xmlItemNode != null))
                {
                    var tokenTranslation = (string)token.GetProperty(enmTokenProperties.TokenText, PropSelectionType.Target);
                    xmlItemNode.InnerXml = GetXmlTagText(tokenTranslation, xmlTagValueFormat);

                    lastPluralForm = xmlItemNode as XmlElementEx;
                    // A node built by the plain XmlDocument in XElementToXmlElement is not an
                    // XmlElementEx, so null here marks a newly added category, and its text is
                    // copied into the inserted item with the same quantity. Setting InnerText
                    // stores the decoded characters, so the DOM escapes them again on save and a
                    // CDATA wrapper from GetXmlTagText is not kept.
                    if (lastPluralForm == null)
                    {
                        var pluralChildren = xElement.ChildNodes.Cast<XmlNode>().AsQueryable().Where(x => (x is XmlElementEx) &&
                            (x.Name == "item") &&
                            (x.Attributes["quantity"] != null) &&
                            (x.Attributes["quantity"].Value == pluralForm) &&
                            (x.Attributes.Count == 1)).ToList();
                        if (pluralChildren.Count >= 1)
                            pluralChildren.First().InnerText = xmlItemNode.InnerText;
                    }


                }
            }
        }

        /// <summary>
        /// Loads the XElement into a new XmlDocument and returns its root; the element belongs to
        /// that document, so callers import it before inserting it elsewhere.
        /// </summary>
        public static XmlElement XElementToXmlElement(XElement el)
        {
            XmlDocument a = new XmlDocument();
            a.Load(el.CreateReader());
            return a.DocumentElement;
        }

        /// <summary>
        /// Reverses GetTokenText for a translation using the recorded format. E.g. with Normal and
        /// OnlyEscapedNewLines, "a", a line feed, then "b &amp; c" becomes a\nb &amp;amp; c; with
        /// ContainsCData, &lt;b&gt;Hi&lt;/b&gt; becomes &lt;![CDATA[&lt;b&gt;Hi&lt;/b&gt;]]&gt;.
        /// </summary>
        private static string GetXmlTagText(string text, XmlTagValueFormat xmlTagValueFormat)
        {
            // Real line feeds are turned back into the two-character \n escape; MixedNewLines is
            // not tested here, so such a value keeps its real line feeds.
            if (((xmlTagValueFormat & XmlTagValueFormat.OnlyRealNewLines) == XmlTagValueFormat.OnlyRealNewLines) ||
                ((xmlTagValueFormat & XmlTagValueFormat.OnlyEscapedNewLines) == XmlTagValueFormat.OnlyEscapedNewLines))
            {
                text = text.Replace("\n", "\\n");
            }

            if ((xmlTagValueFormat & XmlTagValueFormat.ContainsCData) == XmlTagValueFormat.ContainsCData)
            {
                text = convertTagToCDATAEntry(text);
            }

            var numberOfMathes = 0;
            // Text holding a closing tag, longer than 10000 characters, or coming from a CDATA
            // value is wrapped in a new CDATA section and returned unescaped, with the quotes
            // inside the section when InsideQuotes is set; e.g. a</b with Normal gives
            // <![CDATA[a</b]]>. Text that already holds a CDATA section falls through to the
            // escaping below.
            if (text.Contains("</") || text.Length > 10000 || (xmlTagValueFormat & XmlTagValueFormat.ContainsCData) == XmlTagValueFormat.ContainsCData)
            {
                if (!isCDATATag(text, out numberOfMathes))
                {
                    if ((xmlTagValueFormat & XmlTagValueFormat.InsideQuotes) == XmlTagValueFormat.InsideQuotes)
                    {
                        text = "\"" + text + "\"";
                    }
                    text = CDATA_TAG_BEGIN + text + CDATA_TAG_END;
                    return text;
                }
            }

            // The same escape runs whether EscapedSigns or Normal is set, so each value is escaped
            // only once. The "&" replacement comes after "'" and before "<", which keeps "&lt;"
            // from becoming "&amp;lt;".
            if ((xmlTagValueFormat & XmlTagValueFormat.EscapedSigns) == XmlTagValueFormat.EscapedSigns)
            {
                // ">" is not replaced; XML allows it in text content.
                text = text.Replace("'", "\\'").Replace("&", "&amp;").Replace("\"", "\\\"").Replace("<", "&lt;");
            }

            if ((xmlTagValueFormat & XmlTagValueFormat.Normal) == XmlTagValueFormat.Normal &&
                (xmlTagValueFormat & XmlTagValueFormat.EscapedSigns) != XmlTagValueFormat.EscapedSigns)
            {
                text = text.Replace("'", "\\'").Replace("&", "&amp;").Replace("\"", "\\\"").Replace("<", "&lt;");
            }

            if ((xmlTagValueFormat & XmlTagValueFormat.InsideQuotes) == XmlTagValueFormat.InsideQuotes)
            {
                text = "\"" + text + "\"";
            }

            return text;
        }

        /// <summary>
        /// Removes every CDATA start and end marker anywhere in the text, not only at the ends.
        /// </summary>
        private static string removeCdataEntry(string text)
        {
            text = text.Replace(CDATA_TAG_BEGIN, "");
            text = text.Replace(CDATA_TAG_END, "");
            return text;
        }

        private static string convertTagToCDATAEntry(string text)
        {
            text = text.Replace(startTagToInsert, CDATA_TAG_BEGIN);
            text = text.Replace(endTagToInsert, CDATA_TAG_END);

            return text;
        }

        /// <summary>
        /// Success comes from the cached regex; the count comes from a second, static match with
        /// the same pattern, so callers can tell one section from several.
        /// </summary>
        private static bool isCDATATag(string tag, out int numberOfMathes)
        {
            Match m = cdataPatter.Match(tag);
            numberOfMathes = Regex.Matches(tag, cdataPatternString).Count;
            return m.Success;
        }

        /// <summary>
        /// The hex digits after the two-character prefix are parsed as a number and cast to the
        /// character with that code; four hex digits always fit in a char.
        /// </summary>
        private static string convertEscUniCharsToRealChars(string text)
        {
            text = matchEscUniChars.Replace(text, match => ((char)int.Parse(match.Value.Substring(2), NumberStyles.HexNumber)).ToString());
            return text;
        }

        private static string GetTokenText(string text, ref XmlTagValueFormat xmlTagValueFormat)
        {
            text = convertEscUniCharsToRealChars(text);

            int numberOfMathes = 0;
            // Check for the cdata tags
            if (isCDATATag(text, out numberOfMathes))
            {
                // Only a value that is exactly one CDATA section with markers at both ends counts
                // as ContainsCData and loses its markers. Text around the section, several
                // sections, or whitespace inside "<![CDATA[" (which the regex still accepts) is
                // flagged MixedCData instead, and the text is kept as is.
                if ((text.StartsWith(CDATA_TAG_BEGIN)) && (text.EndsWith(CDATA_TAG_END)) && (numberOfMathes == 1))
                {
                    xmlTagValueFormat = xmlTagValueFormat | XmlTagValueFormat.ContainsCData;
                    text = removeCdataEntry(text);
                }
                else
                {
                    xmlTagValueFormat = xmlTagValueFormat | XmlTagValueFormat.MixedCData;
                }
            }

            // verify the first and last character being inside quotes
            if (((text.StartsWith("\"")) && (text.EndsWith("\""))) && (text.Length > 1))
            {
                // The length check keeps a lone quote character from being read as a quoted empty
                // string.
                text = text.Substring(1, text.Length - 2);
                xmlTagValueFormat = xmlTagValueFormat | XmlTagValueFormat.InsideQuotes;
            }

            if (text.ContainsUnescapedApostrophe() && xmlTagValueFormat != XmlTagValueFormat.InsideQuotes)
            {
                xmlTagValueFormat = xmlTagValueFormat | XmlTagValueFormat.Bad;
            }

            // get rid of the escaped sequences
            if ((text.Contains("\\'")) || (text.Contains("&amp;")) || (text.Contains("\\\"")) || (text.Contains("&gt;")) || (text.Contains("&lt;")))
            {
                // Undoes \', &amp;, \", &gt; and &lt; and flags EscapedSigns; since &amp; is
                // replaced before &lt;, a source "&amp;lt;" ends as a single "<".
                text = text.Replace("\\'", "'").Replace("&amp;", "&").Replace("\\\"", "\"").Replace("&gt;", ">").Replace("&lt;", "<");
                xmlTagValueFormat = xmlTagValueFormat | XmlTagValueFormat.EscapedSigns;
            }
            // Without a \n escape the newline format is not examined, so real line feeds alone add
            // no newline bit.
            if (!text.Contains("\\n"))
            {
                return text;
            }

            var newLineFormatValue = getNewLineFormat(ref text);
            xmlTagValueFormat = xmlTagValueFormat | newLineFormatValue;

            return text;
        }

        /// <summary>
        /// Classifies the newline style and normalises the text: every \r is removed, and when only
        /// escaped \n sequences occur they become real line feeds. Called from GetTokenText the
        /// text always contains an escaped \n, so the result there is MixedNewLines when real line
        /// feeds also occur, otherwise OnlyEscapedNewLines. The chosen value replaces the starting
        /// Normal; the caller ORs it into its own format.
        /// </summary>
        private static XmlTagValueFormat getNewLineFormat(ref string text)
        {
            var xmlTagValueFormat = XmlTagValueFormat.Normal;
            // figure out the newlines formatting            
            var containsEscapedNewlines = false;
            var containsRealLineFeeds = false;

            if (text.Contains("\n"))
            {
                containsRealLineFeeds = true;
            }
            if (text.Contains("\\n"))
            {
                containsEscapedNewlines = true;
            }
            // remove \r (\r\n)
            if (text.Contains("\r"))
            {
                text = text.Replace("\r", "");
            }
            if (containsEscapedNewlines && containsRealLineFeeds)
            {
                // MixedNewLines leaves both styles in the text unchanged.
                xmlTagValueFormat = XmlTagValueFormat.MixedNewLines;
            }
            else if (containsRealLineFeeds)
            {
                xmlTagValueFormat = XmlTagValueFormat.OnlyRealNewLines;
            }
            else if (containsEscapedNewlines)
            {
                text = text.Replace("\\n", "\n");
                xmlTagValueFormat = XmlTagValueFormat.OnlyEscapedNewLines;
            }
            return xmlTagValueFormat;
        }

        /// <summary>
        /// Keeps only string, string-array and plurals elements under the root, then drops any of
        /// those without a name attribute; non-element nodes such as comments and whitespace stay.
        /// Each removal is logged as a warning.
        /// </summary>
        private static void CleanXmlRoot(XmlDocumentEx xDocument)
        {
            List<String> childTagNamesToExcept = new List<string>();
            childTagNamesToExcept.Add("string");
            childTagNamesToExcept.Add("string-array");
            childTagNamesToExcept.Add("plurals");

            RemoveChildrenExceptTags(xDocument.DocumentElement, childTagNamesToExcept);
            RemoveChildrenWithoutAttribute(xDocument.DocumentElement, "name");
        }

        /// <summary>
        /// Keeps only item elements with exactly one attribute, then drops those whose quantity is
        /// not a known plural category, then those with no quantity; e.g. &lt;item quantity="one"
        /// extra="x"&gt; and &lt;item quantity="lots"&gt; are both removed.
        /// </summary>
        private static void CleanPluralsTag(XmlElementEx xElement)
        {
            RemoveChildrenBadTagNames(xElement, "item", 1);
            RemoveChildrenExceptAttributes(xElement, "quantity", Constants.AllPluralForms);
            RemoveChildrenWithoutAttribute(xElement, "quantity");
        }

        /// <summary>
        /// Array items must carry no attributes; other element children are removed too.
        /// </summary>
        private static void CleanStringArrayTag(XmlElementEx xElement)
        {
            RemoveChildrenBadTagNames(xElement, "item", 0);
        }

        /// <summary>
        /// Removes element children whose name differs from goodName, when one is given, or whose
        /// attribute count differs from nrAttributes, logging the reason. Matches are copied to a
        /// list first because ChildNodes is a live list that removal would change during
        /// enumeration.
        /// </summary>
        private static void RemoveChildrenBadTagNames(XmlNode xElement, string goodName, int nrAttributes = 1)
        {
            foreach (var badeElem in xElement.ChildNodes.Cast<XmlNode>().Where(elem =>
            {
                if (!(elem is XmlElementEx)) return false;
                if ((goodName != null) && (elem.Name != goodName))
                {
                    Tools.WriteWarningLog(String.Format(Resources.wrnBadTagName, elem.ToString(), goodName));
                    return true;
                }
                if ((elem.Attributes != null) && (elem.Attributes.Count != nrAttributes))
                {
                    Tools.WriteWarningLog(String.Format(Resources.wrnWrongNumberAttributes, elem.ToString(), nrAttributes));
                    return true;
                }
                return false;
            }).ToList())
            {
                xElement.RemoveChild(badeElem);
            }
        }

        /// <summary>
        /// Removes element children whose attrName value is not in allowedValues; children without
        /// that attribute are left for RemoveChildrenWithoutAttribute.
        /// </summary>
        private static void RemoveChildrenExceptAttributes(XmlNode xElement, string attrName, ICollection<string> allowedValues)
        {
            foreach (var badeElem in xElement.ChildNodes.Cast<XmlNode>().Where(elem =>
            {
                if (!(elem is XmlElementEx)) return false;
                var xAttr = (elem as XmlElementEx).Attributes[attrName];
                var bad = (xAttr != null) && (!allowedValues.Contains(xAttr.Value));
                if (bad)
                {
                    Tools.WriteWarningLog(String.Format(Resources.wrnBadAttributeName, xAttr.Value, attrName, String.Join(", ", allowedValues)));
                }
                return bad;
            }).ToList())
            {
                xElement.RemoveChild(badeElem);
            }
        }

        /// <summary>
        /// Removes element children lacking attrName, logging each one; non-element nodes are kept.
        /// </summary>
        private static void RemoveChildrenWithoutAttribute(XmlNode xElement, string attrName)
        {
            foreach (var badeElem in xElement.ChildNodes.Cast<XmlNode>().Where(elem =>
            {
                XmlAttribute xAttr = null;
                if (!(elem is XmlElementEx)) return false;
                if (elem.Attributes != null)
                {
                    xAttr = elem.Attributes[attrName];
                }
                var bad = xAttr == null;
                if (xAttr == null)
                {
                    Tools.WriteWarningLog(String.Format(Resources.wrnAttributeMissing, elem.ToString(), attrName));
                }
                return bad;
            }).ToList())
            {
                xElement.RemoveChild(badeElem);
            }
        }

        /// <summary>
        /// Removes element children whose local name is not listed; a null node is ignored and only
        /// element nodes are tested.
        /// </summary>
        private static void RemoveChildrenExceptTags(XmlNode xElement, ICollection<string> exceptedElementTagNames)
        {
            if (xElement == null) return;

            var badNodes = xElement.ChildNodes.Cast<XmlNode>().Where(node =>
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    var xElem = node as XmlElementEx;
                    if ((xElem != null) && (!exceptedElementTagNames.Contains(xElem.LocalName)))
                    {
                        Tools.WriteWarningLog(string.Format(Resources.wrnUnexpectedTagName, xElem.ToString(), String.Join(", ", exceptedElementTagNames)));
                        return true;
                    }
                }
                return false;
            }).ToList();

            foreach (XmlNode badElem in badNodes)
            {
                xElement.RemoveChild(badElem);
            }
        }

        /// <summary>
        /// Rewrites filename in place with translations taken from the resource's string list,
        /// matching tokens by ID, instead of producing tokens. It always cleans the root first, and
        /// its element handlers throw unless the parser was built for target generation. A null
        /// resource returns before the file is loaded.
        /// </summary>
        internal void DummyfyFile(string filename, CPAIResource resource)
        {
            _sourceFile = filename;

            if (resource == null) return;

            if (!IsSourceFileOk)
            {
                throw new FileCheckFailedException();
            }

            CleanXmlRoot(_xDocument);

            string lastTokenComment = null;

            foreach (var xNode in _xDocument.DocumentElement.ChildNodes)
            {
                if (xNode is XmlElementEx)
                {
                    XmlElementEx xElement = xNode as XmlElementEx;
                    switch (xElement.LocalName)
                    {
                        case "string":
                            HandleStringTagDummy(resource, xElement, ref lastTokenComment);
                            break;
                        case "string-array":
                            HandleStringArrayTagDummy(resource, xElement);
                            break;
                        case "plurals":
                            HandlePluralsTagDummy(resource, xElement);
                            break;
                        default:
                            break;
                    }
                }

                if (xNode is XmlComment)
                {
                    XmlComment xComment = xNode as XmlComment;
                    if (xComment != null)
                    {
                        lastTokenComment = xComment.Value;
                    }
                }
            }

            // The cleaned and translated document overwrites the file it was loaded from.
            _xDocument.Save(filename);
        }

        /// <summary>
        /// Decodes the value as HandleStringTag does, but looks the text up by name in the
        /// resource's string list; a name not found there gives an empty string, which is still
        /// written into the element.
        /// </summary>
        private void HandleStringTagDummy(CPAIResource resource, XmlElementEx xElement, ref string lastTokenComment)
        {
            if (!IsGeneratingTarget) throw new System.Exception("HandleStringTagDummy should be called only for generating dummy target");

            var name = xElement.GetAttribute("name");
            if (name == null) return;

            var xmlTagValueFormat = XmlTagValueFormat.Normal;
            var tokenId = name;
            var xmlTag = GetElementText(xElement, ref xmlTagValueFormat);
            var tokenText = GetTokenText(xmlTag, ref xmlTagValueFormat);

            if (xmlTagValueFormat == XmlTagValueFormat.Bad)
            {
                Tools.WriteWarningLog(string.Format(Resources.wrnBadXmlTagValueFormat, xmlTag, ((IXmlLineInfo)xElement).LineNumber));
                return;
            }

            string tokenTranslation = GetTokenTranslation(tokenId, resource.GetStringList());
            xElement.InnerXml = GetXmlTagText(tokenTranslation, xmlTagValueFormat);
        }

        /// <summary>
        /// Every item is looked up with the array's name, and GetTokenTranslation returns the first
        /// token with that ID, so all items of an array receive the same text.
        /// </summary>
        private void HandleStringArrayTagDummy(CPAIResource resource, XmlElementEx xElement)
        {
            if (!IsGeneratingTarget) throw new System.Exception("HandleStringArrayTagDummy should be called only for generating dummy target");

            var name = xElement.GetAttribute("name");
            if (name == null) return;

            if (!xElement.HasChildNodes) return;

            CleanStringArrayTag(xElement);

            var xElements = xElement.ChildNodes.Cast<XmlNode>().Where(x => x.Name == "item").ToList();
            var tokenId = name;

            foreach (var itemNode in xElements)
            {
                if (!(itemNode is XmlElementEx)) continue;

                var xmlTagValueFormat = XmlTagValueFormat.Normal;
                var xmlTag = GetElementText(itemNode as XmlElementEx, ref xmlTagValueFormat);
                var tokenText = GetTokenText(xmlTag, ref xmlTagValueFormat);
                
                if (xmlTagValueFormat == XmlTagValueFormat.Bad)
                {
                    Tools.WriteWarningLog(string.Format(Resources.wrnBadXmlTagValueFormat, xmlTag, ((IXmlLineInfo)(itemNode as XmlElementEx)).LineNumber));
                    continue;
                }
                string tokenTranslation = GetTokenTranslation(tokenId, resource.GetStringList());
                itemNode.InnerXml = GetXmlTagText(tokenTranslation, xmlTagValueFormat);
            }
        }

        /// <summary>
        /// Follows HandlePluralsTag in target mode: categories the target lacks are skipped,
        /// missing ones are inserted, and each category's text comes from the string list under ID
        /// name.category.
        /// </summary>
        private void HandlePluralsTagDummy(CPAIResource resource, XmlElementEx xElement)
        {
            if (!IsGeneratingTarget) throw new System.Exception("HandlePluralsTagDummy should be called only for generating dummy target");

            var name = xElement.GetAttribute("name");
            if (name == null) return;
            var tagId = name;

            if (!xElement.HasChildNodes) return;

            CleanPluralsTag(xElement);

            var pluralsNodes = xElement.ChildNodes.Cast<XmlNode>().AsQueryable()
                .Where(x => (x is XmlElementEx) &&
                            (x.Name == "item") &&
                            (x.Attributes["quantity"] != null) &&
                            (x.Attributes.Count == 1)).ToList();

            XmlElementEx lastPluralForm = null;
            foreach (var pluralForm in Constants.AllPluralForms)
            {
                if (!_targetPluralForms.Contains(pluralForm))
                {
                    if (pluralsNodes.FirstOrDefault(x => x.Attributes["quantity"].Value == pluralForm) != null)
                    {
                        Tools.WriteWarningLog(string.Format(Resources.wrnIgnoredUnsupportedPluralForm, pluralForm, 0));
                    }
                    continue;
                }

                var xmlItemNode = pluralsNodes.FirstOrDefault(x => x.Attributes["quantity"].Value == pluralForm);

                if (xmlItemNode == null)
                {
                    // add missing plural form tag
                    xmlItemNode = XElementToXmlElement(new XElement("item", new XAttribute("quantity", pluralForm)));
                    // The imported copy is what gets inserted; xmlItemNode stays the detached
                    // original, and the text written into it is copied across below.
                    var importedNode = xElement.OwnerDocument.ImportNode(xmlItemNode, true);
                    if (lastPluralForm != null)
                    {
                        (lastPluralForm.ParentNode as XmlElementEx).InsertAfter(importedNode, lastPluralForm);
                    }
                    else
                    {
                        xElement.InsertBefore(importedNode, xElement.FirstChild);
                    }
                }
                else
                {
                    lastPluralForm = xmlItemNode as XmlElementEx;
                }

                var tokenId = name + "." + pluralForm;

                var xmlTag = xmlItemNode == null ? "" : xmlItemNode.InnerXml;
                if (_sourcePluralForms.Contains(pluralForm) && (xmlItemNode != null))
                {
                    xmlTag = xmlItemNode.InnerXml;
                }

                var xmlTagValueFormat = XmlTagValueFormat.Normal;
                var tokenText = GetTokenText(xmlTag, ref xmlTagValueFormat);
                
                if ((xmlTagValueFormat == XmlTagValueFormat.Bad) && (xmlItemNode != null))
                {
                    Tools.WriteWarningLog(string.Format(Resources.wrnBadXmlTagValueFormat, xmlItemNode.InnerXml, ((IXmlLineInfo)xmlItemNode).LineNumber));
                    continue;
                }

                // The lookup runs for an inserted category as well, so the new item receives the
                // list's text for name.category, or an empty string when that ID is absent.
                string tokenTranslation = GetTokenTranslation(tokenId, resource.GetStringList());

                if (xmlItemNode != null)
                {
                    xmlItemNode.InnerXml = GetXmlTagText(tokenTranslation, xmlTagValueFormat);

                    lastPluralForm = xmlItemNode as XmlElementEx;
                    // Null here marks the category just inserted, handled as the matching step in
                    // HandlePluralsTag.
                    if (lastPluralForm == null)
                    {
                        var pluralChildren = xElement.ChildNodes.Cast<XmlNode>().AsQueryable().Where(x => (x is XmlElementEx) &&
                            (x.Name == "item") &&
                            (x.Attributes["quantity"] != null) &&
                            (x.Attributes["quantity"].Value == pluralForm) &&
                            (x.Attributes.Count == 1)).ToList();
                        if (pluralChildren.Count >= 1)
                            pluralChildren.First().InnerText = xmlItemNode.InnerText;
                    }
                }
            }
        }

        /// <summary>
        /// Scans the list linearly and returns the text of the first token whose ID equals tokenId,
        /// or an empty string if none matches. A list whose Lang2 is 0 is read as source text, any
        /// other as target text.
        /// </summary>
        private string GetTokenTranslation(string tokenId, CPAIStringList cPAIStringList)
        {
            string tokenTranslation = "";

            bool isSourceLanguage = (cPAIStringList.GetListInfo().Lang2 == 0);

            for (int i = 0; i < cPAIStringList.GetTokenCount(); i++)
            {
                if ((cPAIStringList.GetToken(i, false).GetProperty(enmTokenProperties.TokenID) as string) == tokenId)
                {
                    tokenTranslation = cPAIStringList.GetTokenText(i, (isSourceLanguage ? TokenTextType.Source : TokenTextType.Target));
                    break;
                }
            }
            return tokenTranslation;
        }

        #endregion

    }
}
