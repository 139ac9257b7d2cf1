// Stand-in for the host application's add-in API (Pass.AddIn.Core): the data objects (files, resources, strings,
// string lists). They hold their data in memory, so what an add-in writes through them can be read back.
using System;
using System.Collections.Generic;

namespace Pass.AddIn.Core
{
    /// <summary>Base of the host objects that carry properties.</summary>
    public class CPAIWrapperBase : MarshalByRefObject
    {
        /// <summary>A value of any kind under a property name (017: binary data, list indexes).</summary>
        public void SetProperty(string property, object value)
        {
            Properties[property] = value;
        }

        /// <summary>Property values by key: an enum member of a property enum, or a property name.</summary>
        protected readonly Dictionary<object, object> Properties = new Dictionary<object, object>();

        public object GetProperty(string property)
        {
            object value;
            return Properties.TryGetValue(property, out value) ? value : null;
        }

        public void SetProperty(string property, string value)
        {
            Properties[property] = value;
        }

        public void SetProperty(string property, int value)
        {
            Properties[property] = value;
        }

        /// <summary>Host side: the properties set by name.</summary>
        public IEnumerable<KeyValuePair<string, object>> GetNamedProperties()
        {
            foreach (KeyValuePair<object, object> property in Properties)
                if (property.Key is string)
                    yield return new KeyValuePair<string, object>((string)property.Key, property.Value);
        }
    }

    /// <summary>One string of a resource: source values, and the translation the host holds for it.</summary>
    public class CPAIToken : CPAIWrapperBase
    {
        /// <summary>A property by name is one of the string's custom properties.</summary>
        public new void SetProperty(string property, object value)
        {
            Properties[property] = value;
            CustomProperties.SetProperty(property, value);
        }

        public object GetProperty(int property, PropSelectionType selection)
        {
            return Get(property, selection);
        }

        /// <summary>Host side: the resource the string was handed to.</summary>
        public CPAIResource Resource { get; set; }

        /// <summary>Host side: the flags of the last Update (TokenUpdate/PAITokenFilter), 0 = none since.</summary>
        public uint UpdatedFlags { get; private set; }

        public CPAIResource GetResource()
        {
            return Resource;
        }

        public CPAICustomProperties GetCustomProperties()
        {
            return CustomProperties;
        }

        /// <summary>Hands the changed values to the host; the stand-in holds them already and keeps the flags.</summary>
        public void Update(uint flags)
        {
            UpdatedFlags = flags;
        }

        /// <summary>A defined property is one of the string's custom properties (017: 1 = the control's type).</summary>
        public int DefineProperty(int property, object value, PropertyFlags flags)
        {
            Properties[property] = value;
            CustomProperties.SetProperty(property, value);
            return 0;
        }

        /// <summary>The string's description: the resource's name (DSCF_CATEGORY_NAME) and the element, without
        /// accelerators or ampersands when asked.</summary>
        public string GetDescription(int flags)
        {
            string text = GetProperty(enmTokenProperties.tpcElement) as string ?? string.Empty;
            if ((flags & (int)DescriptionFlags.DSCF_NO_ACCELERATORS) != 0 && text.IndexOf('\t') >= 0)
                text = text.Substring(0, text.IndexOf('\t'));
            if ((flags & (int)DescriptionFlags.DSCF_NO_AMPERSANDS) != 0)
                text = text.Replace("&", string.Empty);
            if ((flags & (int)DescriptionFlags.DSCF_CATEGORY_NAME) != 0 && Resource != null)
                text = Resource.ID + ": " + text;
            return text;
        }

        /// <summary>Host side: the token's custom properties (attribute values).</summary>
        public CPAICustomProperties CustomProperties { get; } = new CPAICustomProperties();

        public CPAICustomProperties GetCustomProperties(PropSelectionType selection)
        {
            return CustomProperties;
        }

        readonly Dictionary<object, object> _target = new Dictionary<object, object>();

        /// <summary>Host side: set while a target file is written, so that the current text is the translation.</summary>
        public bool CurrentIsTarget { get; set; }

        /// <summary>Host side: the parser marked the string untranslatable (Translatable false): it gets no translation.</summary>
        internal bool Untranslatable => Properties.TryGetValue(enmTokenProperties.Translatable, out object value) && Equals(value, (int)enmTrueFalse.EnmFalse);

        public object GetProperty(enmTokenProperties property)
        {
            return GetProperty(property, PropSelectionType.PS_PROP_NONE);
        }

        public object GetProperty(enmTokenProperties property, PropSelectionType selection)
        {
            return Get(property, selection);
        }

        public object GetProperty(string property, PropSelectionType selection)
        {
            return Get(property, selection);
        }

