using System.Drawing;
using System;
using ReflectionHelper.Assembly;
using DotNetCoreSupport.Common;
using System.Runtime.InteropServices;

namespace DnDotNet.ReflectionHelper
{
	/// <summary>
	/// Flags: levels combine, for example Symbols | ControlFlow = 5.
	/// </summary>
	[Flags]
	public enum ObfuscationLevel
	{
		None = 0,
		Symbols = 1,
		StringConstants = 2,
		ControlFlow = 4
	}

	/// <summary>
	/// Flags: both schemes together are 3.
	/// </summary>
	[Flags]
	public enum ResourceReaderScheme
	{
		None = 0,
		Framework1X = 1,
		Framework2X = 2,
		Resx = 4
	}

	/// <summary>
	/// Flipped follows PARENT, so it is 3.
	/// </summary>
	public enum enmDotNetTokenProperties
	{
		TYPE = 1,
		PARENT = 2,
		Flipped,
		SourceFile,
		tsDotNetColumn_9 = TYPE,
		tsDotNetParent = PARENT,
		tsDotNetColumn_10 = Flipped,
		ControlIsFlipped = Flipped
	}

	public enum enmBinaryType
	{
		Binary,
		ImageStream,
		Icon,
		Cursor,
		Bitmap,
		GIF,
		EMF,
		WMF,
		JPEG,
		PNG,
		XML,
		HTM,
		TXT,
		Other
	}

	[Flags]
	public enum AssemblyResolvingFlags
	{
		None = 0,
		Unresolved = 1,
		Retargetable = 2
	}

	/// <summary>
	/// Serializable, so renumbering members would break stored values.
	/// </summary>
	[Serializable]
	[Flags]
	public enum ResolvingFlags
	{
		Resolved = 0,
		Unresolved = 1,
		UnresovledDependecy = 2,
		InstantiationError = 4,
		Retargeted = 8,
		Inherited = 16,
		AddedByAddRage = 32,
		DefaultValue = 64,
		/// <summary>
		/// Equals UnresovledDependecy | InstantiationError (2 | 4); plain Unresolved (1) is not
		/// included, so a test against this mask misses it.
		/// </summary>
		AnyUnresolved = 6,
		Community = 128
	}

	/// <summary>
	/// Values are powers of two, so they can be combined like flags although the enum is not marked
	/// Flags.
	/// </summary>
	[Serializable]
	public enum ControlType
	{
		Normal = 0,
		MainMenu = 1,
		PopupMenu = 2,
		MenuItem = 4,
		TabControl = 8,
		/// <summary>
		/// 0x10 is 16.
		/// </summary>
		TabPage = 0x10,
		IconMenu = 0x20,
		ImageList = 0x40,
		OpenFileDialog = 0x80,
		SaveFileDialog = 0x100,
		T_Template = 0x200,
		T_DataTree = 0x400,
		T_Bitmap = 0x800,
	}
}
#if DOTNETCORESUPPORT_OWN_CONTRACT // the contract is built from 039 (DotNetCoreSupport)
namespace DotNetCoreSupport.Common
{
	public enum DefaultAssemblyID
	{
		PresentationFramework,
		PresentationCore,
		WindowsBase,
		System,
		Mscorlib
	}

	public enum ElementRootType
	{
		Unknown,
		Window,
		StackPanel,
		Page,
		UserControl,
		Visual
	}

	public enum EIssueType
	{
		TextFitsSize,
		OutsideParent,
		Mnemonic,
		Overlapped
	}

	/// <summary>
	/// Implicit values continue from the last explicit one: Framework11 is 2, Framework30 is 4 and
	/// NET90 is 12. Ordering comparisons depend on this sequence.
	/// </summary>
	public enum DotNetVersion
	{
		UnknownFramework = 0,

		Framework10 = 1,

		Framework11,

		Framework20 = 3,

		Framework30,

		Framework35,

		Framework40,

		Core30,

		NET50,

		NET60,

		NET70,

		NET80,

		NET90
	}

	public enum DotNetCoreSupportSpecialType
	{
		Panel,
		QUAROVIOPanel,
		Form,
		RightToLeft
	}

