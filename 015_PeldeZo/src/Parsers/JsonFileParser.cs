/*
 * Turns a JSON source file into translatable tokens and, when writing a target, back into JSON.
 * IsFileStructureOk reads the file, records its encoding, outer whitespace and comments, rewrites
 * escapes into marker forms and loads the text into _jdom. ParseFile then walks the tree through
 * HandleJToken and HandleJObject, collecting string values as JsonParserString entries and resjson
 * comment strings into a dictionary. Entries are grouped by path into resources, and each string
 * becomes a token with key, text, comment and a PrimitiveLocator position. When generating a
 * target, the same tree is edited in place with the proposed texts, pruned, serialized and moved
 * over the target file, so the structure check must run before the walk because it fills the
 * fields everything else reads.
 */
using Pass.AddIn.Core;
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using PeldeZo.Setup;

namespace PeldeZo.Parsers
{
    #region JsonFileParser
    internal partial class JsonFileParser : FileParser
    {
        /// <summary>
        /// Root of the loaded document, set by IsFileStructureOk; when generating a target its
        /// string values are replaced or removed in place and the whole tree is serialized as the
        /// output.
        /// </summary>
        private JToken _jdom = null;
        /// <summary>
        /// Resource that new tokens go into; ChangeResourcePath replaces it, and while it is null
        /// ParseFile adds no tokens for the current path.
        /// </summary>
        private CPAIResource _resource = null;
        /// <summary>
        /// Translatable strings in the order HandleJToken visits them; ParseFile recreates it empty
        /// before each walk.
        /// </summary>
        private List<JsonParserString> _jpsList = null;
        /// <summary>
        /// Comments the Uncommenter took out of the source; a token takes the first one whose
        /// LineEnd is one less than its StartLine.
        /// </summary>
        private List<Comment> _comments = null;
        /// <summary>
        /// Encoding for the output; null means no recognised byte order mark, and the output is
        /// then written with File.AppendAllText's default UTF-8 without a mark.
        /// </summary>
        private Encoding SrcEncoding = null;
        /// <summary>
        /// Resjson comment texts keyed by parent path, a backslash and the commented name, e.g.
        /// a\b\title; ParseFile looks them up with the same key form, and Add throws on a repeated
        /// key.
        /// </summary>
        private Dictionary<String, String> _ResjsonComments = new Dictionary<string, string>();
        /// <summary>
        /// Whitespace cut from the start and end of the source and put back around the serialized
        /// output, since Formatting.Indented does not produce it.
        /// </summary>
        private string FilePaddingPrefix = "", FilePaddingPostfix = "";

        /// <summary>
        /// Makes the resource for one path current, after turning the bracketted markers in the
        /// path back into plain characters.
        /// </summary>
        private void ChangeResourcePath(string path)
        {
            Extensions.BrackettedToUnescapedSolidus(ref path);
            Extensions.BrackettedToUnescapedApostrophe(ref path);
            // change resource               
            _resource = CustomFile.HandleResource("Json.Root", path, 0, 0);

            // A null result stays in _resource, so ParseFile skips the strings of this path until
            // the next path change.
            if (_resource == null)
            {
                return;
            }
            _resource.SetProperty(enmResourceProperties.Contractible, 1);
            // use icon from resource
            _resource.SetProperty(enmResourceProperties.Iconic, "JSON Parser:JsonIcon");
        }

        /// <summary>
        /// Visits only string, array and object properties, grouped in that order, each group in
        /// document order; numbers, booleans and nulls are never visited. For
        /// {"b":{},"a":"x","c":[]} the calls go a, c, b. ParseFile's later OrderBy on Path is
        /// stable, so this order survives among strings of one path.
        /// </summary>
        private void HandleJObject(JObject jObject, string parentPath)
        {
            var props = jObject.Properties();
            var stringProps = props.Where(prop => prop.Value.Type == JTokenType.String);
            var arrayProps = props.Where(prop => prop.Value.Type == JTokenType.Array);
            var objProps = props.Where(prop => prop.Value.Type == JTokenType.Object);

            // but have to do sorting - child values should appear before objects on same level
            if (stringProps.Any())
            {
                foreach (var s in stringProps)
                {
                    HandleJToken(s.Value, parentPath, s.Name);
                }
            }
            // array values come before objects
            foreach (var a in arrayProps)
            {
                HandleJToken(a.Value, parentPath, a.Name);
            }
            foreach (var o in objProps)
            {
                HandleJToken(o.Value, parentPath, o.Name);
            }
        }

