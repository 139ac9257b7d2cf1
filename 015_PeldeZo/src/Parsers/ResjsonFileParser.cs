/*
 * Turns a resjson file into host resources and, when building a target, writes the translated file
 * back. ParseFile reads the text once through OriginalText and checks it through
 * IsFileStructureOk, which strips comments, masks escapes and fills _dict and _jdom.
 * PopulateDictionaries then sorts _dict by key into strings, comments and sources. Each string
 * becomes one token, or one token per plural form when its value parses as a JSON object, and
 * during target generation every translation goes back into _dict. The target text is then built,
 * either by serializing _dict or by splicing values into the original text line by line, and moved
 * onto the target path.
 */
using PeldeZo.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PassLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PeldeZo.Parsers
{
    internal class ResjsonFileParser : FileParser
    {
        /// <summary>
        /// These three are filled by PopulateDictionaries: plain strings, "_key.comment" entries
        /// and "_key.source" entries, the last two stored under the bare key.
        /// </summary>
        private Dictionary<string, string> _stringsDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _commentsDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _sourcesDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Static, so every instance shares them; each ParseFile past the scan step sets them from
        /// the custom file.
        /// </summary>
        private static int _sourceLanguage;
        private static int _targetLanguage;
        /// <summary>
        /// All pairs of the masked, comment-free text; during target generation it also gathers the
        /// translations.
        /// </summary>
        private Dictionary<string, string> _dict;
        /// <summary>
        /// JSON tree of the same text, used to find each key's line and column.
        /// </summary>
        private JObject _jdom;

        private bool IsGeneratingTarget => Action == Pass.AddIn.Core.enmParsingTypes.pptGetTargetFile;

        internal override System.Collections.Generic.HashSet<string> UnicodeCodesList { get; set; }

        private string _originalText;
        /// <summary>
        /// The source file is read on first use and cached; later reads return the same text.
        /// </summary>
        private string OriginalText
        {
            get
            {
                if (_originalText != null)
                {
                    return _originalText;
                }

                _originalText = File.ReadAllText(SourceFile);
                return _originalText;
            }
        }

        /// <summary>
        /// Each read repeats the whole check and reassigns UnicodeCodesList, _dict and _jdom, so it
        /// has to run before PopulateDictionaries.
        /// </summary>
        internal override bool IsFileStructureOk
        {
            get
            {
                // For pptSRCSQ every failure in this check stays silent; for other actions it is
                // logged.
                if (string.IsNullOrWhiteSpace(OriginalText))
                {
                    if (Action != Pass.AddIn.Core.enmParsingTypes.pptSRCSQ)
                        Tools.WriteErrorLog(string.Format(Resources.Strings.errOnlyWhitespaceChars, SourceFile));
                    return false;
                }

                var rules = new Uncommenter(UncommentType.Replace);
                var contentWithCommentsStripped = rules.Process(OriginalText, false);

                // Unicode escapes, unescaped apostrophes and unescaped solidi are swapped for
                // marker forms before parsing; the codes found are kept in UnicodeCodesList so the
                // token handlers can restore them.
                Extensions.UnicodeToBarred(ref contentWithCommentsStripped, out var unicodeCodes);
                UnicodeCodesList = unicodeCodes;
                Extensions.UnescapedApostropheToBracketted(ref contentWithCommentsStripped);
                Extensions.UnescapedSolidusToBracketted(ref contentWithCommentsStripped);

                try
                {
                    // _dict and _jdom come from the same text, so positions found in _jdom match
                    // keys in _dict.
                    JsonOperations.Parse(contentWithCommentsStripped, out _dict);
                    _jdom = JObject.Parse(contentWithCommentsStripped);
                }
                catch (Newtonsoft.Json.JsonReaderException e)
                {
                    if (Action != Pass.AddIn.Core.enmParsingTypes.pptSRCSQ)
                    {
                        string error = string.Format(Resources.Strings.errInvalidResjson, SourceFile);
                        string details = string.Format(Resources.Strings.msgDetails, e.Message);
                        Tools.WriteErrorLog(error);
                        Tools.WriteMessageLog(details);
                    }
                    return false;
                }
                catch (Exception e)
                {
                    if (Action != Pass.AddIn.Core.enmParsingTypes.pptSRCSQ)
                    {
                        string error = string.Format(Resources.Strings.errCannotParse, SourceFile);
                        string details = string.Format(Resources.Strings.msgDetails, e.Message);

                        Tools.WriteErrorLog(error);
                        Tools.WriteMessageLog(details);
                    }
                    return false;
                }

                // A file with no pairs fails the check, with a warning rather than an error.
                if (_dict.Count == 0)
                {
                    if (Action != Pass.AddIn.Core.enmParsingTypes.pptSRCSQ)
                    {
                        Tools.WriteWarningLog(string.Format(Resources.Strings.errNoResjsonStrings, SourceFile));
                    }
                    return false;
                }

                return true;
            }
        }

        internal override void ParseFile()
        {
            // A scan only registers the document resource and does not read the file.
            if (Action == Pass.AddIn.Core.enmParsingTypes.pptSRCSQ)
            {
                CustomFile.HandleResource("Resjson.Document", "doc");
                return;
            }

            var doc = CustomFile.HandleResource("Resjson.Document", "doc");
            doc.SetProperty(Pass.AddIn.Core.enmResourceProperties.pplImageType, "JSON Parser:JsonIcon");

            // The source locale is read with default selection and the target locale with forced
            // selection; both pick plural form lists in HandlePluralResource.
            _sourceLanguage = (int)CustomFile.GetProperty(Pass.AddIn.Core.CustFileProperty.pclSrcLocale, Pass.AddIn.Core.PropSelectionType.pstSelectDefault);
            _targetLanguage = (int)CustomFile.GetProperty(Pass.AddIn.Core.CustFileProperty.pclTargetLocale, Pass.AddIn.Core.PropSelectionType.pstSelectForce);

            if (!IsFileStructureOk)
            {
                // ParserComponent.ParseFile turns this exception into CheckFailedError.
                throw (new FileCheckFailedException());
            }

            PopulateDictionaries();

            foreach (var strkvp in _stringsDictionary)
            {
                // The escaped value, with apostrophes restored, is what TryParse sees, while the
                // locator keeps the unescaped original.
                var value = strkvp.Value ?? String.Empty;
                value = Extensions.Escape(value);
                Extensions.BrackettedToUnescapedApostrophe(ref value);
                Extensions.NormalizeApostrophes(ref value);

                var primitiveLocator = new PrimitiveLocator(strkvp.Key, strkvp.Value);

                Dictionary<string, string> pluralsList;

                // A failed TryParse or a null result gives one simple token; otherwise the value
                // is handled as a set of plural forms.
                if (!JsonOperations.TryParse(value, out pluralsList))
                {
                    HandleSimpleResource(doc, primitiveLocator);
                    continue;
                }

                if (pluralsList != null)
                {
                    HandlePluralResource(doc, primitiveLocator, pluralsList, value);
                    continue;
                }

                HandleSimpleResource(doc, primitiveLocator);
            }

            // Everything below builds the target file and runs only for pptGetTargetFile.
            if (!IsGeneratingTarget)
                return;

            string serialized;
            // Reads the option named by SourceOptionsNames.DiscardMetadata; a missing or zero
            // value takes the else branch.
            if ((CustomFile.GetProperty("DoNotWriteMetadataToTarget", Pass.AddIn.Core.PropSelectionType.pstSelectDefault)
                        != null)
                 &&
                 ((int)CustomFile.GetProperty("DoNotWriteMetadataToTarget", Pass.AddIn.Core.PropSelectionType.pstSelectDefault)
                  != 0))
            {
                // Drops every key that is not a plain string, such as "_x.comment" and
                // "_x.source", then reserializes _dict, so the original layout is not kept.
                var keysToRemove = _dict.Keys.Where(key => !_stringsDictionary.Keys.Contains(key)).ToList();
                foreach (var key in keysToRemove)
                    _dict.Remove(key);
                serialized = JsonOperations.GetSerializedString(_dict);
                Tools.WriteMessageLog(Resources.Strings.msgMetadataDiscardedResjson);
            }
            else
            {
                // The translations are spliced into the original text, which keeps its layout and
                // comments.
                serialized = GetTargetFileText();

                if (ProjectSettings.IsDiscardComments)
                {
                    // With UseResjsonComments set, comment entries are dropped and _dict is
                    // reserialized, replacing the spliced text; the Remove-mode Uncommenter then
                    // runs on the result in either case.
                    if (ProjectSettings.UseResjsonComments)
                    {
                        var itemsToRemove = new List<string>();
                        foreach (var kvp in _dict)
                        {
                            if (isResjsonComment(kvp.Key))
                            {
                                itemsToRemove.Add(kvp.Key);
                            }
                        }
                        foreach (var key in itemsToRemove)
                        {
                            _dict.Remove(key);
                        }
                        serialized = JsonOperations.GetSerializedString(_dict);
                    }
                    var itemsRemover = new Uncommenter(UncommentType.Remove);
                    serialized = itemsRemover.Process(serialized, true);
                }
            }

            // The text goes to a temp file first; an existing target is deleted because File.Move
            // fails when the destination exists.
            string tempFile = Path.GetTempFileName();
            File.AppendAllText(tempFile, serialized);
            var targetFilePath = CustomFile.GetTargetFile();

            if (File.Exists(targetFilePath))
                File.Delete(targetFilePath);

            File.Move(tempFile, targetFilePath);
        }

        enum ResjsonPairType
        {
            Normal,
            Comment,
            Source
        }

        /// <summary>
        /// Only keys that start with "_" and have their last dot after index 1 can be metadata. For
        /// example, "_title.comment" becomes key "title" of type Comment, while "title.comment" and
        /// "_title.other" stay Normal and keep their key.
        /// </summary>
        private static ResjsonPairType GetPairType(ref string key)
        {
            if (key.StartsWith("_"))
            {
                int pos = key.LastIndexOf('.');
                if (pos > 1)
                {
                    switch (key.Substring(pos))
                    {
                        case ".comment":
                            key = key.Substring(1, pos - 1);
                            return ResjsonPairType.Comment;
                        case ".source":
                            key = key.Substring(1, pos - 1);
                            return ResjsonPairType.Source;
                    }
                }
            }

            return ResjsonPairType.Normal;
        }

        /// <summary>
        /// Only plain strings get their apostrophes normalized; comments and sources are stored as
        /// read.
        /// </summary>
        private void PopulateDictionaries()
        {
            foreach (var kvp in _dict)
            {
                var actualKey = kvp.Key;
                var actualData = kvp.Value;

                switch (GetPairType(ref actualKey))
                {
                    case ResjsonPairType.Comment:
                        _commentsDictionary.Add(actualKey, actualData);
                        break;
                    case ResjsonPairType.Source:
                        _sourcesDictionary.Add(actualKey, actualData);
                        break;
                    case ResjsonPairType.Normal:

                        Extensions.NormalizeApostrophes(ref actualData);
                        _stringsDictionary.Add(actualKey, actualData);
                        break;
                }
            }
        }

        private void HandleSimpleResource(Pass.AddIn.Core.CPAIResource resource,
            PrimitiveLocator pl)
        {
            // Fills the locator's line and column from _jdom before VolatileHighlightInfo uses it
            // on the token.
            Extensions.SetLineInfo(pl, _jdom);

            var token = resource.GetToken(0, true);

            // The token text and ID undo the masking done in IsFileStructureOk, but the lookups
            // below still use the masked pl.Key.
            var txtValue = pl.TextValue;
            Extensions.BarredToUnicode(ref txtValue, UnicodeCodesList);
            Extensions.BrackettedToUnescapedSolidus(ref txtValue);
            Extensions.BrackettedToUnescapedApostrophe(ref txtValue);

            var pk = pl.Key;
            Extensions.BrackettedToUnescapedSolidus(ref pk);
            Extensions.BrackettedToUnescapedApostrophe(ref pk);

            token.SetProperty(Pass.AddIn.Core.enmTokenProperties.pplTokenID, pk);
            token.SetProperty(Pass.AddIn.Core.enmTokenProperties.pplOriginalData, txtValue);

            // The matching comment becomes the tooltip, and a matching source entry goes into a
            // custom "Source" property.
            if (_commentsDictionary.TryGetValue(pl.Key, out var comment))
            {
                Extensions.BrackettedToUnescapedSolidus(ref comment);
                Extensions.BrackettedToUnescapedApostrophe(ref comment);
                token.SetProperty(Pass.AddIn.Core.enmTokenProperties.pplToolTip, comment);
            }

            if (_sourcesDictionary.TryGetValue(pl.Key, out var source))
            {
                token.SetProperty("Source", source);
            }

            Extensions.VolatileHighlightInfo(token, pl);

            resource.HandleToken();

            // When generating, the token text read back after HandleToken is stored in _dict under
            // the masked key, with each "\n" replaced by Environment.NewLine.
            if (!IsGeneratingTarget) return;
            var translation = (string)token.GetProperty(Pass.AddIn.Core.enmTokenProperties.pplOriginalData,
                Pass.AddIn.Core.PropSelectionType.pstSelectForce);
            if (translation.Contains("\n"))
                translation = translation.Replace("\n", Environment.NewLine);

            DictionaryOperations.AddValueOrUpdateExisting(_dict, pl.Key, translation);
        }

        private void HandlePluralResource(Pass.AddIn.Core.CPAIResource resource,
            PrimitiveLocator pl, 
            Dictionary<string,string> pluralsDictionary,
            string innerJdomText)
        {
            Extensions.SetLineInfo(pl, _jdom);

            // fullList and pluralsDictionary are the same object, so the key replacements below
            // also apply to fullList.
            var fullList = pluralsDictionary;

            var key = pl.Key;
            Extensions.BrackettedToUnescapedApostrophe(ref key);
            Extensions.BrackettedToUnescapedSolidus(ref key);

            // Each pair of AcceptedPluralForms, e.g. "= 1" with "one" or "[6]" with "many", goes
            // to ReplaceAcceptedKeyWithStandard against the parsed forms.
            foreach (var keyItem in Constants.AcceptedPluralForms)
            {
                DictionaryOperations.ReplaceAcceptedKeyWithStandard(pluralsDictionary, keyItem.Key, keyItem.Value);
            }

            // The source language's forms decide which values are read; the target language's
            // forms, loaded once on first use, decide which tokens exist when generating.
            var pluralFormsList = Extensions.GetPluralisationFormsList(_sourceLanguage);

            DictionaryOperations.CheckListForKey(fullList, pluralFormsList, pl.Key);

            List<string> listOfPlurals = null;

            var currentList = new Dictionary<string, string>();

            var innerJdom = JObject.Parse(innerJdomText);

            var columnShift = 0;
            // Every form in AllPluralForms is visited; one outside the source list or missing from
            // the object gets empty text.
            foreach (var pform in Constants.AllPluralForms)
            {
                var formValue = "";
                var tokenText = formValue;

                if (IsGeneratingTarget)
                {
                    if (listOfPlurals == null)
                    {
                        listOfPlurals = Extensions.GetPluralisationFormsList(_targetLanguage);
                    }

                    // When generating, forms the target language lacks are skipped and get no
                    // token.
                    if (!listOfPlurals.Contains(pform))
                    {
                        continue;
                    }
                }

                if (pluralFormsList.Contains(pform) && pluralsDictionary.ContainsKey(pform))
                {
                    formValue = pluralsDictionary[pform];

                    tokenText = formValue;
                    Extensions.BarredToUnicode(ref tokenText, UnicodeCodesList);
                    Extensions.BrackettedToUnescapedApostrophe(ref tokenText);
                    Extensions.BrackettedToUnescapedSolidus(ref tokenText);
                }

                var token = resource.GetToken(0, true);

                token.SetProperty(Pass.AddIn.Core.enmTokenProperties.pplTokenID, key + "." + pform);
                token.SetProperty(Pass.AddIn.Core.enmTokenProperties.pplOriginalData, tokenText);

                var pLoc = new PrimitiveLocator(pform, formValue);
                // Positions inside the nested object are measured from the outer value. Each
                // earlier form that escaping lengthened lowers the base column; for example, a"b
                // escaped to a\"b is one longer, so later forms shift by 1.
                Extensions.SetLineInfo(pLoc, innerJdom, pl.StartLine, pl.StartColumn + 1 - columnShift);

                // Every form token gets the whole entry's comment as its tooltip; the source entry
                // is not attached here.
                if (_commentsDictionary.ContainsKey(pl.Key))
                {
                    token.SetProperty(Pass.AddIn.Core.enmTokenProperties.pplToolTip, _commentsDictionary[pl.Key]);
                }

                var escapedTxt = Extensions.Escape(formValue);

                if (formValue != escapedTxt)
                {
                    var shift = escapedTxt.Length - formValue.Length;
                    columnShift += shift;
                }

                Extensions.VolatileHighlightInfo(token, pLoc);

                resource.HandleToken();
                if (IsGeneratingTarget)
                {
                    var finalTxt = (string)token.GetProperty(Pass.AddIn.Core.enmTokenProperties.pplOriginalData,
                        Pass.AddIn.Core.PropSelectionType.pstSelectForce);
                    if (finalTxt.Contains("\n"))
                        finalTxt = finalTxt.Replace("\n", Environment.NewLine);
                    if (listOfPlurals != null && listOfPlurals.Contains(pform))
                    {
                        currentList.Add(pform, finalTxt);
                    }
                }
            }

            _dict[pl.Key] = DictionaryOperations.GetCustomSerializedString(currentList);
        }

        /// <summary>
        /// Splices each _dict value into two parallel copies of the file. The comment-free copy is
        /// parsed to find the key's line, and the copy with comments gets the same edit on that
        /// line. Both are rebuilt after every key, so the two must keep the same line breaks.
        /// </summary>
        private string GetTargetFileText()
        {
            var rules = new Uncommenter(UncommentType.Replace);
            var fileNoComments = rules.Process(OriginalText, false);

            var result = OriginalText;

            foreach (var kvp in _dict)
            {
                // The comment-free copy is parsed again for each key, so every lookup sees the
                // earlier edits.
                var jobj = JObject.Parse(fileNoComments);
                var key = kvp.Key;
                Extensions.BrackettedToUnescapedSolidus(ref key);
                Extensions.BrackettedToUnescapedApostrophe(ref key);
                // Only top-level keys are found; a missing key, or one without line info, is left
                // unchanged.
                var token = jobj[key];
                if (token == null) continue;
                IJsonLineInfo lineInfo = token;
                if (!lineInfo.HasLineInfo()) continue;

                var lineNumber = lineInfo.LineNumber;

                var result1 = new StringBuilder();
                var result2 = new StringBuilder();

                var strReader1 = new StringReader(fileNoComments);
                var strReader2 = new StringReader(result);
                
                var currentLine = 0;
                while (true)
                {
                    var line1 = strReader1.ReadLine();
                    var line2 = strReader2.ReadLine();

                    // Stops at the end of the shorter copy; AppendLine also ends the rebuilt text
                    // with a line break.
                    if (line1 == null || line2 == null) break;

                    currentLine++;

                    if (currentLine == lineNumber)
                    {
                        // The value is taken as the text between the last quote on the line and
                        // the unescaped quote before it. For a line "k": "old", valueEnd is 9 and
                        // valueStart is 6, so "old" is replaced.
                        var valueEnd = line1.LastIndexOf('"');
                        var valueStart = FindPreviousQuote(line1, valueEnd);
                        string finalStr = AddJSONEscapes(kvp.Value);
                        Extensions.BrackettedToUnescapedSolidus(ref finalStr);
                        Extensions.BrackettedToUnescapedApostrophe(ref finalStr);
                        InjectStringInLine(ref line1, finalStr, valueEnd, valueStart);

                        valueEnd = line2.LastIndexOf('"');
                        valueStart = FindPreviousQuote(line2, valueEnd);
                        InjectStringInLine(ref line2, finalStr, valueEnd, valueStart);
                    }

                    result1.AppendLine(line1);
                    result2.AppendLine(line2);
                }
                fileNoComments = result1.ToString();
                result = result2.ToString();
            }

            return result;
        }

        private string AddJSONEscapes(string text)
        {
            // Backslashes are doubled first so the backslashes added by the later escapes are not
            // doubled again; CRLF becomes a single \n.
            text = text.Replace(@"\", @"\\");
            text = text.Replace("\r\n", @"\n");
            text = text.Replace("\r", @"\r");
            text = text.Replace("\n", @"\n");
            text = text.Replace(@"""", @"\""");

            return text;
        }

        /// <summary>
        /// Scans left from endPos for a quote not preceded by a backslash and returns the index
        /// after it. If none is found above index 1, endPos is returned, and InjectStringInLine
        /// then makes no change.
        /// </summary>
        private int FindPreviousQuote(string str, int endPos)
        {
            for (int i = endPos - 1; i > 1; i--)
            {
                if (str[i] == '"' && str[i - 1] != '\\')
                {
                    return i+1;
                }
            }

            return endPos;
        }

        private static void InjectStringInLine(ref string line, string subString, int endAt, int startAt)
        {
            if (line == null || subString == null)
            {
                return;
            }

            // Nothing is injected unless startAt is positive and below endAt; an empty value ""
            // gives startAt equal to endAt and stays as it is.
            if (startAt <= 0 || startAt >= endAt)
            {
                return;
            }
         
            line = line.Substring(0, startAt) + subString + line.Substring(endAt);
        }

        public override void InitializeParser(string sourcefile, Pass.AddIn.Core.enmParsingTypes action,
            Pass.AddIn.Core.CPAICustomFile customFile)
        {
            base.InitializeParser(sourcefile, action, customFile);
            // Suggests the resjson target path rule, index 1 in TargetPathRule.
            CustomFile.SuggestTargetPathRule((int)TargetPathRule.ResJson); //Resjson-rule
        }
    }
}
