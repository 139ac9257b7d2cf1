/*
 * Declares the contract between COM clients and a .NET support layer, along with the enums and
 * small structs it shares. The contract covers type and object access, resource serialization,
 * BAML parsing, WPF editing, form design surfaces and layout checks. IDotNetCoreSupportServerX is
 * the root, and its factory methods hand out most of the other interfaces. Several of those
 * factories take a matching Virt interface as parent, so the returned object has a way to call
 * back to its creator. BAML work runs from IBamlManager to IBamlParserApp, which refer to each
 * other through CreateParserApp and InitBamlApp. From there it goes on to IBamlProcessing,
 * IBamlView and IWpfEditor. The enums are plain numbers, so their values matter wherever they
 * cross the interface boundary.
 */
using DotNetCoreSupport.Common;
using DotNetCoreSupport.Common.Editor;
using DotNetCoreSupport.Serialization;
using Pass.BamlParser;
using System.Runtime.InteropServices;
using System.Windows;

/// <summary>
/// Root COM entry point. InterfaceIsIUnknown exposes it through IUnknown only, with no IDispatch,
/// so COM clients reach each method by its vtable slot in declaration order. Inserting, removing or
/// reordering members shifts every later slot. The Guid attribute fixes the interface identifier
/// that COM uses to ask for this interface.
/// </summary>
[Guid("6B37DBA5-C681-4512-8861-16A41CF20774")]
[ComVisible(true)]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IDotNetCoreSupportServerX
{
    string GetVer();

    void InitLogger(IDotNetLog logger);

    /// <summary>
    /// The target is a struct and is passed by value, so the callee gets its own copy of Framework
    /// and MainDllFile. The returned loader exposes Init, LoadMainFile and Done.
    /// </summary>
    IDotNetXAssemblyLoader GetAssemblyLoader(DotNetParseTarget parseTarget);

    void Reset();

    void LoadPresentationFrameworkAsm(string fullName, string altFullName);

    DotNetCoreSupportResult GetType(string name);

    IDotNetType GetTypeFromAssembly(string assemblyFile, string typeFullName);

    DotNetCoreSupportResult GetSpecialType(DotNetCoreSupportSpecialType specialType);

    DotNetCoreSupportResult CreateObjectInvariant(string typeName, string value);

    DotNetCoreSupportResult CreateObject(DotNetObjectValue value);

    DotNetCoreSupportResult CreateArrayInstance(IDotNetType elementType, int size);

    /// <summary>
    /// There are two forms of the same store. SetArrayValue returns nothing, while SetArrayValueEx
    /// hands back a string to the caller.
    /// </summary>
    void SetArrayValue(IDotNetObject array, IDotNetBase value, int index);

    string SetArrayValueEx(IDotNetObject array, IDotNetBase value, int index);

    DotNetCoreSupportResultString GetDefaultPropertyValue(string typeName, string propertyName);

    /// <summary>
    /// Takes the raw resource bytes as a single array and returns a multi-object result, not a
    /// single DotNetCoreSupportResult.
    /// </summary>
    DotNetCoreSupportResultObjects DeserializeResource(byte[] streamData);

    IDotNetCoreResourceWriter GetResourceWriter(string fileName);

    /// <summary>
    /// The four Create methods share one shape: each takes the caller's matching Virt interface as
    /// parent and returns the managed counterpart. For example, CreateDotNetDesignSurface takes an
    /// IDotNetDesignSurfaceVirt and returns an IDotNetDesignSurface.
    /// </summary>
    IDotNetBasicDesignerLoader CreateDotNetBasicDesignerLoader(IDotNetBasicDesignerLoaderVirt parent);

    IDotNetDesignSurface CreateDotNetDesignSurface(IDotNetDesignSurfaceVirt parent);

    IDotNetComponentResourceManager CreateDotNetComponentResourceManager(IDotNetComponentResourceManagerVirt parent);

    IDotNetEditorController CreateDotNetEditorController(IDotNetEditorControllerVirt parent);

    /// <summary>
    /// The tracer argument is the same type that GetPropertyRecursionTracer returns, so a tracer
    /// obtained there can be handed in here.
    /// </summary>
    IDotNetObjectComplexPropertyExpander GetObjectComplexPropertyExpander(IDotNetRecursionTracer tracer, IDotNetObject dotNetObj);

    IDotNetRecursionTracer GetPropertyRecursionTracer();

    void VisitWFComplexProperty(IDotNetFoldComplexPropertyVisitor visitor, IDotNetWFProperty complexProperty);

    IDotNetStream CreateDotNetStream(byte[] bytes);

    IBamlParserApp CreateBamlApp();

    /// <summary>
    /// The parameter is typed as object, so over COM it is marshalled as a VARIANT. Any value the
    /// client can put in a VARIANT can be passed in to be wrapped as an IDotNetObject.
    /// </summary>
    IDotNetObject AllocObject(object value);
}

namespace DotNetCoreSupport.Serialization
{
    /// <summary>
    /// Simple is 0 and Full is 1. The Serializable attribute lets formatters write the value
    /// itself.
    /// </summary>
    [System.Serializable]
    public enum FormatterAssemblyStyle
    {
        Simple,
        Full
    }

    /// <summary>
    /// The values are TypesWhenNeeded = 0, TypesAlways = 1 and XsdString = 2, taken from
    /// declaration order.
    /// </summary>
    [System.Serializable]
    public enum FormatterTypeStyle
    {
        TypesWhenNeeded,
        TypesAlways,
        XsdString
    }

