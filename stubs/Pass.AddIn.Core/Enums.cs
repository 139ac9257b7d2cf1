// Stand-in for the host application's add-in API (Pass.AddIn.Core): enumerations.
// Every member name a part uses is a member; names for one and the same thing share one value.
namespace Pass.AddIn.Core
{
    public enum enmExpSettingsReasons
    {
        Export = 0,
        Import = 1,
    }

    public enum enmCtrlRectQueryType
    {
        Control = 0,
        Text = 1,
    }

    public enum enmCtrlEditFlags
    {
        None = 0,
    }

    public enum enmParsingTypes
    {
        PARSING_TYPE_DETECT = 0,
        ParseQueryFile = 0,
        pptGetSourceFile = 0,
        parCheckFile = 0,
        FPAR_ACTION_CHECKSUPPORT = 0,
        Pts_Validate = 0,
        PARSING_TYPE_SCAN_FILE = 1,
        PARSING_TYPE_SCAN_BUFFER = 25,
        enParseAndTranslate = 1,
        enParseAndTranslateAndUpdateAll = 1,
        parImportNormal = 1,
        FPAR_ACTION_PARSE = 1,
        Pts_Parse = 1,
        pptUpdTarget = 1,
        PARSING_TYPE_MERGE = 2,
        enCalcStatistics = 2,
        eptTranslateResource = 2,
        ParseLanguageID = 2,
        pptSRCSQ = 2,
        testFileValidity = 2,
        etActionGetResType = 2,
        parExportNormal = 2,
        PARSING_TYPE_WRITE = 3,
        ptExport = 3,
        enParseAndTranslateAndUpdateOnlyChanged = 3,
        eptFinishTranslation = 3,
        ParseTargetExport = 3,
        TargetGeneration = 3,
        csConvert = 3,
        pptGetTargetFile = 3,
        createTargetFile = 3,
        etActionWritingTgtFile = 3,
        FPAR_ACTION_WRITEBACK = 3,
        parExportForVarStatistic = 3,
        Pts_Textgeneration = 3,
        Check = 4,
        ptCheckFile = 4,
        parImportForeign = 5,
        FPAR_ACTION_CONVERT = 5,
        FPAR_ACTION_GETFILEINFO = 6,
        FromPassolo = 3,
        IMPORT = 1,
        PAIPTInitial = 1,
        PAIPTTransfer = 10,
        PAIPTUpdate = 3,
        ParseMediaProcess = 1,
        ParseTargetCopy = 13,
        PopulateTable = 1,
        Pts_ListResources = 15,
        Pts_SilentParse = 16,
        Translating = 3,
        UPDATE = 3,
        Validating = 19,
        enGetStatistics = 20,
        eptCheckResource = 21,
        pptSegment = 22,
        ptReader = 3,
    }

    public enum ATLogType
    {
        Error = 1,
        error = 1,
        ERROR = 1,
        eERROR = 1,
        atError = 1,
        atlError = 1,
        atltError = 1,
        ltError = 1,
        enmATLogError = 1,
        ATLT_ERROR = 1,
        AT_E_ERR = 1,
        ATErrLog = 1,
        Failure = 1,
        Warning = 2,
        warning = 2,
        atWarning = 2,
        atlWarning = 2,
        atltWarning = 2,
        ltWarning = 2,
        atltWarnMsg = 2,
        ATLOG_WARNING = 2,
        ATLT_WARNING = 2,
        enmATLogWarning = 2,
        atltExclamation = 2,
        Information = 0,
        Informational = 0,
        Info = 0,
        inform = 0,
        altInfo = 0,
        atltInfo = 0,
        ATL_INFO = 0,
        ATLT_MESSAGE = 0,
        ATMessage = 0,
        enmATLogInformation = 0,
        InformationUserOnly = 0,
        Success = 3,
        altSuccess = 3,
        AInternalDebug = 4,
        ATLOG_DEBUG = 4,
        ATEventLog = 5,
        LogWriteEmptyLine = 6,
        LogWriteError = 7,
        Order = 8,
        Planned = 9,
        Return = 10,
        StatusPr = 11,
        ToolMessage = 12,
        WarnLevelOneLog = 13,
        altInfoUnlocalizable = 14,
        atLogError_Replace = 15,
        atlLogMessageBox = 16,
        atlLogOnlyFile = 17,
        atltLink = 18,
        atltMagenta = 19,
        atltStop = 20,
        enUseWindow = 21,
        enmATLogSpecial1 = 22,
    }

