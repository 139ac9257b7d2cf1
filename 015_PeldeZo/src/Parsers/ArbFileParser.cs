/*
 * Reads an ARB localization file, which may wrap its JSON object in other text, checks it, and
 * hands each string entry to the host as tokens of one document resource; plural objects are split
 * into one token per plural form. ParseFile sets the order: it reads the language settings, runs
 * the IsFileStructureOk check that fills _dict, _jdom and UnicodeCodesList, splits _dict into
 * strings and descriptions with PopulateDictionaries, then calls HandleSimpleResource or
 * HandlePluralResource for each string. When a target file is being generated, those handlers
 * write translated texts back into _dict. The output is then either _dict reserialized without
 * metadata, or the original file text with only its string values replaced, written through a
 * temporary file that replaces the target.
 */
using PeldeZo.Components;
using PeldeZo.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel.Design;
using Pass.AddIn.Core;

namespace PeldeZo.Parsers
{
    internal class ArbFileParser : FileParser
    {
        /// <summary>
        /// Source and target language ids read by ParseFile; they are static, so every
        /// ArbFileParser instance shares the values set by the latest ParseFile call, and the
        /// handlers read them from here.
        /// </summary>
        private static int _sourceLanguage;
        private static int _targetLanguage;

        /// <summary>
        /// True only on the target-generation pass; on that pass the handlers write translated
        /// texts back into _dict and ParseFile writes an output file.
        /// </summary>
        private bool IsGeneratingTarget => Action == enmParsingTypes.createTargetFile;

        /// <summary>
        /// Keys of plain string entries, read-only "@@" ones included, mapped to their raw values;
        /// ParseFile walks this to create tokens, and the metadata-discarding output keeps only
        /// these keys.
        /// </summary>
        private Dictionary<string, string> _stringsDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _commentsDictionary= new Dictionary<string, string>();
        /// <summary>
        /// Parsed top-level entries of the JSON object; filled by IsFileStructureOk and later
        /// overwritten with target texts, so it is also the source of the generated file.
        /// </summary>
        private Dictionary<string, object> _dict;

        /// <summary>
        /// Codes collected while the file text was converted before parsing; they are handed back
        /// to BarredToUnicode whenever a text is given to a token.
        /// </summary>
        internal override HashSet<string> UnicodeCodesList { get; set; }

        private string OriginalText
        {
            get
            {
                // Reads the source file once and caches it for later reads, including the
                // target-text rebuild.
                if (_originalText != null) return _originalText;

                _originalText = File.ReadAllText(SourceFile);
                return _originalText;
            }
        }

        private ArbRegisterCall _arbRegisterCall;
        /// <summary>
        /// Json.NET parse of the same text as _dict; it keeps the line and column info that the
        /// handlers pass to PrimitiveLocator.SetLineInfo.
        /// </summary>
        private JObject _jdom;
        private string _originalText;