    /// <summary>
    /// Numbering starts at 2, so Low is 2 and Full is 3. The values 0 and 1 have no name, which
    /// means default(TypeFilterLevel) equals neither member.
    /// </summary>
    public enum TypeFilterLevel
    {
        Low = 2,
        Full = 3
    }

    /// <summary>
    /// The members take 0 through 5 in order, from Single = 0 to RectangularOffset = 5.
    /// </summary>
    internal enum BinaryArrayTypeEnum
    {
        Single,
        Jagged,
        Rectangular,
        SingleOffset,
        JaggedOffset,
        RectangularOffset
    }

    /// <summary>
    /// This is the reader side used by IStreamable.Read. ReadByte is typed to return
    /// BinaryTypeEnum, so a tag byte comes back already cast to that enum. ReadValue chooses what
    /// to read from the InternalPrimitiveTypeE it is given.
    /// </summary>
    internal interface BinaryParser
    {
        int ReadInt32();

        string ReadString();

        BinaryTypeEnum ReadByte();

        object ReadValue(InternalPrimitiveTypeE typeInformation);

        byte[] ReadBytes(int v);
    }

    /// <summary>
    /// The members number 0 to 7, from Primitive = 0 to PrimitiveArray = 7.
    /// </summary>
    internal enum BinaryTypeEnum
    {
        Primitive,
        String,
        Object,
        ObjectUrt,
        ObjectUser,
        ObjectArray,
        StringArray,
        PrimitiveArray
    }

    /// <summary>
    /// Pairs a writer and a reader for one record type, so an implementer can write itself to a
    /// BinaryFormatterWriter and read itself back from a BinaryParser.
    /// </summary>
    internal interface IStreamable
    {
        void Write(BinaryFormatterWriter output);

        void Read(BinaryParser input);
    }

    /// <summary>
    /// The values run Empty = 0, Single = 1, Jagged = 2, Rectangular = 3 and Base64 = 4.
    /// </summary>
    internal enum InternalArrayTypeE
    {
        Empty,
        Single,
        Jagged,
        Rectangular,
        Base64
    }

    /// <summary>
    /// Invalid is 0 and the rest follow in order. For example, Int32 is 8, DateTime is 13, Null is
    /// 17 and String is 18. Reordering members changes every later number.
    /// </summary>
    internal enum InternalPrimitiveTypeE
    {
        Invalid,
        Boolean,
        Byte,
        Char,
        Currency,
        Decimal,
        Double,
        Int16,
        Int32,
        Int64,
        SByte,
        Single,
        TimeSpan,
        DateTime,
        UInt16,
        UInt32,
        UInt64,
        Null,
        String
    }

    /// <summary>
    /// Numbering starts at 1 (Soap = 1, Binary = 2), so 0 has no name.
    /// </summary>
    internal enum InternalSerializerTypeE
    {
        Soap = 1,
        Binary
    }

    /// <summary>
    /// The primitive codes run without gaps from Null = 0 to TimeSpan = 16. After that come a
    /// separate block at 32 and user types starting at 64.
    /// </summary>
    internal enum ResourceTypeCode
    {
        Null,
        String,
        Boolean,
        Char,
        Byte,
        SByte,
        Int16,
        UInt16,
        Int32,
        UInt32,
        Int64,
        UInt64,
        Single,
        Double,
        Decimal,
        DateTime,
        TimeSpan,
        /// <summary>
        /// LastPrimitive shares the value 16 with TimeSpan, so a test such as code &lt;=
        /// LastPrimitive covers exactly the 17 codes from Null to TimeSpan.
        /// </summary>
        LastPrimitive = TimeSpan,
        /// <summary>
        /// ByteArray jumps to 32. Stream then takes 33 by the usual increment, leaving 17 to 31
        /// unnamed.
        /// </summary>
        ByteArray = 32,
        Stream,
        /// <summary>
        /// Values from 64 upward are kept apart from every built-in code above.
        /// </summary>
        StartOfUserTypes = 64
    }

    /// <summary>
    /// Numbering starts at 1, giving BinaryFormatter = 1, TypeConverterByteArray = 2,
    /// TypeConverterString = 3 and ActivatorStream = 4.
    /// </summary>
    internal enum SerializationFormat
    {
        BinaryFormatter = 1,
        TypeConverterByteArray,
        TypeConverterString,
        ActivatorStream
    }

}

namespace DotNetCoreSupport.Common
{
    #region enums

    /// <summary>
    /// The argument to IBamlManager.GetDefaultAssembly. Values run from PresentationFramework = 0
    /// to Mscorlib = 4.
    /// </summary>
    public enum DefaultAssemblyID
    {
        PresentationFramework,
        PresentationCore,
        WindowsBase,
        System,
        Mscorlib
    }

    /// <summary>
    /// The return type of IDotNetType.AssignableFromInfo. Unknown is 0, so it is also the default
    /// value.
    /// </summary>
    public enum DotNetCoreSupportAssignableFromInfo
    {
        Unknown,
        Menu,
        DataSet,
        IComponent,
        Other
    }

    /// <summary>
    /// The argument to the server's GetSpecialType. Values run from Panel = 0 to Button = 7 in
    /// declaration order.
    /// </summary>
    public enum DotNetCoreSupportSpecialType
    {
        Panel,
        QUAROVIOPanel,
        Form,
        RightToLeft,
        TOOLSTRIP,
        LABEL,
        DBNull,
        Button
    }