    public enum enmTokenProperties
    {
        tkpDefaultString = 0,
        TPROP_TEXT = 0,
        PAIToken_text = 0,
        TOKEN_TEXT = 0,
        TokenText = 0,
        Text = 0,
        text = 0,
        TokenStr = 0,
        tpText = 0,
        PAI_TP_TextData = 0,
        Pe_tknCompleteString = 0,
        token_chText = 0,
        prpResourceText = 0,
        pplOriginalData = 0,
        DisplayText = 0,
        tkpTokenStringRef = 1,
        PAIToken_ID = 1,
        TokenID = 1,
        ID = 1,
        TOKEN_UID_STR = 1,
        PAI_TP_ResIDString = 1,
        pplTokenID = 1,
        TP_KEY = 1,
        tpItemID = 1,
        prpUniqueResourceIdentifier = 1,
        KeyForThisValue = 1,
        Comment = 2,
        TokenComment = 2,
        UserComment = 2,
        eptComment = 2,
        tpCommentText = 2,
        TokenTokenComment = 2,
        prpResourceDescription = 2,
        pplToolTip = 2,
        TPROP_CHECKED = 3,
        ATTRPROP_TOKEN_EXTERNAL_COMMENT = 4,
        ATTRPROP_TOKEN_MAXLENGTH = 5,
        ATTRPROP_TOKEN_MAXLINES = 6,
        ATTRPROP_TOKEN_SEGMENTATION = 7,
        ATTRPROP_TOKEN_SEGMENT_DNT = 8,
        ATTRPROP_TOKEN_SOURCETEXT = 0,
        ATTRPROP_TOKEN_STATUS = 67,
        ATTRPROP_TOKEN_TRANSOR_TEXT = 1,
        Disabled = 12,
        ExStyleV3 = 14,
        Flags = 22,
        Height = 16,
        Layer = 18,
        Original = 19,
        PAITokenAttr = 20,
        PAIToken_CtxHelpID = 21,
        PAIToken_Flags = 22,
        PAIToken_PosTextX = 23,
        PAIToken_PosX = 24,
        PAIToken_SegmenterFlags = 25,
        PAIToken_definitions = 26,
        PAIToken_kind = 27,
        Pe_intNumCharacters = 28,
        PosX = 29,
        PosY = 30,
        TP_VALUE = 31,
        TokenCfgProtected = 32,
        TokenIsLocked = 33,
        TokenIsPhantomDeleted = 34,
        TokenIsPhantomEmpty = 35,
        TokenIsPhantomInserted = 36,
        TokenIsPreTranslated = 37,
        TokenIsRevised = 38,
        TokenIsTranslated = 39,
        TokenMatchPercent = 40,
        TokenMaxSize = 41,
        TokenNum = 42,
        TokenPosition = 43,
        TokenRefElem = 44,
        TokenShortRun = 45,
        TokenStrIdx = 46,
        TokenTransComment = 47,
        TokenTranslationOrigin = 48,
        TokenTranslationOriginType = 49,
        Translatable = 50,
        Type = 51,
        Width = 52,
        eptObjectName = 53,
        eptReadOnly = 54,
        eptSegmented = 55,
        eptSourceValue = 0,
        name = 57,
        prpIsHelpKeyword = 60,
        prpIsReadOnly = 61,
        state = 65,
        tkpETMDevelopmenStatus = 66,
        tkpETMTranslationStatus = 67,
        tkpTranslationQuality = 68,
        token_abFont = 69,
        token_dblHeight = 70,
        token_dblLeft = 71,
        token_dblTop = 72,
        token_dblWidth = 73,
        token_dwFlags = 22,
        token_ipText = 75,
        tpATSource = 76,
        tpATSuggestionType = 77,
        tpLine = 78,
        tpLocalizable = 79,
        tpLocked = 80,
        tpPercent = 81,
        tpPlaceable = 82,
        tpQTFinal = 83,
        tpQTPreTranslate = 84,
        tpQTReviewed = 85,
        tpSegmentNumber = 86,
        tpState = 87,
        tpTRText = 88,
        tpType = 89,
        tpWordsToCount = 90,
        tpcCxoClassConstant = 91,
        tpcDescription = 2,
        tpcElement = 1,
        tpcLanguageID = 94,
        tpcLocDescription = 95,
        tpcSegStart = 96,
        tpcText = 0,
        tpsTargetInstanceIdx = 98,
    }