	public struct DotNetObjectResult
	{
		public IDotNetObject Object;

		public DotNetCoreSupportResult Result;
	}

	public struct DotNetParseTarget
	{
		public FrameworkVersion Framework;

		public string MainDllFile;
	}

	/// <summary>
	/// Position X, Y and size Dx, Dy of a component, as filled in by GetPrimarySelectionInfo.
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

	public struct DotNetObjectCallResult
	{
		public DotNetCoreSupportResult Result;

		public bool SaveRet;

		public bool IsSetName;
	}

	public enum DotNetCoreSupportAssignableFromInfo
	{
		Unknown,
		Menu,
		DataSet,
		IComponent,
		Other
	}

	/// <summary>
	/// COM-visible interfaces cross the COM boundary, so their member order is part of the
	/// contract.
	/// </summary>
	[ComVisible(true)]
	public interface IDotNetLog
	{
		bool IsEnabled();

		string GetLogFile();
	}

	[ComVisible(true)]
	public interface IDotNetAssembly
	{
		string AssemblyPath { get; }

		bool IsSystem { get; }

		string Error { get; }

		bool IsError();
	}

	[ComVisible(true)]
	public interface IDotNetAssemblyManager
	{
		IDotNetXAssemblyLoader GetLoader { get; }

		IDotNetErrors GetMessages { get; }

		/// <summary>
		/// Returns a file name; how the conversion works is not defined by this interface.
		/// </summary>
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

	[ComVisible(true)]
	public interface IDotNetErrors
	{
		void AddWarning(string message);

		void AddError(string mesage);

		/// <summary>
		/// Returns a bool, which can tell the caller whether the name was recorded.
		/// </summary>
		bool AddMissingAssembly(string name);

		string GetErrors();
	}

	[ComVisible(true)]
	public interface IDotNetBasicObject : IDotNetBase
	{
		bool IsNull();

		bool GetTypeIsDerivedFromControl();

		bool GetFormIsAssignableFromObject();

		IDotNetType GetObjectType();
	}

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
		/// The ok parameter reports whether deserialization succeeded, because the result object
		/// alone may not show it.
		/// </summary>
		IDotNetObject DeserializeBamlData(short serializerTypeId, ref bool ok);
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

		/// <summary>
		/// changed is set by reference so callers can tell whether a new value was actually
		/// applied.
		/// </summary>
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

	[ComVisible(true)]
	public interface IDotNetStream
	{
		bool CanRead { get; }
		long Length { get; }
		long Position { get; }
		/// <summary>
		/// buffer is passed by reference so the callee can fill or replace it across the interop
		/// boundary.
		/// </summary>
		int Read(ref byte[] buffer, int offset, int count);
		void SetPosition(long pos);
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
		/// Returns an int instead of a bool, so it can carry more than two states.
		/// </summary>
		int IsLocalizableProperty(string propertyname);

		bool IsInheritedFromComponent();

		int InheritedFrom();

		IDotNetObject GetConstructorInfo(IDotNetType[] parameters);

		IDotNetObject GetMethodInfo(string methodName, IDotNetType[] parameters);

		DotNetObjectCallResult CallMethod(IDotNetBase target, string declaringType, string methodName, IDotNetType[] parameters, object[] args);

		DotNetCoreSupportAssignableFromInfo AssignableFromInfo();

		bool IsAssignableFrom(IDotNetType type);

		PropertyAttrType GetPropertyAttrType(string propertyName);

		/// <summary>
		/// Fills the two arrays by reference; values and labels are expected to match by index.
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
	public interface IDotNetFormBinaryReference
	{
		string Reference { get; }
	}

	[ComVisible(true)]
	public interface IDotNetWFProperty
	{
		object GetObject();
	}

	[ComVisible(true)]
	public interface IDotNetFoldComplexPropertyVisitor
	{
		bool OnGetPropertyValue(IDotNetWFProperty dotNetProperty, string propertyID, bool isSimple, ref object propertyObj);
	}

	public enum EDotNetFormMenuAction
	{
		SizeToContent = 1,
		ShowInheritance,
		ControlException
	}