    /// <summary>
    /// The aliases share numbers with the first seven members. UNSUPPORTED, Unsupported and
    /// AttrTypeNull are all 0, and STRING equals AttrTypeString, which is 1. Parsing any alias
    /// gives the same value, and ToString on a shared value may print any of its names. A switch
    /// cannot list two aliases as separate cases.
    /// </summary>
    public enum PropertyAttrType
    {
        AttrTypeNull,
        AttrTypeString,
        AttrTypeBool,
        AttrTypeEnum,
        AttrTypeFlags,
        AttrTypeColor,
        ArrayedLocationBoundType,
        UNSUPPORTED = AttrTypeNull,
        Unsupported = AttrTypeNull,
        STRING = AttrTypeString,
        BOOLEAN = AttrTypeBool,
        BooleanType = AttrTypeBool,
        ENUM = AttrTypeEnum,
        FLAGS = AttrTypeFlags
    }

    /// <summary>
    /// Simple is an alias of Value, both 0, so they compare equal and cannot be told apart once
    /// stored. The Serializable attribute lets formatters write the value.
    /// </summary>
    [System.Serializable]
    public enum PropertyType
    {
        Value,
        Content,
        Declaration,
        List,
        Dictionary,
        Complex,
        Namespace,
        LiteralContent,
        Simple = Value
    }

    /// <summary>
    /// The ordinals follow declaration order: UnknownFramework is 0, Framework40 is 6, Core30 is 7,
    /// NET90 is 12, CustomControl is 13 and Net45Resources is 14.
    /// </summary>
    public enum DotNetVersion
    {
        UnknownFramework,
        Framework10,
        Framework11,
        Framework20,
        Framework30,
        Framework35,
        Framework40,
        Core30,
        NET50,
        NET60,
        NET70,
        NET80,
        NET90,
        CustomControl,
        Net45Resources
    }

    /// <summary>
    /// Numbering starts at 1 (SizeToContent = 1 through ControlException = 3), so 0 has no name.
    /// The values travel through AddContextMenuAction and OnContextMenuAction.
    /// </summary>
    public enum EDotNetFormMenuAction
    {
        SizeToContent = 1,
        ShowInheritance,
        ControlException
    }

    /// <summary>
    /// Reported through ICheckIssue.Type. Values run from TextFitsSize = 0 to Overlapped = 3.
    /// </summary>
    public enum EIssueType
    {
        TextFitsSize,
        OutsideParent,
        Mnemonic,
        Overlapped
    }

    /// <summary>
    /// None is an alias of Unknown, both 0. It is passed into CreateWpfEditor and CreateEditor, and
    /// returned from GetElementRootType.
    /// </summary>
    public enum ElementRootType
    {
        Unknown,
        Window,
        StackPanel,
        Page,
        UserControl,
        Visual,
        None = Unknown
    }

    #endregion enums

    #region structs

    /// <summary>
    /// A plain value struct. IDotNetDesignSurface.GetPrimarySelectionInfo fills it in through a ref
    /// parameter.
    /// </summary>
    public struct DotNetComponentInfo
    {
        public int X;
        public int Y;
        public int Dx;
        public int Dy;
        public string Name;
        public bool IsRootForm;
    }

    /// <summary>
    /// The return value of IDotNetType.CallMethod. It carries the call's result together with two
    /// bool flags.
    /// </summary>
    public struct DotNetObjectCallResult
    {
        public DotNetCoreSupportResult Result;
        public bool SaveRet;
        public bool IsSetName;
    }

    /// <summary>
    /// Pairs an IDotNetObject with the DotNetCoreSupportResult that came with it.
    /// </summary>
    public struct DotNetObjectResult
    {
        public IDotNetObject Object;
        public DotNetCoreSupportResult Result;
    }

    /// <summary>
    /// The value passed to GetAssemblyLoader. It bundles a FrameworkVersion with the path of the
    /// main DLL.
    /// </summary>
    public struct DotNetParseTarget
    {
        public FrameworkVersion Framework;
        public string MainDllFile;
    }

    #endregion structs

    #region interfaces

    [ComVisible(true)]
    public interface IAssemblyNameReference
    {
        string FullName { get; }
    }

    /// <summary>
    /// The parsed element used by IBamlProcessing.TranslateBamlTree,
    /// ILocalizabilityResolver.InitializeRequest and GetElementRootType.
    /// </summary>
    public interface IBamlElement
    {
        ITypeDeclaration GetTypeDeclaration { get; }

        string CreateFullQualifiedName();

        /// <summary>
        /// Redirect Declaration, Attached and Dependency properties
        /// </summary>
        /// <param name="property">a property which was found in binary baml parsing</param>
        /// <returns>the same or a different property. f.e. when the property is a Binding </returns>
        IBamlProperty RedirectToDependendProperty(IBamlProperty property);
    }

    /// <summary>
    /// Provides default assemblies, an assembly manager, parsed assembly names, app strings and
    /// localizability resolvers. Its CreateParserApp returns the IBamlParserApp whose InitBamlApp
    /// takes this manager back.
    /// </summary>
    [ComVisible(true)]
    public interface IBamlManager
    {
        IBamlParserApp CreateParserApp(string fileName, bool isCore);

        IAssemblyNameReference GetDefaultAssembly(DefaultAssemblyID id);

        IDotNetAssemblyManager GetDotNetAssemblyManager { get; }

        IAssemblyNameReference ParseAssemblyNameReference(string assemblyName);