        /// <summary>
        /// Recursive walk that builds a backslash-separated path for each nested object and array.
        /// Array elements take the array's name plus a one-based index: an array "items" under
        /// object "a" yields items.1, items.2 with path a\items, and a nested array at items.2
        /// yields items.2.1 under a\items\items.2. A root array gives names .1, .2 with an empty
        /// path. Strings keep parentPath, not newParentPath, so a string's path is that of its
        /// containing object or array.
        /// </summary>
        private void HandleJToken(JToken jToken, string parentPath, string tokenName)
        {
            string newParentPath;
            // top-level token has no parent, but if there are arrays then parent path extends and needs to be declared
            if (parentPath == String.Empty)
            {
                newParentPath = tokenName;
            }
            else
            {
                newParentPath = parentPath + "\\" + tokenName;
            }

            // Tokens of any other type fall through the switch and produce nothing.
            switch (jToken.Type)
            {
                // JSON - element or array
                case JTokenType.Object:
                    HandleJObject((JObject)jToken, newParentPath);
                    return;

                // JSON - array - i.e. [....] without name - so use type as name and array index (numbers start at 1)
                // this is array of JSON entries tenatively strings or another arrays; but needs to be done separately
                case JTokenType.Array:
                    var ja = (JArray)jToken;
                    for (int j = 0; j < ja.Count(); j++)
                    {
                        this.HandleJToken(ja[j], newParentPath, tokenName + "." + (j + 1));
                    }
                    return;
                case JTokenType.String:
                    // With resjson comments enabled, a property that isResjsonComment accepts is
                    // stored as a comment under the name getResjsonCommentName gives, in the same
                    // key form ParseFile builds, and is not offered for translation.
                    if (ProjectSettings.UseResjsonComments && isResjsonComment(tokenName))
                    {
                        string name = getResjsonCommentName(tokenName);
                        if (parentPath != String.Empty)
                        {
                            name = parentPath + "\\" + name;
                        }
                        _ResjsonComments.Add(name, jToken.Value<string>());
                    }
                    else
                    {
                        var jps = new JsonParserString(parentPath, tokenName, jToken);
                        _jpsList.Add(jps);
                    }
                    break;
            }
        }

        #region File checks

        /// <summary>
        /// All tree edits and file output in ParseFile depend on this being the target-writing
        /// action.
        /// </summary>
        private bool IsGeneratingTarget => Action == enmParsingTypes.etActionWritingTgtFile;