	/// <summary>
	/// Callback interface that the host implements; the design surface calls it back through
	/// IUnknown.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDotNetDesignSurfaceVirt
	{
		void OnLoaded(bool rtl);

		void OnDispose(bool disposing);

		void UpdateComponentProperties(string componentName, IDotNetComponent dotNetComponent);

		/// <summary>
		/// count gives how many entries of names are valid.
		/// </summary>
		void OnSelectComponents(string[] names, int count);

		bool MustSaveChangedValue(string propName);

		void SaveChangedValue(string componentName, string propName, DotNetObjectValue dotNetValue, string assemblyQualifiedName);

		void SetValueToPassolo(string componentName, string memberName, DotNetObjectValue value, string componentType);

		bool OnComponentChanged(IDotNetComponent changedComponent, string componentName, string changedMemberName);

		int GetComponentHasSizeAndPosition(string componentName);

		bool GetOriginalScaledDimension(string controlName, ref DotNetObjectValue dim, string propName);

		/// <summary>
		/// Returns the property names to flip for a control through propNames.
		/// </summary>
		bool GetFlippedTokenPropertyNames(string ctlName, bool formIsFlipped, ref string[] propNames);

		void OnContextMenuAction(EDotNetFormMenuAction action, string info);
	}

	public interface IDotNetBasicDesignerLoader
	{
		IDotNetDesignerLoaderHost GetLoaderHost();

		void SetModified(bool mod);

		void Flush();

		void Dispose();

		/// <summary>
		/// Returns a message text describing control problems.
		/// </summary>
		string CheckControls(IDotNetComponent root, bool issueMissingControl, bool issueMissingContainerControl);
	}

	/// <summary>
	/// Callbacks from the designer loader to the host for loading and flushing through the
	/// serialization manager.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDotNetBasicDesignerLoaderVirt
	{
		void OnPerformLoad(IDotNetDesignerSerializationManager serializationManager);

		void OnPerformFlush(IDotNetDesignerSerializationManager serializationManager);

		void Flush();

		void Dispose();
	}

	public interface IDotNetComponentNameMappingService
	{
		void AddComponentName(IDotNetComponent component, string name);

		IDotNetComponent GetComponent(string componentName);

		string GetComponentName(IDotNetComponent component);
	}

	[ComVisible(true)]
	public interface IDotNetComponentResourceManagerVirt : IDotNetComponent, IDotNetBasicObject, IDotNetBase
	{
		void OnApplyResources(IDotNetComponent value, string objectName);

		string OnGetString(string name);

		IDotNetComponentResourceManager GetComponentResourceManager();

		/// <summary>
		/// obj is returned by reference, and the bool tells whether the object was found.
		/// </summary>
		bool GetComponentObject(string name, ref IDotNetObject obj);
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

	public interface IDotNetDesignSurface
	{
		bool InitializeSurface(IntPtr parentHandle);

		string GetErrors();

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

		bool GetPrimarySelectionInfo(ref DotNetComponentInfo info);

		IDotNetComponent[] GetSelectedComponents();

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

		void MoveComponentsPosition(int key, bool rootComponentBiDi);

		void ChangeComponentsSize(int key, bool rootComponentBiDi);

		bool SelectComponents(string[] names);

		void ResetControlsPosition(bool rootHasSize);

		void ResetDialogPosition(bool rootHasSize);

		void FlipComponent(IDotNetComponent baseComponent, bool formIsFlipped, bool isForm, bool setValueToPassolo);

		void AddContextMenuAction(EDotNetFormMenuAction action, string label);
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

		bool GetTokenPropertyValue( string propName, string propAssemblyQualifiedName,ref DotNetObjectValue value);

		bool ResourceExists(string controlName);

		IDotNetObject ExternalReference(string reference);
	}

	public interface IDotNetInheritanceService
	{
		void SetModifiableFlag(int modifiable);
	}

	public interface IDotNetCheckWpf
	{
		/// <summary>
		/// index selects the issue set and name receives its label.
		/// </summary>
		ICheckIssues GetIssues(int index, ref string name);