        string GetAppString(string resId);

        ILocalizabilityResolverEx CreateLocalizabilityResolver(string fileName);
    }

    /// <summary>
    /// Creates the processing, view, editor and checker objects for one source file.
    /// CreateBamlProcessing needs the ILocalizabilityResolverEx that
    /// IBamlManager.CreateLocalizabilityResolver returns.
    /// </summary>
    [ComVisible(true)]
    public interface IBamlParserApp
    {
        void InitBamlApp(string sourceFile, IBamlManager instance);

        IBamlProcessing CreateBamlProcessing(string fileName, ILocalizabilityResolverEx resolver);

        IBamlView CreateBamlView(IBamlViewVirt parent);

        void SetParserCache(string fileName);

        bool SetMainFile(string sourceFile);
        void CleanupApplicationContext();

        IWpfEditor CreateWpfEditor(string resourceName, ElementRootType rootType, int bamlCacheKey, string cultureName);

        IDotNetCheckWpf CreateWpfChecker(ICheckOptions options, bool isTranslation, IDotNetEditorControllerVirt editorControler);
    }

    /// <summary>
    /// ParseBamlTree reads a stream into a ParseResultInfo. TranslateBamlTree combines a stream
    /// with an element tree and a resource tree and returns an IBamlResultInfo holding the output
    /// stream.
    /// </summary>
    public interface IBamlProcessing
    {
        /// <summary>
        /// Processes Application files
        /// </summary>
        /// <param name="stream">Stream from BAML files</param>
        /// <returns>ParseResultInfo object. FramworkVersion is determined here, too.</returns>
        ParseResultInfo ParseBamlTree(IDotNetStream stream, string name);

        IBamlResultInfo TranslateBamlTree(IDotNetStream stream, IBamlElement parseTree, IResourceTree resTree);

        IBamlProperty GetPropertyFromBinary(byte[] raw);


    }

    /// <summary>
    /// ToBinary gives raw bytes of the same kind that IBamlProcessing.GetPropertyFromBinary
    /// accepts. IWpfEditor.SetPropertyData also takes raw bytes.
    /// </summary>
    public interface IBamlProperty
    {
        string PropertyDeclarationName { get; }

        /// <summary>
        /// GetPropertyDeclaration determines the property declaration (name, property type) for a given property
        /// in a provided framework. Attached Properties isn't handled separately (see
        /// Pass.BamlTreeParser.BamlProperty.SetAttachedProperty())
        /// </summary>
        /// <returns>IPropertyDeclaration* or NULL</returns>
        IPropertyDeclaration GetPropertyDeclaration { get; }

        PropertyType PropertyType { get; }

        bool IsAttachedProperty { get; }

        long Offset { get; }

        string CreateFullQualifiedName();

        void SetAttachedProperty(bool isAttachedProperty);

        byte[] ToBinary();

        string ValueToString();

        void SetValue(string val);

        bool IsPropertyTranslationValid(string val);

    }

    public interface IBamlResultInfo
    {
        IDotNetStream Stream { get; }

        string GetMessage(int idx);
    }

    /// <summary>
    /// Window handles cross this interface as nint, the native-sized integer, so they keep their
    /// full width on both 32-bit and 64-bit processes.
    /// </summary>
    public interface IBamlView
    {
        nint CreateView(nint parentHandle);

        IWpfEditor CreateEditor(IWpfDataExchange dataExc, string cultureInfoName, ElementRootType rootType, int bamlCacheKey);

        string Prepare(int bamlCacheKey);

        void Refresh();
    }

    /// <summary>
    /// A COM-visible callback that the client implements and hands to IBamlParserApp.CreateBamlView
    /// as parent.
    /// </summary>
    [ComVisible(true)]
    public interface IBamlViewVirt
    {
        void OnBeforeElementSelect(string uid);
    }

    public interface ICheckIssue
    {
        EIssueType Type { get; }
    }

    public interface ICheckIssueExt : ICheckIssue
    {
        string GetCtrlName(int index);
    }

    public interface ICheckIssues
    {
        ICheckIssue GetIssue(int index);
    }

    /// <summary>
    /// Every member is a get-only bool. The client implements this interface and passes it to
    /// CreateWpfChecker and CreateFormChecker.
    /// </summary>
    [ComVisible(true)]
    public interface ICheckOptions
    {
        bool CheckControlSize
        {
            get;
        }

        bool CheckControlOverlap
        {
            get;
        }

        bool CheckControlOutside
        {
            get;
        }

        bool CheckMnemonic
        {
            get;
        }

        bool CheckSource
        {
            get;
        }
    }

    [ComVisible(true)]
    public interface IDotNetAssembly
    {
        string AssemblyPath { get; }

        bool IsSystem { get; }

        string Error { get; }

        bool IsError();
    }

    /// <summary>
    /// GetLoader returns an IDotNetXAssemblyLoader, and that loader's Init takes an
    /// IDotNetAssemblyManager. The two types therefore refer to each other.
    /// </summary>
    [ComVisible(true)]
    public interface IDotNetAssemblyManager
    {
        IDotNetXAssemblyLoader GetLoader { get; }
        IDotNetErrors GetMessages { get; }

        string Convert64AssemblyTo32(string fileName);

        IDotNetAssembly FindAssembly(string fullName);
    }

    public interface IDotNetBamlAssemblyManager
    {
        bool HaveMainAssembly();

        string[] GetMainAssemblyManifestResourceNames();