        object Get(object key, PropSelectionType selection)
        {
            // The host's internal ids of the text (-2) and of the string id (-5), as 017 asks for them.
            if (key is enmTokenProperties && ((int)key == -2 || (int)key == -5))
                key = (int)key == -2 ? enmTokenProperties.tkpDefaultString : enmTokenProperties.tkpTokenStringRef;
            object value;
            if (selection == PropSelectionType.NonCached && _target.TryGetValue(key, out value))
                return value;
            bool target = selection == PropSelectionType.PROP_TARGET
                || (selection == PropSelectionType.PS_PROP_NONE && CurrentIsTarget);
            if (target && _target.TryGetValue(key, out value))
                return value;
            if (Properties.TryGetValue(key, out value))
                return value;
            // A property by name that the string lacks is null (015, 017 read that as "none").
            return key is string ? null : key is enmTokenProperties && IsText((enmTokenProperties)key) ? (object)string.Empty : 0;
        }

        static bool IsText(enmTokenProperties property)
        {
            return property == enmTokenProperties.tkpDefaultString || property == enmTokenProperties.tkpTokenStringRef
                || property == enmTokenProperties.Comment;
        }

        public int SetProperty(enmTokenProperties property, object value)
        {
            (CurrentIsTarget ? _target : Properties)[property] = value;
            return 0;
        }

        /// <summary>Host side: sets a value of the translation.</summary>
        public void SetTargetProperty(enmTokenProperties property, object value)
        {
            _target[property] = value;
        }

        public void DefineProperty(string name, object value, int flags)
        {
            SetProperty(name, value);
        }

        /// <summary>A property by its numeric id (for ids the enumeration does not name).</summary>
        public object GetProperty(int property)
        {
            return Get(property, PropSelectionType.PS_PROP_NONE);
        }

        public int SetProperty(int property, object value)
        {
            (CurrentIsTarget ? _target : Properties)[property] = value;
            return 0;
        }

        public void DefineProperty(string name, object value, PropertyFlags flags)
        {
            SetProperty(name, value);
        }

        public void SetText(string text)
        {
            SetProperty(enmTokenProperties.tkpDefaultString, text);
        }

        public string GetText()
        {
            return GetProperty(enmTokenProperties.tkpDefaultString) as string;
        }

        /// <summary>Converts the tags of a text between the host's tag formats; the stand-in keeps one format.</summary>
        public string TransformTags(string text, int fromFormat, int toFormat)
        {
            return text;
        }
    }

    /// <summary>One resource of a source file, with its strings.</summary>
    public class CPAIResource : CPAIWrapperBase
    {
        /// <summary>Host side: the sub-resources (e.g. the menus of a form).</summary>
        public List<CPAIResource> SubResources { get; } = new List<CPAIResource>();

        /// <summary>True for the resource of a translation list.</summary>
        public bool IsTranslation()
        {
            return IsTargetList;
        }

        public CPAIResource HandleSubResource(int type, string id, int lang, int flags)
        {
            CPAIResource sub = new CPAIResource(_file, type.ToString(), id, lang);
            SubResources.Add(sub);
            return sub;
        }

        /// <summary>A property by its numeric id (ids the enumerations do not name).</summary>
        public object GetProperty(int property)
        {
            return GetProperty(property.ToString());
        }

        public void SetProperty(int property, object value)
        {
            Properties[property.ToString()] = value;
        }

        readonly CPAICustomFile _file;
        CPAIToken _pending;

        public CPAIResource(CPAICustomFile file, string type, string id, int lang)
        {
            _file = file;
            Type = type;
            ID = id;
            Lang = lang;
            // What the host answers about a resource it was handed: its GUID, type (-2) and name.
            Properties[enmDefaultResourceProperties.rpcGUID] = Guid.NewGuid().ToString("B");
            Properties[enmDefaultResourceProperties.PAIResourceID] = Properties[enmDefaultResourceProperties.rpcGUID];
            Properties[(enmDefaultResourceProperties)(-2)] = type;
            Properties[enmDefaultResourceProperties.Name] = id;
            Properties[enmDefaultResourceProperties.RES_ID] = id;
            Properties[enmDefaultResourceProperties.PAI_RC_DefResName] = id;
        }

        /// <summary>Host side: the resource type, id and language the parser gave.</summary>
        public string Type { get; }
        public string ID { get; }
        public int Lang { get; }

        /// <summary>Host side: the strings handed in through HandleToken.</summary>
        public List<CPAIToken> Tokens { get; } = new List<CPAIToken>();

        public int GetTokenCount()
        {
            return Tokens.Count;
        }

        public int SetProperty(enmResourceProperties property, object value)
        {
            Properties[property] = value;
            return 0;
        }

        /// <summary>Host side: the string list the resource is shown in.</summary>
        public CPAIStringList StringList { get; set; }

        /// <summary>Host side: the project, and the string list (source and target language) of the resource; by
        /// default those of its file.</summary>
        public CPAIProject Project { get; set; }
        public CPAIListInfo ListInfo { get; set; }
        public bool IsTargetList { get; set; }

