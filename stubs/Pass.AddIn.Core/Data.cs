// Stand-in for the host application's add-in API (Pass.AddIn.Core): the data objects (files, resources, strings,
// string lists). They hold their data in memory, so what an add-in writes through them can be read back.
using System;
using System.Collections.Generic;

namespace Pass.AddIn.Core
{
    /// <summary>Base of the host objects that carry properties.</summary>
    public class CPAIWrapperBase : MarshalByRefObject
    {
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
    }

    /// <summary>One string of a resource: source values, and the translation the host holds for it.</summary>
    public class CPAIToken : CPAIWrapperBase
    {
        readonly Dictionary<object, object> _target = new Dictionary<object, object>();

        /// <summary>Host side: set while a target file is written, so that the current text is the translation.</summary>
        public bool CurrentIsTarget { get; set; }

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
            object value;
            bool target = selection == PropSelectionType.PROP_TARGET
                || (selection == PropSelectionType.PS_PROP_NONE && CurrentIsTarget);
            if (target && _target.TryGetValue(key, out value))
                return value;
            if (Properties.TryGetValue(key, out value))
                return value;
            return key is enmTokenProperties && IsText((enmTokenProperties)key) ? (object)string.Empty : 0;
        }

        static bool IsText(enmTokenProperties property)
        {
            return property == enmTokenProperties.tkpDefaultString || property == enmTokenProperties.tkpTokenStringRef
                || property == enmTokenProperties.Comment;
        }

        public void SetProperty(enmTokenProperties property, object value)
        {
            (CurrentIsTarget ? _target : Properties)[property] = value;
        }

        /// <summary>Host side: sets a value of the translation.</summary>
        public void SetTargetProperty(enmTokenProperties property, object value)
        {
            _target[property] = value;
        }

        public void DefineProperty(string name, object value, int flags)
        {
            Properties[name] = value;
        }
    }

    /// <summary>One resource of a source file, with its strings.</summary>
    public class CPAIResource : CPAIWrapperBase
    {
        readonly CPAICustomFile _file;
        CPAIToken _pending;

        public CPAIResource(CPAICustomFile file, string type, string id, int lang)
        {
            _file = file;
            Type = type;
            ID = id;
            Lang = lang;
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

        /// <summary>Index -1 with create set starts a new string that HandleToken hands to the host.</summary>
        public CPAIToken GetToken(int index, bool create)
        {
            if (index < 0)
            {
                _pending = create ? new CPAIToken() : null;
                return _pending;
            }
            return index < Tokens.Count ? Tokens[index] : null;
        }

        /// <summary>Hands the string started by GetToken(-1, true) to the host. While a target file is written the
        /// host puts the translation into it, so that the parser reads it back.</summary>
        public void HandleToken()
        {
            if (_pending == null)
                return;
            CPAIToken token = _pending;
            _pending = null;
            Tokens.Add(token);
            _file?.OnTokenHandled(this, token);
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

        public CPAIResource HandleResource(string type, string id, int lang, int flags)
        {
            CPAIResource resource = Resources.Find(r => r.Type == type && r.ID == id);
            if (resource == null)
            {
                resource = new CPAIResource(this, type, id, lang);
                Resources.Add(resource);
            }
            return resource;
        }

        public void SuggestTargetPathRule(int rule)
        {
            SuggestedTargetPathRule = rule;
        }

        internal void OnTokenHandled(CPAIResource resource, CPAIToken token)
        {
            if (Translate == null)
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
    }

    /// <summary>The strings of one source file in one target language, as the host hands them to export writers.</summary>
    public class CPAIStringList : CPAIWrapperBase
    {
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
        public string FileExt { get; set; }
        public string FileDesc { get; set; }
    }

    public class CPAIPropertyDefinitions
    {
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
    }

    public class CPAIProject : CPAIWrapperBase
    {
        /// <summary>Project properties by name (ProjectProperties), set by the host.</summary>
        public object GetProperty(ProjectProperties property)
        {
            object value;
            return Properties.TryGetValue(property, out value) ? value : null;
        }

        /// <summary>Host side.</summary>
        public void SetProperty(ProjectProperties property, object value)
        {
            Properties[property] = value;
        }
    }

    public class CPAITokenSelection
    {
    }

    public class CPAICCInfo
    {
    }

    public class CPAICEInfo
    {
    }

    public class CPAIResourceEditor
    {
    }

    public class CPAIResData
    {
    }

    public class CPAIResourceDisplay
    {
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

    public class CPAIExportTargetFile
    {
        /// <summary>The bundle or target file on this machine.</summary>
        public string Path { get; set; }
        public SyncBundleMode Mode { get; set; }
        /// <summary>What the export target remembered for the file (a user or connection name).</summary>
        public string ExportInfo { get; set; }
        public int ExportID { get; set; }
        public int LangID { get; set; }
    }

    public class CPAIExportTargetData
    {
        public ExpImpFlags Flags { get; set; }
        public enmMultiFileMode MultiFileMode { get; set; }
        public string TargetInfo { get; set; }
        public string TargetName { get; set; }
    }

    public class CPAITranslations
    {
    }

    public class CPAITranslateData
    {
    }

    public class CPAITransConnection
    {
    }

    public class CPAIExtProject
    {
    }

    public class CPAIImport
    {
    }

    public class CPAIFileOptions
    {
    }
}