        IDotNetStream GetMainAssemblyManifestResourceStream(string resource);

        string GetMainAssemblyFullName();

    }

    public interface IDotNetBasicDesignerLoader
    {
        IDotNetDesignerLoaderHost GetLoaderHost();

        void SetModified(bool mod);

        void Flush();

        void Dispose();

        string CheckControls(IDotNetComponent root, bool issueMissingControl, bool issueMissingContainerControl);
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDotNetBasicDesignerLoaderVirt
    {
        void OnPerformLoad(IDotNetDesignerSerializationManager serializationManager);

        void OnPerformFlush(IDotNetDesignerSerializationManager serializationManager);

        void Flush();

        void Dispose();
    }

    [ComVisible(true)]
    public interface IDotNetBasicObject : IDotNetBase
    {
        bool IsNull();

        bool GetTypeIsDerivedFromControl();

        bool GetFormIsAssignableFromObject();

        IDotNetType GetObjectType();
    }

    /// <summary>
    /// Position and Length are long, so offsets beyond the int range can be represented.
    /// </summary>
    [ComVisible(true)]
    public interface IDotNetBinaryReader
    {
        long Position { get; }

        long Length { get; }

        bool ReadBoolean();

        byte ReadByte();

        short ReadInt16();

        int ReadInt32();

        uint ReadUInt32();

        int ReadCompressedInt32();

        char[] ReadChars(int count);

        byte[] ReadBytes(int count);

        string ReadString();

        /// <summary>
        /// Returns the deserialized object and also reports success through the ref bool, so the
        /// caller checks ok rather than the return value alone.
        /// </summary>
        IDotNetObject DeserializeBamlData(short serializerTypeId, ref bool ok);
    }

    public interface IDotNetCheckForm
    {
        IDotNetComponent GetForm(bool isSrc);

        /// <summary>
        /// Returns the issues for one index and passes a name back through the ref string.
        /// </summary>
        ICheckIssues GetIssues(int index, ref string name);

        /// <summary>
        /// starts designer surface control
        /// checks
        /// finally closes/kills designer surface control
        /// </summary>
        void PerformCheck();

        void Reset();

        void Dispose();
    }

    public interface IDotNetCheckWpf
    {
        ICheckIssues GetIssues(int index, ref string name);

        void PerformCheck(IWpfEditor srcEditor, IWpfEditor trgEditor);

        void Reset();
    }

    /// <summary>
    /// IDotNetBase appears again after IDotNetBasicObject, which already derives from it. The
    /// compiler accepts the repeat, and both lists name the same inherited interface.
    /// </summary>
    public interface IDotNetComponent : IDotNetBasicObject, IDotNetBase
    {
        IDotNetObject GetObject();

        void SetPropertyValue(string propertyName, string value);

        /// <summary>
        /// When the control property has no token, the input is set as value for designserializationservice otherwise the token is set
        /// </summary>
        /// <param name="propertyName">name of the property</param>
        /// <param name="value">the value to set</param>
        /// <returns>true if it verified that the value is set as token (not as assigned property)</returns>
        bool SetPropertyValue(string propertyName, DotNetObjectValue value);

        /// <summary>
        /// This is the third SetPropertyValue overload. The compiler picks among the overloads by
        /// the static type of the second argument: string, DotNetObjectValue or IDotNetObject. Only
        /// the DotNetObjectValue form returns a bool.
        /// </summary>
        void SetPropertyValue(string propName, IDotNetObject dnData);

        bool SetDimensions(DotNetObjectValue position, DotNetObjectValue size);

        bool IsAutoSize();

        void SuspendLayout();

        void ResumeLayout();

        void SetControlName(string name);

        void AddControl(IDotNetComponent dotNetComponent);

        void SetControlChildIndex(IDotNetComponent dotNetComponent, int index);

        bool IsQUAROVIOPanel();

        void SetQUAROVIOPanelInfo(string assemblyFullName, string typeFullName);

        bool IsControl();

        void AddControls(IDotNetComponent from);
    }

    public interface IDotNetComponentNameMappingService
    {
        void AddComponentName(IDotNetComponent component, string name);

        IDotNetComponent GetComponent(string componentName);

        string GetComponentName(IDotNetComponent component);
    }

    /// <summary>
    /// This callback interface also derives from IDotNetComponent, so an implementer has to supply
    /// every component member as well as the four callbacks.
    /// </summary>
    [ComVisible(true)]
    public interface IDotNetComponentResourceManagerVirt : IDotNetComponent, IDotNetBasicObject, IDotNetBase
    {
        void OnApplyResources(IDotNetComponent value, string objectName);

        string OnGetString(string name);

        IDotNetComponentResourceManager GetComponentResourceManager();

        bool GetComponentObject(string name, ref IDotNetObject obj);
    }

    /// <summary>
    /// InitializeSurface takes the parent window as a native-sized nint. DoBeginLoad then takes a
    /// loader created by the server's CreateDotNetBasicDesignerLoader.
    /// </summary>
    public interface IDotNetDesignSurface
    {
        /// <returns>true if success otherwise false</returns>
        bool InitializeSurface(nint parentHandle);

        string GetErrors();

        /// <summary>
        /// Loads blob and calls back to IDotNetBasicDesignerLoadVirt interface
        /// </summary>
        /// <param name="loader"> which implements IDotNetBasicDesignerLoadVirt interface</param>
        void DoBeginLoad(IDotNetBasicDesignerLoader loader);