        /// <summary>Index -1 with create set starts a new string that HandleToken hands to the host.</summary>
        public CPAIToken GetToken(int index, bool create)
        {
            // While the file is being parsed, each call starts the next string, whatever its index.
            if (_file != null && !_file.Parsed)
            {
                _pending = new CPAIToken();
                return _pending;
            }
            if (index < 0)
            {
                _pending = create ? new CPAIToken() : null;
                return _pending;
            }
            return index < Tokens.Count ? Tokens[index] : null;
        }

        /// <summary>Hands the string started by GetToken(-1, true) to the host. While a target file is written the
        /// host puts the translation into it, so that the parser reads it back.</summary>
        public int HandleToken()
        {
            if (_pending == null)
                return 0;
            CPAIToken token = _pending;
            _pending = null;
            Tokens.Add(token);
            token.Resource = this;
            _file?.OnTokenHandled(this, token);
            return 0;
        }

        /// <summary>Host side: a resource of a target list starts with the properties of the source list's resource.</summary>
        internal void CopyProperties(CPAIResource source)
        {
            if (source != null)
                foreach (KeyValuePair<object, object> property in source.Properties)
                    Properties[property.Key] = property.Value;
        }

        /// <summary>Host side: the data of an internal resource.</summary>
        public CPAIResData Data { get; set; }

        public object GetProperty(string property, PropSelectionType selection)
        {
            return GetProperty(property);
        }

        public void SetProperty(string property, object value)
        {
            Properties[property] = value;
        }

        public object GetProperty(enmDefaultResourceProperties property)
        {
            if (property == enmDefaultResourceProperties.rpcTokenCount)
                return Tokens.Count;
            object value;
            return Properties.TryGetValue(property, out value) ? value : null;
        }

        /// <summary>Host side: e.g. ResType (0 = a resource of the source list).</summary>
        public void SetProperty(enmDefaultResourceProperties property, object value)
        {
            Properties[property] = value;
        }

        /// <summary>The list info of the resource (by default the file's); isTarget: whether it is a target list.</summary>
        public void GetListInfo(ref bool isTarget, ref CPAIListInfo info)
        {
            bool aborted = false;
            isTarget = IsTargetList;
            info = ListInfo ?? (_file != null ? _file.GetListInfo(ref aborted) : new CPAIListInfo());
        }

        public void Log(ATLogType type, string text)
        {
            if (_file != null)
                _file.Log(type, text);
        }

        public CPAIProject GetProject()
        {
            return Project ?? _file?.GetProject();
        }

        public CPAIResData CreateResData(byte[] data, int length, bool copy)
        {
            return new CPAIResData(data, length);
        }

        public void DestroyResData(CPAIResData data)
        {
        }

        /// <summary>An internal resource of this resource, kept with the file's resources.</summary>
        public CPAIResource HandleInternalSubResource(string type, string id, CPAIResData data)
        {
            return _file?.HandleInternalResource(type, ID + "/" + id, data);
        }

        /// <summary>The list the host shows the resource in (by default one of the file's languages).</summary>
        public CPAIStringList GetStringList()
        {
            if (StringList != null)
                return StringList;
            bool aborted = false;
            CPAIListInfo info = _file != null ? _file.GetListInfo(ref aborted) : new CPAIListInfo();
            return new CPAIStringList(info.Lang1, info.Lang2, Tokens) { CustomFile = _file, FileOptions = _file?.SourceOptions };
        }

        /// <summary>The path of the file the parser stored with the source file under the name (0 = found).</summary>
        public int GetResFile(string name, ref string path, int length)
        {
            string stored = null;
            if (_file == null || !_file.ResFiles.TryGetValue(name, out stored))
                return CPAIReturnValues.RV_NO_DATA;
            path = stored;
            return 0;
        }
    }

    /// <summary>A source file as the host hands it to a parser.</summary>
    public class CPAICustomFile : CPAIWrapperBase
    {
        readonly Dictionary<CustFileProperty, object> _fileProperties = new Dictionary<CustFileProperty, object>();

        /// <summary>Host side: the resources the parser handed in.</summary>
        public List<CPAIResource> Resources { get; } = new List<CPAIResource>();

        /// <summary>Host side: the target path rule the parser suggested (-1 = none).</summary>
        public int SuggestedTargetPathRule { get; private set; } = -1;

        /// <summary>Host side: while a target file is written, gives the translation of a string (null = none).</summary>
        public Func<CPAIResource, CPAIToken, string> Translate { get; set; }

        /// <summary>Host side: while a target file is written, the file's source list (resources as the parser read them).</summary>
        public CPAICustomFile SourceList { get; set; }

        /// <summary>Host side: the project the file belongs to.</summary>
        public CPAIProject Project { get; set; }

        public new object GetProperty(string property)
        {
            return base.GetProperty(property) ?? SourceOptions?.GetProperty(property) ?? TargetOptions?.GetProperty(property);
        }