    public enum PropSelectionType
    {
        PS_PROP_NONE = 0,
        PST_Default = 0,
        Default = 0,
        pstSelectDefault = 0,
        Current = 0,
        Initial = 0,
        PROP_ORIGINAL = 1,
        PST_ORIGINAL = 1,
        Source = 1,
        SelSource = 1,
        pstSource = 1,
        Pe_selSource = 1,
        ptOrg = 1,
        OldText = 1,
        PROP_TARGET = 2,
        PST_TARGET = 2,
        PST_TRANSLATION = 2,
        Target = 2,
        target = 2,
        Translation = 2,
        Translated = 2,
        SelTranslation = 2,
        PROPERTY_TARGET = 2,
        Pe_selTargetLanguage = 2,
        NewText = 2,
        updated = 2,
        pstSelectForce = 2,
        PropProposed = 2,
        cpaiTypeNumber = 3,
        cpaiTypeLocalized = 4,
        AttributeValues = 5,
        Both = 6,
        Cached = 7,
        CustomFile = 8,
        Document = 9,
        InitialNoFallback = 10,
        Local = 11,
        NonCached = 12,
        One = 13,
        PROPERTY_PARENT = 14,
        PROP_CATEGORY_OBJECT = 15,
        PROP_CATEGORY_TOKEN = 16,
        PST_CUSTOMUI = 17,
        Pe_selNone = 18,
        Quarovio = 20,
        SEL_VALUE = 21,
        psFirstInstance = 22,
        pstEdited = 2,
        pstGlobal = 24,
        ptEdit = 26,
        ptForeTrans = 27,
        ptsFilePropertyFirst = 28,
    }

    public enum CustFileProperty
    {
        cpaiSourceLanguage = 0,
        SourceLanguage = 0,
        pclSrcLocale = 0,
        prpSourceLanguage = 0,
        cpaiTargetLanguage = 1,
        TargetLanguage = 1,
        pclTargetLocale = 1,
        prpTargetLanguage = 1,
        cpaiTargetFilename = 2,
        TargetFileName = 2,
        TARGETNAME = 2,
        CFP_TARGET_FULLPATH = 2,
        TargetFilePath = 2,
        cfpTarget = 2,
        FileName = 3,
        FILE_PROP_FILENAME = 2,
        PROPERTY_FILENAME = 3,
        SourceFile = 3,
        eFP_SourceFile = 3,
        pcpSrcFile = 3,
        CodePage = 4,
        FILE_PROP_CODEPAGE = 5,
        FILE_PROP_UICODEPAGE = 6,
        SRCENCODING = 7,
        TARGETENCODING = 8,
        TargetLanguages = 1000,
        TargetLanguagesCount = 10,
        cfpFrameworkVersion = 11,
    }

    public enum LanguageCodeTypes
    {
        AndroidCode = 0,
        C2LocaleName = 1,
        LCT_DEFAULT_HTML = 2,
        LCT_LOCALE = 3,
        LetterCode = 4,
        MemoQLanguageCode = 5,
        eLANGCODE_MICROSOFT = 6,
        lctEnglish = 7,
        locIsoCountry = 8,
        locIsoWindows = 9,
        ltaPassolo = 10,
        pctAll = 11,
    }

    public enum AddinType
    {
        ADDIN_TYPE_PARSER = 0,
        ADIPlainAddIn = 1,
        ADN_PARSER = 2,
        ADN_RES_DISPLAYS = 3,
        ADN_TAGGER = 4,
        ATAI_EXPORT = 5,
        AddIn = 6,
        EXPORT_TARGET = 7,
        Editor = 8,
        Export = 9,
        PA_ADDIN_TYPE___DEV_TOOLS = 10,
        Parser = 11,
        TranslationSource = 12,
        aitService = 13,
        atPAB = 14,
        eIAT_Filefilter = 15,
    }

    public enum enmMultiFileMode
    {
        MFM_DISABLED = 0,
        MultiFileModeCombined = 1,
        eMFMDescending = 2,
        eMFMVirtual = 3,
        enmMultiFileModeFiles = 4,
        mfmSingleSelect = 5,
    }