        void Dispose();

        IDotNetDesignerHost GetDesignerHost();

        IDotNetInheritanceService GetInheritanceService();

        void InitControls();

        bool IsInheritedComponent(string componentName);

        void OnSize(int dx, int dy);

        void RefreshView();

        DotNetObjectValue GetFormScale();

        void SetRootClientSize(int dx, int dy);

        void ResetControls();

        void SetComponentLocationAndSize(IDotNetComponent component, DotNetIntPair location, DotNetIntPair size);

        void ScaleRootComponent(float width, float height);

        void SetFormReadonly(bool isReadOnly);

        void PerformSave();

        void SetComponentText(IDotNetComponent component, string newText);

        IDotNetComponentNameMappingService GetComponentNameMappingService();

        bool SetComponentFont(IDotNetComponent component, byte[] font);

        bool IsRootComponent(IDotNetComponent component);

        /// <summary>
        /// Fills the DotNetComponentInfo passed by ref and returns a bool alongside it.
        /// </summary>
        bool GetPrimarySelectionInfo(ref DotNetComponentInfo info);

        /// <summary>
        /// return array of IDotNetComponent or NULL
        /// </summary>
        /// <returns></returns>
        IDotNetComponent[] GetSelectedComponents();

        /// <summary>
        /// Takes an int value and an addValue flag rather than a DotNetObjectValue.
        /// </summary>
        void SetComponentPropertyValue(IDotNetComponent component, string name, int value, bool addValue);

        void MakeLeftAlignment(bool rootComponentBiDi);

        void MakeRightAlignment(bool rootComponentBiDi);

        void MakeHorizCenterAlignment(bool rootComponentBiDi);

        void MakeTopAlignment(bool rootComponentBiDi);

        void MakeBottomAlignment(bool rootComponentBiDi);

        void MakeVertCenterAlignment(bool rootComponentBiDi);

        void MakeSameWidth();

        void MakeSameSize();

        void MakeSameHeight();

        void MakeEvenDownSpace();

        void MakeEvenAcrossSpace();

        void MakeSizeToContent();

        /// <summary>
        /// Both this method and ChangeComponentsSize take the key as a plain int together with the
        /// same BiDi flag.
        /// </summary>
        void MoveComponentsPosition(int key, bool rootComponentBiDi);

        void ChangeComponentsSize(int key, bool rootComponentBiDi);

        bool SelectComponents(string[] names);
        
        void ResetControlsPosition(bool rootHasSize);

        void ResetDialogPosition(bool rootHasSize);

        void FlipComponent(IDotNetComponent baseComponent, bool formIsFlipped, bool isForm, bool setValueToPassolo);

        void AddContextMenuAction(EDotNetFormMenuAction action, string label);
    }

    /// <summary>
    /// Callbacks from the design surface to its COM client. InterfaceIsIUnknown binds these methods
    /// by vtable order, so their order must match on both sides.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDotNetDesignSurfaceVirt
    {
        void OnLoaded(bool rtl);

        void OnDispose(bool disposing);

        void UpdateComponentProperties(string componentName, IDotNetComponent dotNetComponent);

        /// <summary>
        /// Callback of selecting components on the design surface
        /// </summary>
        /// <param name="names">component names</param>
        /// <param name="count">number of component names</param>
        void OnSelectComponents(string[] names, int count);

        /// <summary>
        /// returns true if component property value changes have to be apply in the Passolo resources (for example PassoloDesigner)
        /// </summary>
        /// <param name="propName">property name</param>
        /// <returns>true of false</returns>
        bool MustSaveChangedValue(
            string propName
            );

        /// <summary>
        /// sets the changed value in Passolo resources
        /// </summary>
        /// <param name="componentName">component name</param>
        /// <param name="propName">property name</param>
        /// <param name="dotNetValue">property value</param>
        /// <param name="assemblyQualifiedName"></param>
        void SaveChangedValue(
            string componentName,
            string propName,
            DotNetObjectValue dotNetValue,
            string assemblyQualifiedName
        );

        void SetValueToPassolo(string componentName,
            string memberName,
            DotNetObjectValue value,
            string componentType);

        bool OnComponentChanged(IDotNetComponent changedComponent,
            string componentName,
            string changedMemberName);

        int GetComponentHasSizeAndPosition(string componentName);

        /// <summary>
        /// The scaled dimension comes back through the ref DotNetObjectValue, and the bool is
        /// returned beside it.
        /// </summary>
        bool GetOriginalScaledDimension(string controlName, ref DotNetObjectValue dim, string propName);

        /// <summary>
        /// The property names come back as a new array through the ref parameter.
        /// </summary>
        bool GetFlippedTokenPropertyNames(string ctlName, bool formIsFlipped, ref string[] propNames);

        void OnContextMenuAction(EDotNetFormMenuAction action, string info);
    }

    public interface IDotNetDesignerHost
    {
        IDotNetComponent GetRootComponent();
    }

    public interface IDotNetDesignerLoaderHost
    {
        IDotNetInheritanceService GetInheritanceService();

        IDotNetComponentNameMappingService GetComponentNameMappingService();

        IDotNetDesignerHost GetDesignerHost();

        void EndLoad(string resourceName);

        IDotNetComponent CreateRootComponent(bool isForm);

        IDotNetComponent CreateComponent(IDotNetType type);

        IDotNetComponent CreateQUAROVIOPanelComponent(string err);
    }