        public CPAIProject GetProject()
        {
            return Project;
        }

        public string GetTargetFile()
        {
            return GetProperty(CustFileProperty.TargetFileName) as string;
        }

        public object GetProperty(CustFileProperty property)
        {
            return GetProperty(property, PropSelectionType.PS_PROP_NONE);
        }

        public CPAIResource HandleResource(string type, string id)
        {
            return HandleResource(type, id, 0, 0);
        }

        public void SuggestTargetPathRule(enmTargetPathRules rule)
        {
            SuggestTargetPathRule((int)rule);
        }

        public object GetProperty(CustFileProperty property, PropSelectionType selection)
        {
            object value;
            return _fileProperties.TryGetValue(property, out value) ? value : null;
        }

        /// <summary>Host side.</summary>
        public void SetFileProperty(CustFileProperty property, object value)
        {
            _fileProperties[property] = value;
        }

        /// <summary>The file's custom properties: kept with the source file options (created on first use).</summary>
        public CPAIFileOptions GetCustomProperties(PropSelectionType selection)
        {
            if (SourceOptions == null)
                SourceOptions = new CPAIFileOptions();
            return SourceOptions;
        }

        public CPAIResource HandleResource(string type, string id, int lang, int flags)
        {
            CPAIResource resource = Resources.Find(r => r.Type == type && r.ID == id);
            if (resource == null)
            {
                resource = new CPAIResource(this, type, id, lang);
                resource.CopyProperties(SourceList?.Resources.Find(r => r.Type == type && r.ID == id));
                Resources.Add(resource);
            }
            return resource;
        }

        public void SuggestTargetPathRule(int rule)
        {
            SuggestedTargetPathRule = rule;
        }

        /// <summary>Host side: the file's options, as the parser's source and target option dialogs set them.</summary>
        public CPAIFileOptions SourceOptions { get; set; }
        public CPAIFileOptions TargetOptions { get; set; }

        /// <summary>A file option: PST_TARGET reads the target options (else the source options they start from), any
        /// other selection the source options.</summary>
        public object GetProperty(string property, PropSelectionType selection)
        {
            object value = selection == PropSelectionType.PST_TARGET ? TargetOptions?.GetProperty(property) : null;
            // ptsFilePropertyFirst: the file's own (target) options come first, as for PST_TARGET.
            if (selection == PropSelectionType.ptsFilePropertyFirst)
                value = TargetOptions?.GetProperty(property);
            return value ?? SourceOptions?.GetProperty(property);
        }

        /// <summary>Host side: set once the parser has read the file; until then GetToken starts new strings.</summary>
        public bool Parsed { get; set; }

        /// <summary>Host side: the files the parser stored, by name.</summary>
        public Dictionary<string, string> ResFiles { get; } = new Dictionary<string, string>();

        /// <summary>Host side: the lines the parser logged.</summary>
        public List<KeyValuePair<ATLogType, string>> Messages { get; } = new List<KeyValuePair<ATLogType, string>>();

        public CPAIResource HandleResource(string type, string id, int lang)
        {
            return HandleResource(type, id, lang, 0);
        }

        /// <summary>Languages and code pages of the file (code pages from the file properties).</summary>
        public CPAIListInfo GetListInfo(ref bool aborted)
        {
            aborted = false;
            object lang1 = GetProperty(CustFileProperty.SourceLanguage), lang2 = GetProperty(CustFileProperty.TargetLanguage);
            object cp1 = GetProperty(CustFileProperty.SRCENCODING), cp2 = GetProperty(CustFileProperty.TARGETENCODING);
            return new CPAIListInfo
            {
                Lang1 = lang1 is int ? (int)lang1 : 0,
                Lang2 = lang2 is int ? (int)lang2 : 0,
                CodePage1 = cp1 is int ? (int)cp1 : 0,
                CodePage2 = cp2 is int ? (int)cp2 : (cp1 is int ? (int)cp1 : 0)
            };
        }

        public void StoreResFile(string name, string path)
        {
            ResFiles[name] = path;
        }

        public void Log(ATLogType type, string text)
        {
            Messages.Add(new KeyValuePair<ATLogType, string>(type, text));
            Console.Error.WriteLine("[" + type + "] " + text);
        }

        public void RemoveProperty(string property)
        {
            Properties.Remove(property);
        }

        public bool IsAborted()
        {
            return false;
        }

        public CPAIResData CreateResData(byte[] data, int length, bool copy)
        {
            return new CPAIResData(data, length);
        }

        public void DestroyResData(CPAIResData data)
        {
        }

        /// <summary>A resource whose data the host keeps (handed on to the parser of its type).</summary>
        public CPAIResource HandleInternalResource(string type, string id, CPAIResData data)
        {
            CPAIResource resource = HandleResource(type, id, 0, 0);
            resource.Data = data;
            return resource;
        }

