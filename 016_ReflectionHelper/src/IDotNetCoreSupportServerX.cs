/*
 * COM entry point of the support server. A caller first obtains an assembly loader for a parse
 * target. It then looks up types, creates objects and arrays, reads and writes resources, and
 * builds BAML apps. The designer loader, design surface, component resource manager and editor
 * controller factories each take a parent callback object, through which the created part calls
 * back into the caller.
 */
using DnDotNet.ReflectionHelper;
using DotNetCoreSupport.Common;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Because the interface is InterfaceIsIUnknown, COM callers bind by vtable slot. Inserting or
/// reordering members shifts every later slot and breaks existing clients.
/// </summary>
[ComVisible(true)]
[Guid("6B37DBA5-C681-4512-8861-16A41CF20774")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IDotNetCoreSupportServerX
{
	string GetVer();

	void InitLogger(IDotNetLog logger);

	IDotNetXAssemblyLoader GetAssemblyLoader(DotNetParseTarget parseTarget);

	void Reset();

	void LoadPresentationFrameworkAsm(string fullName, string altFullName);

	DotNetCoreSupportResult GetType(string name);

	IDotNetType GetTypeFromAssembly(string assemblyFile, string typeFullName);

	DotNetCoreSupportResult GetSpecialType(DotNetCoreSupportSpecialType specialType);

	DotNetCoreSupportResult CreateObjectInvariant(string typeName, string value);

	DotNetCoreSupportResult CreateObject(DotNetObjectValue value);

	DotNetCoreSupportResult CreateArrayInstance(IDotNetType elementType, int size);

	void SetArrayValue(IDotNetObject array, IDotNetBase value, int index);

	/// <summary>
	/// Unlike SetArrayValue, this returns a string, so the caller can receive a message about the
	/// assignment.
	/// </summary>
	string SetArrayValueEx(IDotNetObject array, IDotNetBase value, int index);

	DotNetCoreSupportResultString GetDefaultPropertyValue(string typeName, string propertyName);

	DotNetCoreSupportResultObjects DeserializeResource(byte[] streamData);

	IDotNetCoreResourceWriter GetResourceWriter(string fileName);

	IDotNetBasicDesignerLoader CreateDotNetBasicDesignerLoader(IDotNetBasicDesignerLoaderVirt parent);

	IDotNetDesignSurface CreateDotNetDesignSurface(IDotNetDesignSurfaceVirt parent);

	IDotNetComponentResourceManager CreateDotNetComponentResourceManager(IDotNetComponentResourceManagerVirt parent);

	IDotNetEditorController CreateDotNetEditorController(IDotNetEditorControllerVirt parent);

	/// <summary>
	/// The tracer argument is the kind returned by GetPropertyRecursionTracer.
	/// </summary>
	IDotNetObjectComplexPropertyExpander GetObjectComplexPropertyExpander(IDotNetRecursionTracer tracer, IDotNetObject dotNetObj);

	IDotNetRecursionTracer GetPropertyRecursionTracer();

	void VisitWFComplexProperty(IDotNetFoldComplexPropertyVisitor visitor, IDotNetWFProperty complexProperty);

	IDotNetStream CreateDotNetStream(byte[] bytes);

	IBamlParserApp CreateBamlApp();

	IDotNetObject AllocObject(object value);
}