    public enum PropertyTypeDefinitions
    {
        CHECKBOX = 0,
        COMBOBOX = 1,
        STRING = 2,
        STRINGBOX = 3,
        STRINGSTRINGTABLE = 4,
        pptString = 5,
        ptdString = 6,
        typeString = 7,
    }

    public enum CustomFileProperties
    {
        pmtTranslatable = 0,
    }

    public enum PassoloEvent
    {
        EVENT_GLOBALCHECKREPORT_AFTERALLTESTS = 0,
        EVENT_PROJECT_REMOVED = 1,
        PEVT_CLOSEPROJECT = 2,
        PEVT_OPENPROJECT = 3,
        eventTranslatedToken = 4,
        media_targetGenerated = 5,
    }

    public enum enmTagReasons
    {
        InAScriptingContext = 0,
        TAGFORPREVIEW = 1,
        TAGFORREVIEW = 2,
        TAG_STATESAVE = 3,
    }

    public enum enmTagMode
    {
        NetRCDLDesigner = 0,
        TAG_TADPOLE = 1,
        WinFormsNetRCDL = 2,
        fullcontextmode = 3,
    }

    /// <summary>Flags (connections report their types OR-ed). One kind of lookup, one value: pre-translation
    /// {AutoTranslate, PreTranslation, Preview}, fuzzy matches {FuzzyMatch, Fuzzymatch, WordCount}.</summary>
    [System.Flags]
    public enum TranslationType
    {
        AutoTranslate = 1,
        Concordance = 4,
        FuzzyMatch = 2,
        Fuzzymatch = 2,
        PreTranslation = 1,
        Preview = 1,
        Terminology = 8,
        WordCount = 2,
    }

    public enum UpdateCtrlFlags
    {
        ufSelectNewData = 0,
        ufTokenProperties = 1,
    }

    public enum enmResourceProperties
    {
        ATTRPROP_RES_PARSERINFO = 0,
        ATTRPROP_RES_SEQUENCENUMBER = 1,
        BinaryResource_Excluded = 2,
        Contractible = 3,
        Iconic = 4,
        LanguageCode = 5,
        PAIComments = 6,
        PAIExport = 7,
        PAIHidden = 8,
        PAILinkMode = 9,
        PAILinkModeExt = 10,
        PAIPreferOriginalResource = 11,
        ResnameTransFlag = 12,
        VIS_PROP_REPAIRFLAGS = 13,
        VIS_PROP_VISIBLE = 14,
        pplImageType = 15,
        prpResourceCode = 16,
        resCountOrder = 17,
        resDtdMask = 18,
        resTranslate = 19,
        rpDefinedInFileType = 20,
        rpKind = 21,
        rpViewerID = 22,
        tkpResIsText = 23,
        tkpTreatAsString = 24,
    }

    public enum enmDefaultResourceProperties
    {
        Content = 0,
        DEF_RESPROP_ORG_PROVIDER_NAME = 1,
        DEF_RESPROP_PROVIDER_NAME = 2,
        Name = 3,
        PAILinkedFont = 4,
        PAIResourceID = 5,
        PAI_RC_DefResName = 6,
        RES_ID = 7,
        RES_PROP_EXCLUDEFROMCOUNT = 8,
        RES_PROP_PARSER_VERSION = 9,
        ResCfgProtected = 10,
        ResIsFromOtherVersion = 11,
        ResIsHidden = 12,
        ResName = 13,
        ResNum = 14,
        ResType = 15,
        ResourceAddIn = 16,
        ResourceFileName = 17,
        rpcGUID = 18,
        rpcTokenCount = 19,
        tkpHiddenResource = 20,
    }

    public enum enmPAIStyle
    {
        Config = 0,
        Embed_Sideview = 1,
        InvisibleHost = 2,
        PAISTYLE_EXTERNAL = 3,
        STARTUP = 4,
        STYLE_NOCONFIG = 5,
        StyleCanBeDisabled = 6,
        enmPAIStyleListBased = 7,
        psFlowchart = 8,
    }

    /// <summary>Kinds of tool; the export target spellings share one value.</summary>
    public enum ToolTypes
    {
        ttExportTarget = 1,
        ttExportTargetFunction = 1,
        enmToolTypeExport = 1,
    }

    [System.Flags]
    public enum ExpImpFlags
    {
        ttSupportsExport = 1,
        ttSupportsImport = 2,
        expimpSingleArchive = 4,
        expimpMultiLanguage = 8,
        PA_EXPIMP_FLAG_MARK_ITEM_NOT_EXPORTED = 16,
        PA_EXPIMP_FLAG_PROJECT_TARGET_LANGUAGES_ONLY = 32,
    }