        /// <summary>Same, with the type given by name (string) or number (int).</summary>
        public CPAIResource HandleInternalResourceG(object type, string id, CPAIResData data)
        {
            return HandleInternalResource(Convert.ToString(type), id, data);
        }

        internal void OnTokenHandled(CPAIResource resource, CPAIToken token)
        {
            if (Translate == null || token.Untranslatable)
                return;
            string translation = Translate(resource, token);
            if (translation == null)
                return;
            token.SetTargetProperty(enmTokenProperties.tkpDefaultString, translation);
            token.SetTargetProperty(enmTokenProperties.tkpETMTranslationStatus, 1);
            token.CurrentIsTarget = true;
        }
    }

    public class CPAIListInfo
    {
        public int Lang1 { get; set; }
        public int Lang2 { get; set; }
        public int CodePage1 { get; set; }
        public int CodePage2 { get; set; }
        public int ID { get; set; }
    }

    /// <summary>The strings of one source file in one target language, as the host hands them to export writers.</summary>
    public class CPAIStringList : CPAIWrapperBase
    {
        /// <summary>The list's resource of that type name and id, or null.</summary>
        public CPAIResource FindResource(string type, string id)
        {
            return Resources.Find(r => r.ID == id && string.Equals(r.Type, type, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A sub-resource of the resource, of that predefined type and name, or null.</summary>
        public CPAIResource FindResource(enmPredefinedResourceTypes type, string name, CPAIResource parent)
        {
            return parent.SubResources.Find(r => r.ID == name && r.Type == ((int)type).ToString());
        }

        /// <summary>The list's resource of that kind and id (the kind's name without the "CPAIResType" prefix), or null.</summary>
        public CPAIResource FindResource(enmResourceType type, string id)
        {
            string kind = type.ToString().Replace("CPAIResType", "");
            return Resources.Find(r => r.ID == id && string.Equals(r.Type, kind, StringComparison.OrdinalIgnoreCase));
        }

        readonly CPAIListInfo _info;
        readonly List<CPAIToken> _tokens;

        public CPAIStringList(int lang1, int lang2, List<CPAIToken> tokens)
        {
            _info = new CPAIListInfo { Lang1 = lang1, Lang2 = lang2 };
            _tokens = tokens;
        }

        public CPAIListInfo GetListInfo()
        {
            return _info;
        }

        public int GetTokenCount()
        {
            return _tokens.Count;
        }

        public CPAIToken GetToken(int index, bool readOnly)
        {
            return _tokens[index];
        }

        /// <summary>Host side: the options of the list's source file, and the file of the strings.</summary>
        public CPAIFileOptions FileOptions { get; set; }
        public CPAICustomFile CustomFile { get; set; }

        /// <summary>The file the parser stored under the name (null = none).</summary>
        public string GetResFile(CPAIAddIn addin, enmResFileStoreType type, string name)
        {
            string path = null;
            return CustomFile != null && CustomFile.ResFiles.TryGetValue(name, out path) ? path : null;
        }

        public CPAIFileOptions GetFileOptions()
        {
            return FileOptions;
        }

        /// <summary>The source text or the translation of the string at the index.</summary>
        public string GetTokenText(int index, TokenTextType type)
        {
            return _tokens[index].GetProperty(enmTokenProperties.tkpDefaultString,
                type == TokenTextType.Target ? PropSelectionType.PROP_TARGET : PropSelectionType.PROP_ORIGINAL) as string;
        }

        /// <summary>Host side: the resources of the list, with their strings.</summary>
        public List<CPAIResource> Resources { get; } = new List<CPAIResource>();

        public int GetResourceCount()
        {
            return Resources.Count;
        }

        public CPAIResource GetResource(int index)
        {
            return Resources[index];
        }

        public object GetProperty(StringListProperties property)
        {
            object value;
            return Properties.TryGetValue(property, out value) ? value : null;
        }

        /// <summary>Host side.</summary>
        public void SetProperty(StringListProperties property, object value)
        {
            Properties[property] = value;
        }
    }

    public class CPAIExportOptions
    {
        /// <summary>Host side: the strings the export takes (null = all).</summary>
        public Predicate<int> Filter { get; set; }

        public bool TokenInFilter(int index)
        {
            return Filter == null || Filter(index);
        }
    }

    public class CExpImpData
    {
        public enmMultiFileMode MultiFileMode { get; set; }
        public string Extension { get; set; }
    }

    public class CPAICustomParserData
    {
        public uint Flags { get; set; }
        public string FileExt { get; set; }
        public string FileDesc { get; set; }
    }

    public class CPAIPropertyDefinitions
    {
        /// <summary>Host side: the custom properties of the string the definitions are asked for.</summary>
        public CPAICustomProperties CustomProperties { get; set; } = new CPAICustomProperties();
        public Dictionary<int, List<KeyValuePair<string, int>>> Choices { get; } = new Dictionary<int, List<KeyValuePair<string, int>>>();

        public CPAICustomProperties GetCustomProperties()
        {
            return CustomProperties;
        }

        public void AddChoice(int index, string name, int value)
        {
            if (!Choices.ContainsKey(index))
                Choices[index] = new List<KeyValuePair<string, int>>();
            Choices[index].Add(new KeyValuePair<string, int>(name, value));
        }

        /// <summary>Host side: the definitions set, by slot.</summary>
        public Dictionary<int, PropertyTypeDefinitions> Types { get; } = new Dictionary<int, PropertyTypeDefinitions>();
        public Dictionary<int, string> Prompts { get; } = new Dictionary<int, string>();
        public Dictionary<int, int> Flags { get; } = new Dictionary<int, int>();

        public void SetType(int index, PropertyTypeDefinitions type)
        {
            Types[index] = type;
        }

        public void SetPrompt(int index, string prompt)
        {
            Prompts[index] = prompt;
        }

        public void SetFlags(int index, int flags)
        {
            Flags[index] = flags;
        }

        public void SetFlags(int index, uint flags)
        {
            Flags[index] = (int)flags;
        }
    }

    public partial class CPAIProject : CPAIWrapperBase
    {
        /// <summary>Removes the add-in's file of that name from the project, if there.</summary>
        public void DeleteResFile(CPAIAddIn addin, string name)
        {
            string target = GetResFile(addin, name);
            if (System.IO.File.Exists(target))
                System.IO.File.Delete(target);
        }

        /// <summary>Host side: the project's name, and the folder holding the files add-ins store in it.</summary>
        public string Name { get; set; }
        public string Folder { get; set; }
        /// <summary>Host side: true while the project is open in the host (false for the common-glossary side).</summary>
        public bool Attached { get; set; }

        public object GetProperty(ProjectProperties property)
        {
            object value;
            if (property == ProjectProperties.PR_PRJNAME && Name != null)
                return Name;
            return Properties.TryGetValue(property, out value) ? value : null;
        }

        public void SetProperty(ProjectProperties property, object value)
        {
            Properties[property] = value;
        }

        /// <summary>Where the project keeps the add-in's file of that name (it may not exist yet).</summary>
        public string GetResFile(CPAIAddIn addin, string name)
        {
            return System.IO.Path.Combine(Folder, addin.Name, name);
        }

        /// <summary>Copies the file into the project under the add-in's file name.</summary>
        public void StoreResFile(CPAIAddIn addin, string name, string path)
        {
            string target = GetResFile(addin, name);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
            System.IO.File.Copy(path, target, true);
        }
    }

    public class CPAITokenSelection
    {
        public CPAIToken GetToken(int index, ref int tokenIndex)
        {
            return GetToken(index, ref tokenIndex, false);
        }

        /// <summary>Host side: the selected strings with their indexes.</summary>
        public List<KeyValuePair<int, CPAIToken>> Selected { get; } = new List<KeyValuePair<int, CPAIToken>>();

        public int GetCount()
        {
            return Selected.Count;
        }

        public CPAIToken GetToken(int index, ref int tokenIndex, bool readOnly)
        {
            tokenIndex = Selected[index].Key;
            return Selected[index].Value;
        }
    }

    public class CPAICCInfo
    {
    }

    public class CPAICEInfo
    {
        public enmCustomEditorSizeMode SizeMode { get; set; }
        public enmCustomControlFlags Flags { get; set; }
    }

    public class CPAIResourceEditor
    {
        /// <summary>Host side: the project, a child window given by handle, and how often the editor was rebuilt.</summary>
        public CPAIProject Project { get; set; }
        public IntPtr ChildHandle { get; private set; }
        public int Rebuilds { get; private set; }

        public CPAIProject GetProject()
        {
            return Project;
        }

        public void SetChild(IntPtr child, bool fill)
        {
            ChildHandle = child;
        }

        /// <summary>The editor's window: the child's handle and its place.</summary>
        public void GetWindow(ref IntPtr handle, ref System.Drawing.Point location)
        {
            handle = Child != null ? Child.Handle : ChildHandle;
            location = Child != null ? Child.Location : System.Drawing.Point.Empty;
        }

        public void Rebuild()
        {
            Rebuilds++;
        }

        /// <summary>Host side: the display shown, the strings, the editor's child window and the selected string.</summary>
        public PropSelectionType Display { get; set; }
        public CPAIStringList StringList { get; set; }
        public System.Windows.Forms.Control Child { get; private set; }
        public int SelectedIndex { get; private set; } = -1;

        public PropSelectionType GetCurrentDisplay()
        {
            return Display;
        }

        public void SetChild(System.Windows.Forms.Control child, bool fill)
        {
            Child = child;
        }

        public CPAIStringList GetStringList()
        {
            return StringList;
        }

        public void Select(int index, bool select, bool scroll)
        {
            SelectedIndex = index;
        }
    }

    public class CPAIResData
    {
        byte[] _data;

        public CPAIResData(byte[] data, int length)
        {
            _data = new byte[length];
            Array.Copy(data, _data, length);
        }

        public byte[] GetMem()
        {
            return _data;
        }

        /// <summary>Writes the data to the file; a null path gets a new temporary file.</summary>
        public void WriteToFile(ref string path)
        {
            if (path == null)
                path = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllBytes(path, _data);
        }

        public void ReadFromFile(string path)
        {
            _data = System.IO.File.ReadAllBytes(path);
        }
    }

    public class CPAIResourceDisplay
    {
        public string Name { get; set; }
        public string Ident { get; set; }
        public int ID { get; set; }
        public ResourceDisplayType Type { get; set; }
        public ResourceDisplayFlags Flags { get; set; }
    }

    public class CPAITokenSegments
    {
    }

    public class CPAISpellCheckResult
    {
    }

    public class CPAISpellCheckData
    {
    }

    public class CPAITokenCheck
    {
        /// <summary>Host side: the strings handed to the host's own standard checks.</summary>
        public List<CPAIToken> StandardChecked { get; } = new List<CPAIToken>();

        public void StandardCheck(CPAIToken token, object options)
        {
            StandardChecked.Add(token);
        }

        public void ErrorOutput(CPAIToken token, string message, bool resourceEditor)
        {
            ErrorOutput(token, message);
        }

        /// <summary>Host side: the check options switched on.</summary>
        public HashSet<int> Options { get; } = new HashSet<int>();

        /// <summary>Host side: every check option on (a user who ticks every box).</summary>
        public bool AllOptions { get; set; }

        /// <summary>Host side: the errors the check reported.</summary>
        public List<KeyValuePair<CPAIToken, string>> Errors { get; } = new List<KeyValuePair<CPAIToken, string>>();

        public void GetOption(int option, ref bool value)
        {
            value = AllOptions || Options.Contains(option);
        }

        public void ErrorOutput(CPAIToken token, string message)
        {
            Errors.Add(new KeyValuePair<CPAIToken, string>(token, message));
        }
    }

    public class CPAIToolInfo
    {
        public ToolTypes Type { get; set; }
    }

    public class CPAIOptimizeLayout
    {
    }

    public class CPAITagging
    {
    }

    /// <summary>One file the host hands to an export target.</summary>
    public class CPAIExportTargetFile
    {
        /// <summary>The bundle or target file on this machine.</summary>
        public string Path { get; set; }
        public SyncBundleMode Mode { get; set; }
        /// <summary>What the export target keeps about the file (its choice of destination: a user or connection name).</summary>
        public string ExportInfo { get; set; }
        public int ExportID { get; set; }
        public int LangID { get; set; }
        public string StringListIDs { get; set; }
    }

    /// <summary>An export target's answer to the host's question which export format it takes.</summary>
    public class CPAIExportTargetData
    {
        public ExpImpFlags Flags { get; set; }
        public enmMultiFileMode MultiFileMode { get; set; }
        public string TargetInfo { get; set; }
        public string TargetName { get; set; }
    }

    public class CPAITranslations
    {
        public CPAITranslations()
        {
        }

        public CPAITranslations(int lang1, int lang2)
        {
            Lang1 = lang1;
            Lang2 = lang2;
        }

        /// <summary>Host side: the request's languages, its async cookie (0 = none), its kind, and whether the host
        /// still wants results.</summary>
        public int Lang1 { get; set; }
        public int Lang2 { get; set; }
        public int Cookie { get; set; }
        public TranslationType Type { get; set; }
        public bool Cancelled { get; set; }

        /// <summary>Host side: the translations, terms and project translations handed in.</summary>
        public List<CPAITranslation> Translations { get; } = new List<CPAITranslation>();

        /// <summary>Host side: most results the host takes (Continue turns false once reached).</summary>
        public int MaxCount { get; set; } = int.MaxValue;

        public void GetLanguages(ref int lang1, ref int lang2)
        {
            lang1 = Lang1;
            lang2 = Lang2;
        }

        public void GetAsyncCookie(ref int cookie)
        {
            cookie = Cookie;
        }

        public new TranslationType GetType()
        {
            return Type;
        }

        public uint AddTranslation(string trnstr, string srcstr, int match, string origin)
        {
            Translations.Add(new CPAITranslation { Cookie = Cookie, Translation = trnstr, Source = srcstr, Match = match, Origin = origin });
            return 0;
        }

        public uint AddTerminology(int from, int len, string srcstr, string trnstr, string origin, string definition)
        {
            Translations.Add(new CPAITranslation { Translation = trnstr, Source = srcstr, From = from, Length = len, Origin = origin, Definition = definition });
            return 0;
        }

        public uint AddProjectTranslation(int projectId, string stringId, int match)
        {
            Translations.Add(new CPAITranslation { ProjectId = projectId, StringId = stringId, Match = match });
            return 0;
        }

        public uint AddProjectTerminology(int projectId, string stringId, string srcstr, int from, int len, string definition, int match)
        {
            Translations.Add(new CPAITranslation { ProjectId = projectId, StringId = stringId, Source = srcstr, From = from, Length = len, Definition = definition, Match = match });
            return 0;
        }

        public bool Continue()
        {
            return !Cancelled && Translations.Count < MaxCount;
        }
    }

    /// <summary>A translations component's answer to which lookups it makes and in which string form.</summary>
    public class CPAITranslateData
    {
        public TranslationType Type { get; set; }
        public int TagFormatTranslate { get; set; }
        public int TagFormatConcordance { get; set; }
    }

    /// <summary>One TM or term database a translations component offers, and the lookups it is used for.</summary>
    public class CPAITransConnection
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public TranslationType Type { get; set; }
        public TranslationType ActiveTypes { get; set; }
    }

    public class CPAIExtProject
    {
    }

    /// <summary>An import of translations into the project's string lists: DefineID selects a list, whose strings
    /// the importer reads and translates.</summary>
    public class CPAIImport
    {
        CPAIStringList _list;

        /// <summary>Host side: the string lists the import may write to.</summary>
        public List<CPAIStringList> Lists { get; } = new List<CPAIStringList>();

        public int DefineID(int listId)
        {
            _list = Lists.Find(l => l.GetListInfo().ID == listId);
            return _list != null ? 0 : 1;
        }

        public int GetTokenCount()
        {
            return _list != null ? _list.GetTokenCount() : 0;
        }

        public CPAIToken GetToken(int index)
        {
            return _list.GetToken(index, false);
        }

        /// <summary>Flag 0x10000 sets the translation of the string with the item id and instance; returns the id
        /// of an alternative list to update too (0 = none).</summary>
        public int Translate(int itemId, int instance, int flags, string text, int altListId = 0)
        {
            if ((flags & 0x10000) == 0)
                return 0;
            for (int i = 0; i < GetTokenCount(); i++)
            {
                CPAIToken token = GetToken(i);
                if (token.GetProperty(enmTokenProperties.tpItemID, PropSelectionType.psFirstInstance).ToString() == itemId.ToString()
                    && token.GetProperty(enmTokenProperties.tpsTargetInstanceIdx, PropSelectionType.psFirstInstance).ToString() == instance.ToString())
                {
                    token.SetTargetProperty(enmTokenProperties.tkpDefaultString, text);
                }
            }
            return 0;
        }
    }

    /// <summary>The options of one project file, by name; the host keeps them with the file.</summary>
    public class CPAIFileOptions : CPAIWrapperBase
    {
        /// <summary>Host side: the named options held.</summary>
        public IEnumerable<KeyValuePair<string, object>> Values
        {
            get
            {
                foreach (KeyValuePair<object, object> pair in Properties)
                {
                    if (pair.Key is string)
                        yield return new KeyValuePair<string, object>((string)pair.Key, pair.Value);
                }
            }
        }

        /// <summary>Host side: the options of the source file, for target options (null = these are they); the project.</summary>
        public CPAIFileOptions SourceFileOptions { get; set; }
        public CPAIProject Project { get; set; }

        public void RemoveProperty(string property)
        {
            Properties.Remove(property);
        }

        public CPAIProject GetProject()
        {
            return Project;
        }

        public CPAIFileOptions GetSourceFileOptions()
        {
            return SourceFileOptions ?? this;
        }

        public CPAIFileOptions GetCustomProperties()
        {
            return this;
        }

        public object GetProperty(CustFileProperty property)
        {
            object value;
            return Properties.TryGetValue(property, out value) ? value : null;
        }

        /// <summary>Host side.</summary>
        public void SetFileProperty(CustFileProperty property, object value)
        {
            Properties[property] = value;
        }
    }

    /// <summary>Host side: one result handed to CPAITranslations.</summary>
    public class CPAITranslation
    {
        /// <summary>The request's async cookie (SendTranslation), or 0.</summary>
        public int Cookie { get; set; }
        public string Translation { get; set; }
        public string Source { get; set; }
        public int Match { get; set; }
        public string Origin { get; set; }
        public int From { get; set; }
        public int Length { get; set; }
        public string Definition { get; set; }
        public int ProjectId { get; set; }
        public string StringId { get; set; }
    }

    /// <summary>A glossary (or, with an empty path, the project's own translations) as the host hands it to a
    /// glossary translator; the translator reports the index state back through State and StateMessage.</summary>
    public class CPAIGlossary
    {
        public string Path { get; set; }
        public bool Enabled { get; set; }
        /// <summary>What the glossary is used for (flags: auto translation 1, fuzzy 2, concordance 4, terminology 8, blocked words 16).</summary>
        public int TransType { get; set; }
        public GlossaryContext Context { get; set; }
        public GlossaryState State { get; set; }
        public string StateMessage { get; set; }
    }
}