    public interface IDotNetEditorController
    {
        void ApplyResources(IDotNetComponent value, string[] propertyNames);

        IDotNetCheckForm CreateFormChecker(ICheckOptions options, bool isTranslation);

        IDotNetObject GetResourceFromBinary(byte[] data, string resType);
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDotNetEditorControllerVirt
    {
        string GetControlResourceName(string controlName);

        bool GetTokenPropertyValue(string propName, string propAssemblyQualifiedName, ref DotNetObjectValue value);

        bool ResourceExists(string controlName);

        IDotNetObject ExternalReference(string reference);
    }

    [ComVisible(true)]
    public interface IDotNetErrors
    {
        void AddWarning(string message);

        void AddError(string mesage);

        bool AddMissingAssembly(string name);

        string GetErrors();
    }

    [ComVisible(true)]
    public interface IDotNetFoldComplexPropertyVisitor
    {
        bool OnGetPropertyValue(IDotNetWFProperty dotNetProperty, string propertyID, bool isSimple, ref object propertyObj);
    }

    [ComVisible(true)]
    public interface IDotNetFormBinaryReference
    {
        string Reference { get; }
    }

    public interface IDotNetInheritanceService
    {
        void SetModifiableFlag(int modifiable);
    }

    [ComVisible(true)]
    public interface IDotNetLog
    {
        bool IsEnabled();

        string GetLogFile();
    }

    [ComVisible(true)]
    public interface IDotNetObject : IDotNetBasicObject, IDotNetBase
    {
        string GetTypeName();

        string GetTypeFullName();

        string GetTypeAssemblyQualifiedName();

        string GetToString();

        int GetToInt();

        byte[] GetToByteArray();

        int GetToObjectArrayLength();

        object GetToObjectArrayItem(int index);

        string GetObjectIsComplexProperty();

        DotNetObjectValue GetObjectValue(string id, bool localizable);

        void SetObjectValue(DotNetObjectValue val, ref bool changed);

        IDotNetObject SerializeObject(ref bool ok);

        void SetObjectValue(IDotNetObject dotNetObj, ref bool changed);

        IDotNetObject ConvertFromInvariantString(string componentTypeName, string property);

        IDotNetObject GetStringObjectPairValueIfAny();

        string GetStringObjectPairKeyIfAny();

        IDotNetObject InvokeMethod(IDotNetBase dotNetTarget, object[] args);

        bool IsString();

        byte[] SerializeImageListStreamer();

        byte[] ConvertImageToBytes(string typeString);

        string GetImageBinaryType();

        IDotNetStream GetStream();

        bool TypeIs(string typeName);

        IDotNetComponent GetAsControl();

        string GetFormBinaryReference();

        IDotNetObject ConvertImageFromBytes(byte[] data);
    }

    /// <summary>
    /// GetProp takes two indexes. GetPropName hands back a listCount through a ref parameter
    /// alongside the name, and GetProp fills its info struct by ref.
    /// </summary>
    public interface IDotNetObjectComplexPropertyExpander
    {
        int GetCount();

        string GetPropName(int i, ref int listCount);

        bool GetProp(int i, int j, ref DotNetObjectComplexPropertyExpanderInfo info);
    }

    /// <summary>
    /// Position and Length are long, and SetPosition takes a long, so streams longer than the int
    /// range can be addressed.
    /// </summary>
    [ComVisible(true)]
    public interface IDotNetStream
    {
        bool CanRead { get; }

        long Length { get; }

        long Position { get; }

        /// <summary>
        /// The buffer is passed by ref. Over COM the array is therefore marshalled in both
        /// directions, and the callee may hand back a different array.
        /// </summary>
        int Read(ref byte[] buffer, int offset, int count);

        void SetPosition(long pos);

        /// <summary>
        /// The bool argument is unicodeEncoding. It is chosen when the reader is created, not on
        /// each read.
        /// </summary>
        IDotNetBinaryReader CreateDotNetBinaryReader(bool unicodeEncoding);
    }

    [ComVisible(true)]
    public interface IDotNetType : IDotNetBase
    {
        string GetFullName();

        string GetAssemblyQualifiedName();

        DotNetCoreSupportResult TryActivatorCreateInstance(object[] args, bool keepValue);

        bool IsLocalizable();

        /// <summary>
        /// If the property name is not from an known type then we must return -1. If
        /// properties are localizable we must return 1, otherwise 0
        /// </summary>
        /// <param name="propertyname"></param>
        /// <returns>see remarks</returns>
        int IsLocalizableProperty(string propertyname);

        bool IsInheritedFromComponent();

        int InheritedFrom();

        IDotNetObject GetConstructorInfo(IDotNetType[] parameters);

        IDotNetObject GetMethodInfo(string methodName, IDotNetType[] parameters);

        /// <summary>
        /// The result is a DotNetObjectCallResult struct, not a bare result. The parameter types
        /// and the argument values come in as two separate arrays.
        /// </summary>
        DotNetObjectCallResult CallMethod(IDotNetBase target, string declaringType, string methodName, IDotNetType[] parameters, object[] args);

        DotNetCoreSupportAssignableFromInfo AssignableFromInfo();

        bool IsAssignableFrom(IDotNetType type);

        PropertyAttrType GetPropertyAttrType(string propertyName);

        /// <summary>
        /// Both output arrays come back through ref parameters, and the bool is returned beside
        /// them.
        /// </summary>
        bool GetPropertyEnumValues(string propertyName, ref int[] values, ref string[] labels);