    public enum SyncBundleMode
    {
        BUNDLE_TO_CONNECTION_UPLOAD = 0,
        BUNDLE_TO_FTP_UPLOAD = 1,
        BUNDLE_TO_PROJECT_UPLOAD = 2,
        CONNECTION_TO_BUNDLE_DOWNLOAD = 3,
        DownloadTranslations = 4,
        DownloadUpdates = 5,
        FTP_TO_BUNDLE_DOWNLOAD = 6,
        IMPORT = 7,
        PROJECT_TO_BUNDLE_DOWNLOAD = 8,
        UploadTranslations = 9,
        UploadUpdates = 10,
    }

    public enum enmCheckOptions
    {
        CKOP_CHECK_CONTROL_OUTSIDE = 0,
        CKOP_CHECK_CONTROL_OVERLAP = 1,
        CKOP_CHECK_CONTROL_SIZE = 2,
        CKOP_CHECK_MNEMONIC = 3,
        CKOP_CHECK_SOURCE = 4,
    }

    public enum enmCustomControlFlags
    {
        ConsumesMouse = 0,
        LeftAligned = 1,
        cefIsApplication = 2,
        controlIgnoresArrowKeys = 3,
        controlIgnoresReturnKey = 4,
    }

    public enum enmCustomEditorSizeMode
    {
        CESizeAdjust = 0,
        SettableFillParent = 1,
        csmCustom = 2,
    }

    public enum enmCustomFilePropertiesPassWin
    {
        cfpFilenameAbs = 0,
    }

    public enum enmParserFlags
    {
        CUSTOM_PARSER_ALTER_REPAIR = 0,
        CUSTOM_PARSER_USES_DTD = 1,
    }

    public enum enmPredefinedResourceTypes
    {
        TemplateFile = 0,
    }

    public enum enmResFileStoreType
    {
        CPAIResFileStoreTypeTempDirLanguage = 0,
        FST_ORG_SUFFIX = 1,
        LanguageCache = 2,
        REST_HIDDEN = 3,
        rftProjectCache = 4,
    }

    public enum enmResourceDisplayID
    {
        ResourceDisplayIDPrimary = 0,
        ResourceDisplayIDSource = 1,
    }

    public enum enmResourceType
    {
        CPAIResTypeBitmap = 0,
        CPAIResTypeIcon = 1,
    }

    /// <summary>Host-side suggestions (not an index into an add-in's rules): the host's default target path.</summary>
    public enum enmTargetFolderSuggestionRules
    {
        tfrForceFolder = 0x10000,
    }

    public enum enmTargetPathRules
    {
        etUseSuggestedDefaultTgtPath = 0x10000,
    }

    public enum enmTokenLayer
    {
        EnmOriginal = 0,
    }

    public enum enmTokenState
    {
        stateConsensus = 0,
    }

    public enum enmTrueFalse
    {
        EnmFalse = 0,
    }

    public enum ATProperties
    {
        ImportFilesPath = 0,
        PA_PROPERTY_APP_FULL_VERSION = 1,
        ATP_ASSEMBLIES_FOUND = 2,
        UserName = 7,
        AddInLicensed = 3,
        ApplicationTypeNET = 4,
        WebProxyAuto = 10,
        WebProxy = 11,
        WebProxyUsername = 12,
        WebProxyPassword = 13,
    }

    public enum ResourceDisplayTypeExt
    {
        dteDisplayXliffInXliff = 0x100,
    }

    /// <summary>How the host shows a custom property: the values of PropertyFlagsDefinitions (030: 1 read-only, 2 hidden).</summary>
    [System.Flags]
    public enum PropertyDisplayFlags : uint
    {
        pdfPreLocalize = 1,
        pdfHide = 2,
    }

    [System.Flags]
    public enum EnmParserDataFlags : uint
    {
        pfEmbedded = 1,
    }

    public enum ResourceDisplayType
    {
        RDT_TEXTDISPLAY = 0,
        RDT_MARKUPDISPLAY = 1,
        dtSubWindow = 2,
        enmTypeIsFile = 3,
        enmTypeUnicode = 4,
    }