		void PerformCheck(IWpfEditor srcEditor, IWpfEditor trgEditor);

		void Reset();
	}

	public interface IDotNetObjectComplexPropertyExpander
	{
		int GetCount();

		/// <summary>
		/// listCount returns how many entries GetProp accepts for the second index j of property i.
		/// </summary>
		string GetPropName(int i, ref int listCount);

		bool GetProp(int i, int j, ref DotNetObjectComplexPropertyExpanderInfo info);
	}

	public interface ICheckIssue
	{
		EIssueType Type { get; }
	}

	/// <summary>
	/// Adds access to control names by index for issues that involve several controls, such as
	/// overlaps.
	/// </summary>
	public interface ICheckIssueExt : ICheckIssue
	{
		string GetCtrlName(int index);
	}

	public interface ICheckIssues
	{
		ICheckIssue GetIssue(int index);
	}

	[ComVisible(true)]
	public interface ICheckOptions
	{
		bool CheckControlSize { get; }

		bool CheckControlOverlap { get; }

		bool CheckControlOutside { get; }

		bool CheckMnemonic { get; }

		bool CheckSource { get; }
	}

	public interface IDotNetCheckForm
	{
		IDotNetComponent GetForm(bool isSrc);

		ICheckIssues GetIssues(int index, ref string name);

		void PerformCheck();

		void Reset();

		void Dispose();
	}

	public interface IDotNetComponent : IDotNetBasicObject, IDotNetBase
	{
		IDotNetObject GetObject();

		void SetPropertyValue(string propertyName, string value);

		bool SetPropertyValue(string propertyName, DotNetObjectValue value);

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

	[ComVisible(true)]
	public interface IAssemblyNameReference
	{
		string FullName { get; }
	}

	public interface IBamlElement
	{
		IBamlProperty RedirectToDependendProperty(IBamlProperty property);

		ITypeDeclaration GetTypeDeclaration { get; }

		string CreateFullQualifiedName();
	}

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
	/// COM-visible entry point for BAML parsing, viewing, editing and checking.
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

		/// <summary>
		/// bamlCacheKey ties the editor to a parsed BAML entry prepared by IBamlView.Prepare.
		/// </summary>
		IWpfEditor CreateWpfEditor(string resourceName, ElementRootType rootType, int bamlCacheKey, string cultureName);

		IDotNetCheckWpf CreateWpfChecker(ICheckOptions options, bool isTranslation, IDotNetEditorControllerVirt editorControler);
	}

	public interface IBamlProcessing
	{
		ParseResultInfo ParseBamlTree(IDotNetStream stream, string name);

		IBamlResultInfo TranslateBamlTree(IDotNetStream stream, IBamlElement parseTree, IResourceTree resTree);

		/// <summary>
		/// Reverse of IBamlProperty.ToBinary.
		/// </summary>
		IBamlProperty GetPropertyFromBinary(byte[] raw);
	}

	public interface IBamlProperty
	{
		string PropertyDeclarationName { get; }

		IPropertyDeclaration GetPropertyDeclaration { get; }

		PropertyType PropertyType { get; }

		bool IsAttachedProperty { get; }

		long Offset { get; }

		string CreateFullQualifiedName();

		void SetAttachedProperty(bool isAttachedProperty);

		byte[] ToBinary();

		string ValueToString();

		void SetValue(string val);

		/// <summary>
		/// Checks a translated value before it is passed to SetValue.
		/// </summary>
		bool IsPropertyTranslationValid(string val);
	}

	public interface IBamlResultInfo
	{
		IDotNetStream Stream { get; }

		string GetMessage(int idx);
	}

	public interface IBamlView
	{
		IntPtr CreateView(IntPtr parentHandle);

		IWpfEditor CreateEditor(IWpfDataExchange dataExc, string cultureInfoName, ElementRootType rootType, int bamlCacheKey);

		/// <summary>
		/// Returns a string, which can carry an error message.
		/// </summary>
		string Prepare(int bamlCacheKey);

		void Refresh();
	}

	[ComVisible(true)]
	public interface IBamlViewVirt
	{
		void OnBeforeElementSelect(string uid);
	}
}
#endif