        /// <summary>
        /// Attempting to infer file encoding based on BOM.
        /// </summary>
        private void CheckSourceFileEncoding()
        {           
            // Before any read, CurrentEncoding is the UTF-8 encoding File.OpenText opens with, and
            // this value is kept when the bytes checked below start with EF BB BF or 00 00 FE FF.
            var reader = File.OpenText(SourceFile);
            SrcEncoding = reader.CurrentEncoding;
            reader.Close();
            using (FileStream fs = new FileStream(SourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // A stream that cannot seek only produces a warning; the mark is still read.
                if (!fs.CanSeek)
                {
                    Tools.WriteWarningLog(String.Format(Resources.Strings.wrnEncodingUnknown, SourceFile));
                }
                // Reads the first four bytes; a shorter file leaves the rest zero. FF FE selects
                // UTF-16 little endian, FE FF UTF-16 big endian, and any other start, including no
                // mark, sets SrcEncoding to null.
                byte[] bom = new byte[4];
                fs.Read(bom, 0, 4);
                if ((bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) || // UTF8
                    (bom[0] == 0x00 && bom[1] == 0x00 && bom[2] == 0xfe && bom[3] == 0xff)) ; // UTF32
                else if (bom[0] == 0xff && bom[1] == 0xfe) // ucs-2le, ucs-4le, and ucs-16le
                    SrcEncoding = Encoding.Unicode;
                else if (bom[0] == 0xfe && bom[1] == 0xff) // utf-16 and ucs-2
                    SrcEncoding = Encoding.BigEndianUnicode;              
                else // unknown
                    SrcEncoding = null;
            }
        }

        /// <summary>
        /// Getter with side effects: it sets SrcEncoding, the padding, _comments, UnicodeCodesList
        /// and _jdom, and returns false for whitespace-only content, unparsable JSON, or a root
        /// with no children such as {} or [] or a bare value. During the resource-type action every
        /// failure stays silent.
        /// </summary>
        internal override bool IsFileStructureOk
        {
            get
            {
                CheckSourceFileEncoding();
                string sourceContents = File.ReadAllText(SourceFile);

                // Padding is measured on the raw text, before comments are replaced, so it
                // reflects the file as stored.
                ExtractBoundingSpaces(sourceContents);

                var unc = new Uncommenter(UncommentType.Replace);
                sourceContents = unc.Process(sourceContents, false);
                _comments = unc.Comments;

                if (String.IsNullOrWhiteSpace(sourceContents))
                {
                    if (Action != enmParsingTypes.etActionGetResType)
                    {
                        Tools.WriteErrorLog(
                            String.Format(Resources.Strings.errOnlyWhitespaceChars,
                            SourceFile));
                    }

                    return false;
                }

                HashSet<string> unicodeCodes;

                // Escaped code points are put into barred form and the codes seen are kept so
                // ParseFile can turn displayed values back with BarredToUnicode.
                Extensions.UnicodeToBarred(ref sourceContents, out unicodeCodes);

                this.UnicodeCodesList = unicodeCodes;

                // These two ToBracketted conversions are matched by BrackettedTo calls on every
                // name, value, path and output text later on.
                Extensions.UnescapedApostropheToBracketted(ref sourceContents);
                Extensions.UnescapedSolidusToBracketted(ref sourceContents);

                try
                {
                    // Decimal float handling keeps fractional numbers as decimal rather than
                    // double, so they are written back without binary rounding.
                    _jdom = JToken.Load(new JsonTextReader(new StringReader(sourceContents))
                    {
                        FloatParseHandling = FloatParseHandling.Decimal
                    });
                }
                catch (JsonReaderException jre)
                {
                    if (Action != enmParsingTypes.etActionGetResType)
                    {
                        String m = String.Format(Resources.Strings.errInvalidJson, SourceFile);
                        String dm = String.Format(Resources.Strings.msgDetails, jre.Message);
                        Tools.WriteErrorLog(m);
                        Tools.WriteMessageLog(dm);
                    }

                    return false;
                }
                catch (Exception ex)
                {
                    if (Action != enmParsingTypes.etActionGetResType)
                    {
                        String m = String.Format(Resources.Strings.errCannotParse, SourceFile);
                        String dm = String.Format(Resources.Strings.msgDetails, ex.Message);
                        Tools.WriteErrorLog(m);
                        Tools.WriteMessageLog(dm);
                    }

                    return false;
                }
                // Count enumerates the root's children; a value root has none.
                if (_jdom.Count() == 0)
                {
                    if (Action != enmParsingTypes.etActionGetResType)
                    {
                        Tools.WriteWarningLog(
                            String.Format(Resources.Strings.errNoJsonStrings,
                            SourceFile));
                    }

                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Records leading and trailing runs of space, tab, CR and LF: for "\r\n{ }\n" the prefix
        /// is "\r\n" and the postfix "\n". Whitespace-only text leaves the postfix at its earlier
        /// value, but such text is rejected right after.
        /// </summary>
        private void ExtractBoundingSpaces(string jsonText)
        {
            int i = 0;
            while(i < jsonText.Length && isSpace(jsonText[i])) { i++; }
            FilePaddingPrefix = jsonText.Substring(0, i);
            i = jsonText.Length - 1;
            while (i >= 0 && isSpace(jsonText[i])) { i--; }
            if (i > 0)
            {
                FilePaddingPostfix = jsonText.Substring(i + 1);
            }
        }

        private bool isSpace(char c)
        {
            // Only these four characters count, a narrower set than String.IsNullOrWhiteSpace
            // uses.
            return c == ' ' || c == '\t' || c == '\n' || c == '\r';
        }

        internal override HashSet<string> UnicodeCodesList { get; set; }

        #endregion

        /// <summary>
        /// Serves both reading and writing: creates the root "strings" resource if none exists,
        /// checks the file, walks the tree, then handles entries ordered by Path, switching to a
        /// "&lt;path&gt;\strings" resource at each new non-empty path.
        /// </summary>
        internal override void ParseFile()
        {
            var opts = new Setup.SourceFileOptions.SourceOptions(this.CustomFile);
            // 1 unless ActivateSegmentation is false; written to every token's Disabled property.
            int segmentationFlag = (opts.ActivateSegmentation != false) ? 1 : 0;

            // The resource-type action only registers a "doc" resource and reads nothing.
            if (Action == enmParsingTypes.etActionGetResType)
            {
                CustomFile.HandleResource("Json.Root", "doc", 0, 0);
                return;
            }

            if (_resource == null)
            {
                ChangeResourcePath("strings");
            }

            // setup and do simple checks
            if (!IsFileStructureOk)
            {
                throw new FileCheckFailedException();
            }

            _jpsList = new List<JsonParserString>();
            HandleJToken(_jdom, String.Empty, String.Empty);

            var lastPath = String.Empty;

            // The empty path sorts before any other, so top-level strings land in the root
            // "strings" resource, and each later path gets its resource once.
            foreach (JsonParserString jps in _jpsList.OrderBy(jps => jps.Path))
            {
                if (jps.Path != String.Empty && jps.Path != lastPath)
                {
                    ChangeResourcePath(jps.Path + "\\strings");
                    lastPath = jps.Path;
                }

                if (_resource != null)
                {
                    var token = _resource.GetToken(0, true);
                    string v = jps.Value;

                    /*
                     * There'd be no sense in trying to restore \u encoding. 
                     * So, perhaps just try to unencode into \' and \/ using the above function. 
                     * For \u encoding, it's rather just checking whether the text is correctly encoded 
                     * (for each entry's target, surrounded by a white list of possible characters to check for).
                     */
                    Extensions.BarredToUnicode(ref v, this.UnicodeCodesList);
                    Extensions.BrackettedToUnescapedSolidus(ref v);
                    Extensions.BrackettedToUnescapedApostrophe(ref v);
                    string n = jps.Name;
                    Extensions.BrackettedToUnescapedSolidus(ref n);
                    Extensions.BrackettedToUnescapedApostrophe(ref n);

                    token.SetProperty(enmTokenProperties.KeyForThisValue, n);
                    token.SetProperty(enmTokenProperties.DisplayText, v);

                    // determine if trailing comment exists - property will become available in preview
                    if (_comments != null && _comments.Any())
                    {
                        Comment comment = _comments.FirstOrDefault(c => c.LineEnd == (jps.Locator.StartLine - 1));
                        if (comment != null && !String.IsNullOrWhiteSpace(comment.Value))
                        {
                            token.SetProperty(enmTokenProperties.Comment, comment.Value);
                        }
                    }

                    string key;

                    // Same key form HandleJToken used for _ResjsonComments; a resjson comment set
                    // here replaces one taken from _comments.
                    key = jps.Name;
                    if (lastPath != String.Empty)
                    {
                        key = lastPath + "\\" + key;
                    }

                    string rjson;
                    if (_ResjsonComments.TryGetValue(key, out rjson))
                    {
                        Extensions.BrackettedToUnescapedSolidus(ref rjson);
                        Extensions.BrackettedToUnescapedApostrophe(ref rjson);
                        token.SetProperty(
                            enmTokenProperties.Comment,
                            rjson);
                    }

                    Extensions.VolatileHighlightInfo(token, jps.Locator);
                    token.SetProperty(enmTokenProperties.Disabled, segmentationFlag);                    

                    // All properties are set before HandleToken, and the proposed text is read
                    // back only afterwards.
                    _resource.HandleToken();

                    if (IsGeneratingTarget)
                    {
                        var t = token.GetProperty(enmTokenProperties.DisplayText, PropSelectionType.PropProposed) as string;

                        // With WriteOnlyTranslated, an entry whose proposed text equals its source
                        // is dropped: the whole property for an object member, only the value for
                        // an array item. Otherwise the value becomes the proposed text.
                        if (opts.WriteOnlyTranslated && t.Equals(v))
                        {
                            if (jps.JTok.Parent.Type == JTokenType.Property)
                            {
                                jps.JTok.Parent.Remove();
                            }
                            else if (jps.JTok.Parent.Type == JTokenType.Array)
                            {
                                jps.JTok.Remove();
                            }
                        }
                        else
                        {
                            jps.JTok.Replace(t);
                        }
                    }
                }
            }
            // Reading stops here; the rest only builds the target file.
            if (!IsGeneratingTarget)
            {
                return;
            }
            if (ProjectSettings.IsDiscardComments && ProjectSettings.UseResjsonComments)
            {
                removeResjsonComments(_jdom.Root);
            }
            if (opts.WriteOnlyTranslated)
            {
                // Dropping untranslated entries can leave empty objects and arrays, which are
                // pruned here.
                removeEmptyItems(_jdom.Root);
            }
            
            // The document is re-serialized, so its inner formatting is not kept; only the outer
            // padding is restored.
            var json = JsonConvert.SerializeObject(_jdom, Formatting.Indented);
            Extensions.BrackettedToUnescapedSolidus(ref json);
            Extensions.BrackettedToUnescapedApostrophe(ref json);
            json = FilePaddingPrefix + json + FilePaddingPostfix;
            // The text goes to a temporary file first, and the old target is deleted only after it
            // is fully written, because File.Move throws when the destination exists.
            string tempFileName = Path.GetTempFileName();
            if (SrcEncoding != null)
            {
                File.AppendAllText(tempFileName, json, SrcEncoding);
            }
            else
            {
                File.AppendAllText(tempFileName, json);
            }
            string fileName = CustomFile.GetTargetFile();
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            File.Move(tempFileName, fileName);
        }

        /// <summary>
        /// Collects each empty object or array below token, reporting the owning property instead
        /// when the container is a property value, so its key goes too. Lists from deeper levels
        /// are inserted ahead of this level's own, and the root itself is never reported;
        /// non-containers return null. Nothing is removed here, since changing the tree while
        /// enumerating Children would break the loop.
        /// </summary>
        internal static List<JToken> GetEmptyItems(JToken token)
        {
            List<JToken> removeList = new List<JToken>();

            var ja = token as JContainer;
            if (ja == null)
            {
                return null;
            }
            foreach (var jt in ja.Children())
            {
                var childRemoveList = GetEmptyItems(jt);
                if (childRemoveList != null)
                {
                    removeList.InsertRange(0, childRemoveList);
                }
                if (jt.Type == JTokenType.Object || jt.Type == JTokenType.Array)
                {
                    if (((jt as JContainer)?.Count ?? -1) == 0)
                    {
                        if (jt.Parent.Type == JTokenType.Property)
                        {
                            removeList.Add(jt.Parent);
                        }
                        else
                        {
                            removeList.Add(jt);
                        }
                    }
                }
            }
            return removeList;
        }

        /// <summary>
        /// Repeats collection and removal until a pass finds nothing, since a container only
        /// becomes empty once its children are gone. For {"a":{"b":{}}} the first pass removes "b",
        /// the second "a", and the third finds nothing, leaving {}.
        /// </summary>
        protected void removeEmptyItems(JToken root)
        {
            List<JToken> jToksRemoveList;
            do
            {
                jToksRemoveList = JsonFileParser.GetEmptyItems(root);
                foreach (var jt in jToksRemoveList)
                {
                    jt.Remove();
                }
            } while (jToksRemoveList != null && jToksRemoveList.Count > 0);
        }

        public override void InitializeParser(string sourcefile, enmParsingTypes action, CPAICustomFile customFile)
        {
            base.InitializeParser(sourcefile, action, customFile);
            // Runs after base setup has set CustomFile.
            CustomFile.SuggestTargetPathRule(enmTargetPathRules.etUseSuggestedDefaultTgtPath);
        }

        /// <summary>
        /// Ties one translatable string to its own JToken, so that node can later be replaced or
        /// removed, and to its source position.
        /// </summary>
        private class JsonParserString
        {
            internal JToken JTok { get; private set; }
            internal PrimitiveLocator Locator { get; private set; }
            internal string Path { get; private set; }
            internal string Name { get; private set; }
            internal string Value { get; private set; }

            internal JsonParserString(string path, string name, JToken jtok)
            {
                Path = path;
                Name = name;
                Value = jtok.Value<string>();
                JTok = jtok;
                IJsonLineInfo lineInfo = jtok;
                Locator = lineInfo.HasLineInfo()
                    ? new PrimitiveLocator(Name, Value, lineInfo.LineNumber - 1, lineInfo.LinePosition - 2)
                    : new PrimitiveLocator(Name, Value);
            }
        }

    }
    #endregion

    #region PrimitiveLocator
    /// <summary>
    /// Position and length of a string value in the source text, counted in its escaped form.
    /// </summary>
    internal class PrimitiveLocator
    {
        internal string Key { get; private set; }
        internal string TextValue { get; set; }
        private int EndLine { get; set; }
        private int EndColumn { get; set; }

        internal PrimitiveLocator(string key, string textValue) : this(key, textValue, -1, -1)
        {
        }

        internal PrimitiveLocator(string key, string textValue, int endLine, int endColumn)
        {
            Key = key;
            TextValue = textValue;
            EndLine = endLine;
            EndColumn = endColumn;
        }

        string _escapedTextValue = null;
        /// <summary>
        /// Computed once with Extensions.Escape and cached; a null TextValue is not cached and
        /// yields null.
        /// </summary>
        private string EscapedTextValue
        {
            get
            {
                if (_escapedTextValue == null)
                {
                    if (TextValue == null)
                    {
                        return null;
                    }

                    string textValue = TextValue;
                    textValue = PeldeZo.Extensions.Escape(textValue);

                    _escapedTextValue = textValue;
                }
                return _escapedTextValue;
            }
        }

        int? _offset = null;
        /// <summary>
        /// Characters the bracketted markers in the escaped text add over the plain forms, found by
        /// converting them back and comparing lengths; cached after first use.
        /// </summary>
        private int OffSet
        {
            get
            {
                if (_offset == null)
                {
                    string escaped = EscapedTextValue;
                    int escapedLength = escaped.Length;
                    PeldeZo.Extensions.BrackettedToUnescapedApostrophe(ref escaped);
                    PeldeZo.Extensions.BrackettedToUnescapedSolidus(ref escaped);
                    int offSet = escapedLength - escaped.Length;
                    _offset = offSet;
                }
                return _offset.Value;
            }
        }

        private int EscapedLength
        {
            get
            {
                if (TextValue == null)
                {
                    return 0;
                }
                return EscapedTextValue.Length;
            }
        }

        /// <summary>
        /// Escaped length minus the marker overhead.
        /// </summary>
        internal int Length { get { return EscapedLength - OffSet; } }

        /// <summary>
        /// End column minus escaped length, so EndColumn 18 and an escaped length of 5 give 13; -1
        /// when no position is known.
        /// </summary>
        internal int StartColumn
        {
            get
            {
                if (EndColumn < 0)
                {
                    return -1;
                }
                return EndColumn - EscapedLength;
            }
        }
        /// <summary>
        /// The value is taken to sit on one line, so the start line is the end line; -1 when
        /// unknown.
        /// </summary>
        internal int StartLine { get { if (EndLine < 0) { return -1; } return EndLine; } }

        /// <summary>
        /// Changes StartLine and StartColumn, while the cached escaped text and offset stay as they
        /// are.
        /// </summary>
        internal void SetEndLine(int endLine)
        {
            EndLine = endLine;
        }

        internal void SetEndColumn(int endColumn)
        {
            EndColumn = endColumn;
        }
    }
    #endregion
}