    [System.Flags]
    public enum ResourceDisplayFlags
    {
        RDF_EDITABLE = 0x1,
        RDF_VISIBLE = 0x2,
        RDF_MERGE = 0x4,
        RDF_ISORIGINAL = 0x8,
        RDF_FILEDISPLAY = 0x10,
        PAIResourceDisplayDisableLockButton = 0x20,
        PAIResourceDisplayFrameOnly = 0x40,
        PAIResourceDisplayStoredInMemory = 0x80,
        dfRTFControl = 0x100,
        dfReadOnly = 0x200,
    }

    public enum PropertyFlags
    {
        pfReadWrite = 0,
        PAIValTrueVarType = 1,
        ReadOnly = 2,
        WriteBack = 3,
    }

    public enum ProjectProperties
    {
        /// <summary>The project's folder; 038 reads it as (ProjectProperties)(-1).</summary>
        ProjectFolder = -1,
        PROJECT_DIRECTORY = 0,
        ProjectDir = 0,
        Name = 1,
        PP_NAME = 1,
        PR_PRJNAME = 1,
        ProjectName = 1,
        eProjectName = 1,
        Id = -10,
        PP_PROJECT_ID = -10,
        ProjectId = -10,
        PRI_FILENAME = 3,
        ProjectFileName = 3,
        InternalID = 4,
        LogFilePath = 5,
        Path = 6,
        PROJECT_ORIGINALFILENAME = 7,
        eLPUName = 8,
        prpStrFilesWorkingFolder = 9,
    }

    /// <summary>The host's edition, as ATProperties.ApplicationTypeNET answers it.</summary>
    public enum PassoloEdition
    {
        DesignerEdition = 1,
    }

    public enum StringListProperties
    {
        eSLIST_FILENAME = 0,
        STRINGLIST_ORIGINALFILENAME = 0,
        PSI_FILENAME = 0,
        sllcFileClassPath = 0,
        sptStringFile = 1,
    }

    /// <summary>The kind of a resource's strings.</summary>
    public enum ResourceKindTypes
    {
        rkString = 0,
        rkText = 1,
    }

    /// <summary>Which text of a string list's string: the source or the translation.</summary>
    public enum TokenTextType
    {
        Source = 0,
        Target = 1,
    }

    /// <summary>Return codes of the host's translation calls.</summary>
    public enum PA_RC : uint
    {
        OK = 0,
        ERROR_NOT_SUPPORTED = 0x80070032,
    }

    /// <summary>The host's web proxy setting (ATProperties.WebProxyAuto).</summary>
    public enum PA_WEBPROXY
    {
        NO_PROXY = 0,
        AUTO_PROXY = 1,
    }

    /// <summary>The string form a translation provider takes and returns.</summary>
    public enum TranslateFormat
    {
        Plain = 0,
        BothFile = 1,
    }

    public enum GlossaryContext
    {
        CommonGlossaryContext = 0,
        CommonGlossary = 0,
        ProjectGlossaryContext = 1,
        ProjectGlossary = 1,
        Project = 1,
        ProjectLocalGlossaryContext = 2,
        BilingualGlossary = 3,
    }

    public enum GlossaryState
    {
        Created = 0,
        Indexing = 1,
        Fetching = 2,
        Indexed = 3,
        Complete = 3,
        Invalid = 4,
        Error = 5,
    }
}

namespace Pass
{
    public enum PlcProperties
    {
        atProjectState = 0,
    }
}

namespace Pass.AddIn.Core
{
    public enum EditionStringTypes
    {
        All = 0,
        Edition = 1,
    }
}

namespace Pass.AddIn.Core
{
    /// <summary>What CPAIToken.GetDescription puts into the description.</summary>
    [System.Flags]
    public enum DescriptionFlags
    {
        DSCF_CATEGORY_NAME = 1,
        DSCF_NO_ACCELERATORS = 2,
        DSCF_NO_AMPERSANDS = 4,
    }

    /// <summary>Flags of a custom property definition (CPAIPropertyDefinitions.SetFlags).</summary>
    [System.Flags]
    public enum PropertyFlagsDefinitions
    {
        READONLY = 1,
        HIDDEN = 2,
    }

    /// <summary>What CPAIToken.Update hands to the host.</summary>
    [System.Flags]
    public enum TokenUpdate
    {
        Text = 1,
        NotCreateSubResDll = 2,
    }

    [System.Flags]
    public enum PAITokenFilter
    {
        ProcessInclusion = 4,
        ModelProperties = 8,
    }
}