        string GetPropertyTypeAssemblyQualifiedName(string pid);

        bool IsItemObjectCollection(string fieldName);

        IDotNetType GetBaseType();

        IDotNetObject ActivatorCreateInstance();

        IDotNetObject EnumToObject(int value);

        IDotNetObject ConvertFromInvariantString(string invariantStr);
    }

    [ComVisible(true)]
    public interface IDotNetWFProperty
    {
        object GetObject();
    }

    [ComVisible(true)]
    public interface IDotNetXAssemblyLoader
    {
        void Init(IDotNetAssemblyManager assemblyManager);

        void Done();

        bool LoadMainFile(IDotNetErrors errors);
    }

    public interface ILayoutProperty
    {
        string Name { get; }

        bool IsAttachedProperty { get; }

        IBamlProperty ParserProperty { get; }

        IBamlDependencyProperty Dependency { get; }

        IBamlTypeConverter TypeConverter { get; }
    }

    [ComVisible(true)]
    public interface ILocalizabilityResolver
    {
        bool IsLocalizable { get; }

        bool IsTextual { get; }

        void InitializeRequest(IBamlElement parent, IBamlProperty property);
    }

    /// <summary>
    /// Adds DerivesFrom and GetElementRootType to the base resolver.
    /// IBamlManager.CreateLocalizabilityResolver produces this extended form.
    /// </summary>
    [ComVisible(true)]
    public interface ILocalizabilityResolverEx : ILocalizabilityResolver
    {
        bool DerivesFrom(IAssemblyNameReference assembly, string type, string baseType);

        ElementRootType GetElementRootType(IBamlElement rootElement);
    }

    public interface IPSLPanel
    {
        string ExceptionMessage { set; get; }

        string AssemblyFullName { set; get; }

        string TypeFullName { set; get; }
    }

    public interface IPropertyDeclaration
    {
        ITypeDeclaration GetTypeDeclaration { get; }

        string Name { get; }
    }

    /// <summary>
    /// ReadOnly, ListIndex and LinkedResourceName are each exposed as an IsNull flag plus plain
    /// value properties, rather than as nullable types.
    /// </summary>
    public interface IResourceElement
    {
        string ElementPropertyName { get; }

        string DisplayId { get; }

        bool IsReadOnlyIsNull { get; }

        bool IsReadOnlyValue { get; }

        string TextValue { get; }

        bool ListIndexIsNull { get; }

        int ListIndexValue { get; }

        string LocalizationComment { get; }

        string LocalizationAttributes { get; }

        bool LinkedResourceNameIsNull { get; }

        string LinkedResourceNameName { get; }

        string LinkedResourceNameFullName { get; }

        IBamlProperty ElementDefinition { get; }

        IBamlProperty GetProperty(int index);

        void SetText(string text);
    }

    /// <summary>
    /// Elements are fetched one at a time by an int index through GetElement, and the interface has
    /// no count member.
    /// </summary>
    public interface IResourceTree
    {
        bool IsApplicationDefinition { get; }

        IResourceElement GetElement(int index);
    }

    public interface ITypeDeclaration
    {
        string Name
        {
            get;
        }

        string Namespace
        {
            get;
        }

        bool IsCustomType
        {
            get;
        }

        IAssemblyNameReference Assembly
        {
            get;
        }
    }

    /// <summary>
    /// A COM-visible interface that an IWpfEditor is created with through IBamlView.CreateEditor.
    /// Every member is keyed by an element uid string.
    /// </summary>
    [ComVisible(true)]
    public interface IWpfDataExchange
    {
        bool HasPropertyValue(string uid, string propertyName);

        bool HasLayoutProperty(string uid, ILayoutProperty layoutProperty);

        string GetPropertyValue(string uid, string propertyName);

        void SetLayoutProperty(string uid, ILayoutProperty property, string value);
    }

    /// <summary>
    /// Raw property bytes arrive as byte[] together with a string value. Two of the setters return
    /// whether they took the value.
    /// </summary>
    public interface IWpfEditor
    {
        void Close();

        void BeginUpdateUid(string uid);

        void EndUpdate();

        void SetPropertyData(byte[] raw, string text, int listIndex);

        bool SetValidatedPropertyData(byte[] raw, string valueStr);

        void SetSize(int width, int height);

        void SelectElement(string uid);

        bool SetPropertyDataIfTranslationValid(byte[] raw, string valueStr);
    }

    #endregion interfaces
}

#region data

namespace DotNetCoreSupport.Common.Editor
{
    /// <summary>
    /// Every member after Modifiable = 0 is a distinct power of two, from 1 up to 128. Combinations
    /// therefore stay unambiguous: PrivateDeclaration | Inherited is 2 + 32 = 34.
    /// </summary>
    public enum ModifiableFlags
    {
        Modifiable,
        CodeInitialized = 1,
        PrivateDeclaration = 2,
        InnerControl = 4,
        LocalDeclaration = 8,
        PropertyDeclaration = 16,
        Inherited = 32,
        Unevaluated = 64,
        BaseClassHandling = 128
    }
}

namespace Pass.BamlParser
{
    /// <summary>
    /// The underlying type is short. The values are given explicitly and out of declaration order:
    /// Default = 0, XmlLang = 1, XmlSpace = 2 and RuntimeName = 3.
    /// </summary>
    internal enum BamlAttributeUsage : short
    {
        Default,
        RuntimeName = 3,
        XmlLang = 1,
        XmlSpace = 2
    }
}

#endregion data