        internal override bool IsFileStructureOk
        {
            get
            {
                // Each read of this property splits and parses the file again, replacing
                // _arbRegisterCall, UnicodeCodesList, _dict and _jdom, so it must run before
                // PopulateDictionaries and the handlers.
                _arbRegisterCall = new ArbRegisterCall(OriginalText);

                if (string.IsNullOrWhiteSpace(_arbRegisterCall.JsonObj))
                {
                    // In the validity-test mode nothing is logged and only the false result is
                    // reported.
                    if (Action != enmParsingTypes.testFileValidity)
                    {
                        Tools.WriteErrorLog(string.Format(Strings.errOnlyWhitespaceChars, SourceFile));
                    }

                    return false;
                }
                
                // Only the JSON object part is parsed, after comments are handled with
                // UncommentType.Replace; GetTargetFileText repeats this step so that its line info
                // matches this parse.
                var unc = new Uncommenter(UncommentType.Replace);
                var uncommentedFileText = unc.Process(_arbRegisterCall.JsonObj, false);

                // These conversions run before parsing; the handlers later apply the matching
                // reverse calls to the keys and texts taken from _dict.
                Extensions.UnicodeToBarred(ref uncommentedFileText, out var unicodeCodesList);
                UnicodeCodesList = unicodeCodesList;

                Extensions.UnescapedApostropheToBracketted(ref uncommentedFileText);
                Extensions.UnescapedSolidusToBracketted(ref uncommentedFileText);

                try
                {
                    // Both parses use the same converted text; a JsonReaderException is reported
                    // as an invalid ARB file, and any other exception as a parse failure.
                    JsonOperations.Parse(uncommentedFileText, out _dict);
                    _jdom = JObject.Parse(uncommentedFileText);
                }
                catch (JsonReaderException jre)
                {
                    if (Action != enmParsingTypes.testFileValidity)
                    {
                        var msg1 = string.Format(Strings.errInvalidArb, SourceFile);
                        var msg2 = string.Format(Strings.msgDetails, jre.Message);
                        Tools.WriteErrorLog(msg1);
                        Tools.WriteMessageLog(msg2);
                    }
                    return false;
                }
                catch (Exception e)
                {
                    if (Action != enmParsingTypes.testFileValidity)
                    {
                        var msg1 = string.Format(Strings.errCannotParse, SourceFile);
                        var msg2 = string.Format(Strings.msgDetails, e.Message);
                        Tools.WriteErrorLog(msg1);
                        Tools.WriteMessageLog(msg2);
                    }
                    return false;
                }
                
                // An object with no top-level entries, such as "{}", is rejected with a warning
                // rather than producing an empty document.
                if (_dict.Count == 0)
                {
                    if (Action != enmParsingTypes.testFileValidity)
                    {
                        Tools.WriteWarningLog(string.Format(Strings.errNoArbStrings, SourceFile));
                    }

                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Splits the content into the JSON object between the first '{' and the last '}' and the
        /// text around it, so `register({...});` gives prefix "register(", the object, and suffix
        /// ");". For a plain file holding {"a":"b"} and a newline, the prefix is empty, the suffix
        /// is the newline, and HasPrefixAndSuffix is still true.
        /// </summary>
        private class ArbRegisterCall
        {
            internal string Prefix { get;private set; }
            internal string Suffix { get; private set; }
            internal string JsonObj { get; private set; }

            internal bool HasPrefixAndSuffix { get; private set; }

            internal ArbRegisterCall(string arbContent)
            {
                var firstBracket = arbContent.IndexOf('{');
                var lastBracket = arbContent.LastIndexOf('}');
                var prefix = firstBracket >= 0 ? arbContent.Substring(0, firstBracket) : string.Empty;
                var suffix = arbContent.Substring(lastBracket+1);

                var jsonObjLength = lastBracket - firstBracket + 1;

                // Without a '{' before a '}' the content can't be split; when either side text is
                // blank the whole content is kept as JsonObj, and IsFileStructureOk then decides
                // whether it parses.
                if (firstBracket < 0 || lastBracket < 0 || firstBracket >= lastBracket)
                {
                    //we expect a valid JSON object, which is not the case
                    if (string.IsNullOrWhiteSpace(prefix) || string.IsNullOrWhiteSpace(suffix))
                    {
                        HasPrefixAndSuffix = false;
                        JsonObj = arbContent;
                        Prefix = null;
                        Suffix = null;
                        return;
                    }
                }

                HasPrefixAndSuffix = true;
                JsonObj = arbContent.Substring(firstBracket, jsonObjLength);
                Prefix = prefix;
                Suffix = suffix;
            }
        }

        private static void FillCustomProperties(CPAIWrapperBase resource, IDictionary<string, object> dict, string key)
        {
            if (!dict.ContainsKey(key)) return;

            var o = dict[key] as JObject;

            if (o is null) return;

            foreach (var child in o.Properties())
            {
                if (child.Value.Type == JTokenType.String) SetProperty(resource, child.Name, child.Value.Value<string>());
                if (child.Value.Type == JTokenType.Object)
                {
                    var jsonProperty = JsonConvert.SerializeObject(child.Value, Formatting.Indented);
                    if (jsonProperty[0] == '{' && jsonProperty[jsonProperty.Length - 1] == '}')
                    {
                        jsonProperty = jsonProperty.Substring(1, jsonProperty.Length - 2);
                    }
                    jsonProperty = jsonProperty.Replace("\"", string.Empty).Trim();
                    SetProperty(resource, child.Name, jsonProperty);
                }
            }
        }

        /// <summary>
        /// Sets a named property on a token or a resource; other wrapper types are ignored. A
        /// "description" entry, in any letter case, is also stored as the token's resource
        /// description.
        /// </summary>
        private static void SetProperty(CPAIWrapperBase resource, string name, string value)
        {
            if (resource is CPAIToken)
            {
                ((CPAIToken)resource).SetProperty(name, value);
                if (name.Equals("description", StringComparison.InvariantCultureIgnoreCase)) ((CPAIToken)resource).SetProperty(enmTokenProperties.prpResourceDescription, value);
            }
            else if (resource is CPAIResource)
            {
                ((CPAIResource)resource).SetProperty(name, value);
            }
        }


        /// <summary>
        /// Entry kinds: Readonly for "@@" keys with string values, JObject for "@" keys holding
        /// metadata objects, Normal for other string values, and None for anything else, which is
        /// skipped.
        /// </summary>
        private enum ArbPairType { Normal, JObject, Readonly, None }
        /// <summary>
        /// Splits _dict into _stringsDictionary and _commentsDictionary. Readonly and Normal
        /// entries both become strings to translate; for a metadata object only its first non-empty
        /// "description" entry, compared ignoring case, is kept.
        /// </summary>
        private void PopulateDictionaries()
        {
            foreach (var pair in _dict)
            {
                var t = GetPairType(pair);
                switch (t)
                {
                    case ArbPairType.Readonly:
                        _stringsDictionary.Add(pair.Key, pair.Value as string);
                        break;
                    case ArbPairType.JObject:
                        foreach (var kvp in (IEnumerable<KeyValuePair<string, JToken>>)pair.Value)
                        {
                            if (kvp.Key.Equals("description", StringComparison.CurrentCultureIgnoreCase))
                            {
                                var descriptionComment = kvp.Value.Value<string>();
                                if (!string.IsNullOrEmpty(descriptionComment))
                                {
                                    _commentsDictionary.AddValueOrUpdateExisting(pair.Key.TrimStart('@'), descriptionComment);
                                    // Leaves only the inner loop; the break after it then ends
                                    // this case.
                                    break;
                                }
                            }
                        }
                        break;
                    case ArbPairType.Normal:
                        var currentVal = pair.Value as string;
                        _stringsDictionary.Add(pair.Key, currentVal);
                        break;
                }
            }
        }

        /// <summary>
        /// Checks run from the most specific prefix down, so a "@@" key holding an object counts as
        /// JObject, and a "@" key holding a string counts as Normal.
        /// </summary>
        private static ArbPairType GetPairType(KeyValuePair<string, object> pair)
        {
            if (pair.Key.StartsWith("@@") && pair.Value is string) return ArbPairType.Readonly;
            else if (pair.Key.StartsWith("@") && pair.Value is JObject) return ArbPairType.JObject;
            else if (pair.Value is string) return ArbPairType.Normal;
            return ArbPairType.None;
        }

        private void HandleSimpleResource(CPAIResource res, PrimitiveLocator pl)
        {
            pl.SetLineInfo(_jdom);
            var token = res.GetToken(0, true);

            var text = pl.TextValue;
            Extensions.BarredToUnicode(ref text, UnicodeCodesList);
            Extensions.BrackettedToUnescapedSolidus(ref text);
            Extensions.BrackettedToUnescapedApostrophe(ref text);

            var key = pl.Key;
            Extensions.BrackettedToUnescapedSolidus(ref key);
            Extensions.BrackettedToUnescapedApostrophe(ref key);

            token.SetProperty(enmTokenProperties.prpUniqueResourceIdentifier, key);
            token.SetProperty(enmTokenProperties.prpResourceText, text);
            
            if (pl.Key.StartsWith("@@"))
            {
                token.SetProperty(enmTokenProperties.prpIsHelpKeyword, 1);
                token.SetProperty(enmTokenProperties.prpIsReadOnly, 1);
            }

            // _commentsDictionary uses the raw key, so the lookup uses pl.Key and not the
            // converted key.
            if (_commentsDictionary.ContainsKey(pl.Key))
            {
                token.SetProperty(enmTokenProperties.prpResourceDescription, _commentsDictionary[pl.Key]);
            }

            if (!pl.Key.StartsWith("@"))
            {
                FillCustomProperties(token, _dict, "@" + pl.Key);
                token.VolatileHighlightInfo(pl);
            }

            res.HandleToken();
            
            if (!IsGeneratingTarget) return;

            // Only entries that still hold a string are overwritten; plural entries are rewritten
            // by HandlePluralResource.
            if (!(_dict.ContainsKey(pl.Key) && _dict[pl.Key] is string)) return;

            var mapping = AddInComponent.AllLanguageLocales;
            // The "@@locale" value is replaced with the target language's locale instead of a
            // translation: "en-US" becomes "en_US", a value without '-' such as "DE" becomes "de",
            // and a value with more than two parts such as "zh-Hans-CN" becomes "zh-hans-cn".
            if (pl.Key == "@@locale" && mapping.ContainsKey(_targetLanguage))
            {
                var value = mapping[_targetLanguage];
                if (value.Contains("-"))
                {
                    var parts = value.Split(new char[] { '-' });
                    if(parts.Length == 2)
                    {
                        value = parts[0].ToLower() + "_" + parts[1].ToUpper();
                    }
                    else
                    {
                        value = value.ToLower();
                    }
                }
                else
                {
                    value = value.ToLower();
                }
                _dict[pl.Key] = value;
                return;
            }

            // Reads back the text after the host's HandleToken and stores it for the output.
            var result = (string)token.GetProperty(enmTokenProperties.prpResourceText, PropSelectionType.updated);
            _dict[pl.Key] = result;
        }

        /// <summary>
        /// Creates one token per plural form for an entry whose value parsed as an object of
        /// strings, with identifiers "key.form". Texts come only from forms that the source
        /// language uses and that the object contains; other forms get empty text. On the target
        /// pass only forms used by the target language are handled, and their updated texts become
        /// the new value for the key.
        /// </summary>
        private void HandlePluralResource(CPAIResource res, PrimitiveLocator pl, Dictionary<string, string> pluralsDictionary, string innerJdomText)
        {
            pl.SetLineInfo(_jdom);

            // Same dictionary object as pluralsDictionary, so the key renaming in the loop below
            // shows through both names.
            var pluralisationForms = pluralsDictionary;
            var key = pl.Key;
            Extensions.BrackettedToUnescapedApostrophe(ref key);
            Extensions.BrackettedToUnescapedSolidus(ref key);
                
            //ugly hack; ideally, properties would be case-insensitive
            foreach (var acceptedPluralForm in Constants.AcceptedPluralForms)
            {
                pluralsDictionary.ReplaceAcceptedKeyWithStandard(acceptedPluralForm.Key, acceptedPluralForm.Value);
            }

            var sourceLanguageForms = Extensions.GetPluralisationFormsList(_sourceLanguage);

            pluralisationForms.CheckListForKey(sourceLanguageForms, pl.Key);

            List<string> targetLanguageForms = null;
            Dictionary<string, string> updatedPluralisationForms = new Dictionary<string, string>();
            var innerJdom = JObject.Parse(innerJdomText);
            // Running total of how much longer escaped texts are than raw ones; each later form's
            // column is moved left by this amount.
            var columnShift = 0;//quickfix for "\r" ignore
            // Walks the full form list in its fixed order, so tokens come out in that order
            // whatever the order in the file.
            foreach (var x in Constants.AllPluralForms)
            {
                var translation = "";

                var escapedTranslation = translation;
                if (IsGeneratingTarget)
                {
                    // The target form list is fetched once, on first use.
                    if (targetLanguageForms == null)
                        targetLanguageForms = Extensions.GetPluralisationFormsList(_targetLanguage);

                    if (!targetLanguageForms.Contains(x))
                    {
                        //only elements present in corresponding list are valid in target file
                        continue;
                    }
                }

                if (sourceLanguageForms.Contains(x))
                {
                    if (pluralsDictionary.ContainsKey(x))
                    {
                        translation = pluralsDictionary[x];
                        escapedTranslation = translation;
                        Extensions.BarredToUnicode(ref escapedTranslation, UnicodeCodesList);
                        Extensions.BrackettedToUnescapedApostrophe(ref escapedTranslation);
                        Extensions.BrackettedToUnescapedSolidus(ref escapedTranslation);
                    }
                }

                var token = res.GetToken(0, true);
                token.SetProperty(enmTokenProperties.prpUniqueResourceIdentifier, key + "." + x);
                token.SetProperty(enmTokenProperties.prpResourceText, escapedTranslation);

                // The locator keeps the raw translation while the token gets the converted text;
                // its position is placed relative to the parent entry's start line and column.
                var pluralValuePl = new PrimitiveLocator(x, translation);
                pluralValuePl.SetLineInfo(innerJdom, pl.StartLine, pl.StartColumn + 1 - columnShift);

                // Example: if Escape turns a 5-character text into 6 characters, columnShift grows
                // by 1 and every later form starts one column further left.
                var escaped = translation.Escape();
                if (escaped != translation)
                {
                    // quickfix for "\r"
                    var shift = escaped.Length - translation.Length;
                    columnShift += shift;
                }

                // Each form token receives the same metadata, taken from the parent's "@key"
                // object.
                if (_dict.ContainsKey("@" + pl.Key))
                {
                    FillCustomProperties(token, _dict, "@" + pl.Key);
                }

                token.VolatileHighlightInfo(pluralValuePl);
                res.HandleToken();

                if (IsGeneratingTarget)
                {
                    var translatedText = (string)token.GetProperty(enmTokenProperties.prpResourceText, PropSelectionType.updated);
                    if (targetLanguageForms != null)
                    {
                        if (targetLanguageForms.Contains(x))
                        {
                            updatedPluralisationForms.Add(x, translatedText);
                        }
                    }
                }
            }

            // Runs on every pass; outside target generation updatedPluralisationForms is empty,
            // and _dict is written out only on the target pass.
            _dict[pl.Key] = updatedPluralisationForms.GetCustomSerializedString();
        }

        /// <summary>
        /// Adds non-empty text with each non-whitespace character turned into a space, so line and
        /// column positions stay those of the original file.
        /// </summary>
        private static void AddWhiteSpaceText(string whiteSpaceText, ref string text, bool isAppend = true)
        {
            if (string.IsNullOrEmpty(whiteSpaceText)) return;
            // Example: a prefix "f(" followed by a newline becomes two spaces followed by the
            // newline.
            var blankedText = new string(whiteSpaceText.Select(c => char.IsWhiteSpace(c) ? c : ' ').ToArray());

            if (isAppend)
                text += blankedText;
            else
                text = blankedText + text;
        }
        /// <summary>
        /// Rebuilds the target from the original file text, so comments and layout stay and only
        /// the string values held in _dict change. serializedString mirrors the original with
        /// prefix and suffix blanked and is parsed to find where each value sits. Both texts get
        /// the same edit on the same line, and serializedString is parsed again for the next value
        /// because earlier edits shift columns.
        /// </summary>
        private string GetTargetFileText()
        {
            var serializedString = new Uncommenter(UncommentType.Replace).Process(_arbRegisterCall.JsonObj, false);
            if (_arbRegisterCall.HasPrefixAndSuffix)
            {
                var prefix = _arbRegisterCall.Prefix;
                var suffix = _arbRegisterCall.Suffix;
                AddWhiteSpaceText(prefix, ref serializedString, false);
                AddWhiteSpaceText(suffix, ref serializedString);
            }

            var originalText = OriginalText;
            
            // Plural entries are included because HandlePluralResource stored them as serialized
            // strings.
            foreach (var pair in _dict.Where(pair => pair.Value is string))
            {
                var dictJson = JObject.Parse(serializedString);
                var valueKey = pair.Key;
                // Keys in _dict are in their converted form while serializedString holds the
                // file's own keys, so the key is converted back before the lookup.
                Extensions.BrackettedToUnescapedSolidus(ref valueKey);
                Extensions.BrackettedToUnescapedApostrophe(ref valueKey);
                var node = dictJson[valueKey];
                if (node is null) continue;
                var lineInfo = node as IJsonLineInfo;

                if (!lineInfo.HasLineInfo()) continue;
                
                var lineNumber = lineInfo.LineNumber;
                // Length of the value as written in the file, each quote counted as backslash plus
                // quote; it is measured back from the value's end position to find the opening
                // quote.
                var textLength = node.Value<string>().Replace("\"", "\\\"").Length;

                // endOfLine is the exclusive end of the text to replace, taken from the position
                // Json.NET reported for the value.
                var endOfLine = lineInfo.LinePosition - 1;
                var startInLine = endOfLine - textLength;

                var targetBuilder = new StringBuilder();
                var targetStringReader = new StringReader(serializedString);

                var originalBuilder = new StringBuilder();
                var originalStringReader = new StringReader(originalText);

                var i = 0;
                // Walks both texts line by line together; the loop ends as soon as either runs out
                // of lines, and AppendLine writes each kept line with Environment.NewLine.
                while (true)
                {
                    var targetLine = targetStringReader.ReadLine();
                    var originalLine = originalStringReader.ReadLine();

                    if (targetLine == null || originalLine == null) break;
                    i++;

                    if (i == lineNumber)
                    {
                        var newTargetValue = EscapeTargetValue(pair.Value as string);
                        // Searches backward for the opening quote; if none is found, startIndex
                        // becomes 0 and InjectStringInLine leaves the line as it is.
                        var startIndex = targetLine.LastIndexOf('"', startInLine);
                        startIndex++;
                        InjectStringInLine(ref targetLine, newTargetValue, endOfLine, startIndex);
                        startIndex = originalLine.LastIndexOf('"', startInLine);
                        startIndex++;
                        InjectStringInLine(ref originalLine, newTargetValue, endOfLine, startIndex);
                    }

                    targetBuilder.AppendLine(targetLine);
                    originalBuilder.AppendLine(originalLine);
                }

                serializedString = targetBuilder.ToString();
                originalText = originalBuilder.ToString();
            }
            
            return originalText; 
        }

        /// <summary>
        /// Writes quotes, line feeds and carriage returns as JSON escapes, so `Say "hi"` followed
        /// by a line feed becomes `Say \"hi\"\n` with a literal backslash and n.
        /// </summary>
        private string EscapeTargetValue(string value)
        {
            value = value.Replace("\"", "\\\"");
            value = value.Replace("\n", "\\n");
            value = value.Replace("\r", "\\r");
            return value;
        }
        /// <summary>
        /// Replaces the characters from startAt up to endAt with subString, so `"k": "old",` with
        /// startAt 6 and endAt 9 becomes `"k": "new",`. The line stays as it is when it is empty,
        /// subString is null, startAt is 0 or less, or startAt is not before endAt.
        /// </summary>
        private static void InjectStringInLine(ref string line, string subString, int endAt, int startAt)
        {
            if (string.IsNullOrEmpty(line) || subString is null || startAt <= 0 || startAt >= endAt) return;
            if (subString.Contains("\r\r"))
            {
                subString = subString.Replace("\r\r", "\r");
            }
            line = line.Substring(0, startAt) + subString + line.Substring(endAt);
        }

        
        public override void InitializeParser(string sourcefile, enmParsingTypes action, CPAICustomFile customFile)
        {
            base.InitializeParser(sourcefile, action, customFile);
            // Asks the host to use its forced-folder rule when it suggests the target path.
            CustomFile.SuggestTargetPathRule((int)enmTargetFolderSuggestionRules.tfrForceFolder);
        }

        internal override void ParseFile()
        {
            // The validity test only registers the document resource; the structure check isn't
            // run on this path.
            if (Action == enmParsingTypes.testFileValidity)
            {
                CustomFile.HandleResource("Arb.Document", "doc");
                return;
            }
            var docRes = CustomFile.HandleResource("Arb.Document", "doc");
            docRes.SetProperty(enmResourceProperties.prpResourceCode, "JSON Parser:ArbIcon");
            
            // The languages must be read before the handlers run, since the handlers use these
            // static fields.
            _sourceLanguage = (int)CustomFile.GetProperty(CustFileProperty.prpSourceLanguage);
            _targetLanguage = (int)CustomFile.GetProperty(CustFileProperty.prpTargetLanguage, PropSelectionType.target);
            
            // A failed check has already logged its reason unless in validity-test mode.
            if (!IsFileStructureOk) throw new FileCheckFailedException();

            PopulateDictionaries();

            foreach (var pair in _stringsDictionary)
            {
                var value = pair.Value;

                if (value is null)
                {
                    value = string.Empty;
                }

                // The escaped value with its apostrophes converted is tried as a JSON object; text
                // that parses as string-to-string pairs is treated as plural, anything else as a
                // plain string.
                value = value.Escape();

                Extensions.BrackettedToUnescapedApostrophe(ref value);
                Extensions.NormalizeApostrophes(ref value);

                // The locator gets the raw value, not the escaped one.
                var pl = new PrimitiveLocator(pair.Key, pair.Value);
                if (!JsonOperations.TryParse(value, out Dictionary<string, string> pluralsDictionary))
                {
                    HandleSimpleResource(docRes, pl);
                    continue;
                }

                HandlePluralResource(docRes, pl, pluralsDictionary, value);
            }

            if (!IsGeneratingTarget) return;
            string outValue; 
            // When the "DoNotWriteMetadataToTarget" setting is present and non-zero, only keys
            // that were strings to translate are kept, dropping the "@" metadata objects, and the
            // file is reserialized from _dict without the original layout.
            var discardMetadataKey = CustomFile.GetProperty("DoNotWriteMetadataToTarget");
            if (discardMetadataKey != null && (int)discardMetadataKey != 0)
            {
                foreach (var key in _dict.Keys.Where(key => !_stringsDictionary.Keys.Contains(key)).ToList())
                {
                    _dict.Remove(key);
                }

                outValue = JsonOperations.GetSerializedString(_dict);
                Tools.WriteMessageLog(Strings.msgMetadataDiscardedArb);
            }
            else
            {
                //generating target file with content and structure unchanged, except of replaced original strings by target strings
                outValue = GetTargetFileText();

                if (ProjectSettings.IsDiscardComments)
                {
                    var unc = new Uncommenter(UncommentType.Remove);
                    outValue = unc.Process(outValue, true);
                }
            }

            // Output goes to a temporary file first and is then moved over the target; the
            // existing target is deleted beforehand because File.Move fails when the destination
            // exists.
            var tempFile = Path.GetTempFileName();
            File.AppendAllText(tempFile, outValue);
            
            var targetFile = CustomFile.GetTargetFile();
            if (File.Exists(targetFile))
            {
                File.Delete(targetFile);
            }
            File.Move(tempFile, targetFile);
        }

        public ArbFileParser() { }
    }
}
