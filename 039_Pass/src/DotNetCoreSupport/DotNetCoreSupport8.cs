/*
 * Hands native callers, through COM, wrappers around .NET 8 runtime types and objects, and
 * factories for designer, resource, BAML, stream and logging helpers. GetType resolves names
 * through the loader stored by GetAssemblyLoader, so that call must come first; before it, the
 * null loader throws and GetType returns an error result. Lookups and conversions wrap a raw Type
 * or object in DotNetType or DotNetObject and then in a DotNetCoreSupportResult, and several
 * methods turn exceptions into error results instead of throwing. Default property values are read
 * from DefaultValueAttribute metadata, with enum values rebuilt through the property type's
 * converter. A separate ITypeResolutionService maps two tab designer names to local designer types
 * and resolves other names with Type.GetType.
 */
using DotNetCoreSupport.Common;
using DotNetCoreSupport.Common.Editor;
using Pass.BamlParser.App;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DotNetCoreSupport
{
    /// <summary>
    /// COM clients find this class by the fixed GUID, so changing it breaks any client that creates
    /// the class by that GUID.
    /// </summary>
    [ComVisible(true), Guid("8AD12CF8-AC4A-452F-84DC-205A272465FE")]
    public class DotNetCoreSupportServer8 : IDotNetCoreSupportServerX
    {
        /// <summary>
        /// Null until GetAssemblyLoader runs. Each call to GetAssemblyLoader replaces it, and
        /// GetType reads it.
        /// </summary>
        private DotNetXAssemblyLoader AssemblyLoader;

        public string GetVer()
        {
            return "8";
        }

        public IDotNetXAssemblyLoader GetAssemblyLoader(DotNetParseTarget parseTarget)
        {
            // Any earlier loader is dropped, so later GetType calls resolve only against the
            // newest parse target.
            AssemblyLoader = DotNetXAssemblyLoader.CreateAssemblyLoader(parseTarget);
            return AssemblyLoader;
        }

        public void Reset()
        {
            DotNetComponent.ResetStatic();
        }

        private IDotNetType AllocType(Type type)
        {
            IDotNetType t = new DotNetType(type);
            return t;
        }

        private DotNetCoreSupportResult SaveType(Type type)
        {
            return DotNetCoreSupportResult.GetResult(AllocType(type));
        }

        public DotNetCoreSupportResult GetType(string name)
        {
            try
            {
                // A failed resolution comes back as a DotNetXType carrying an error, not as an
                // exception, so IsError must be checked before reading Type.
                DotNetXType? vType = AssemblyLoader.ResolveType(name);
                if (vType.IsError())
                    return DotNetCoreSupportResult.GetError(
                        vType.Error, DotNetCoreExceptionCode.Exception);
                return SaveType(vType.Type);
            }
            catch (Exception e)
            {
                // This also catches the NullReferenceException raised when GetAssemblyLoader was
                // never called.
                return DotNetCoreSupportResult.GetError(e);
            }
        }

        public IDotNetType GetTypeFromAssembly(string assemblyFile, string typeFullName)
        {
            return DotNetCoreFrameworkCommon.GetTypeFromAssembly(assemblyFile, typeFullName);
        }

        public DotNetCoreSupportResult GetSpecialType(DotNetCoreSupportSpecialType specialType)
        {
            Type? type = DotNetCoreFrameworkCommon.GetSpecialType(specialType);
            // GetSpecialType returns null for a value it does not map, and the error message then
            // names that enum value.
            if (type == null)
                return DotNetCoreSupportResult.GetError(
                    "bad type " + specialType.ToString(),
                    DotNetCoreExceptionCode.Exception);
            return SaveType(type);
        }

        public IDotNetObject AllocObject(object obj)
        {
            IDotNetObject obj2 = new DotNetObject(obj);
            return obj2;
        }

        public DotNetCoreSupportResult SaveObject(object obj)
        {
            return DotNetCoreSupportResult.GetResult(AllocObject(obj));
        }

        public DotNetCoreSupportResult CreateObject(DotNetObjectValue value)
        {
            object? vObj = DotNetCoreFrameworkCommon.GetValueObject(value);
            return SaveObject(vObj);
        }

        public DotNetCoreSupportResult CreateArrayInstance(IDotNetType elementType, int size)
        {
            object? obj = DotNetCoreFrameworkCommon.CreateArrayInstance(elementType, size);
            return SaveObject(obj);
        }

        public DotNetCoreSupportResult CreateObjectInvariant(string typeName, string value)
        {
            try
            {
                // Type.GetType finds a name without an assembly part only in the calling assembly
                // or the core library. A null type makes GetConverter throw ArgumentNullException,
                // which the catch turns into an error result.
                Type? type = Type.GetType(typeName);
                // The invariant culture keeps parsing the same on every machine. For example,
                // "System.Int32" with "42" gives a boxed 42 through Int32Converter.
                object? obj = TypeDescriptor.GetConverter(type!).
                    ConvertFromInvariantString(value);
                return SaveObject(obj!);
            }
            catch (Exception e)
            {
                return DotNetCoreSupportResult.GetError(e);
            }
        }

        public DotNetCoreSupportResultString GetDefaultPropertyValue(
            string typeName, string propertyName)
        {
            try
            {
                (object? propVal, string sPropType) = GetDefaultPropertyValueObject(
                    typeName, propertyName);
                // Null stands for a missing type, a missing property, a missing attribute or an
                // attribute whose value is null. All four cases give the same "no default value"
                // error.
                if (propVal == null)
                {
                    DotNetCoreSupportResultString res2 = new ();
                    res2.Result = DotNetCoreSupportResult.GetError(
                        "no default value", DotNetCoreExceptionCode.Exception);
                    return res2;
                }

                IDotNetObject obj = new DotNetObject(propVal);
                // The assembly-qualified type name travels with the value so the caller can
                // rebuild the property's real type.
                return new DotNetCoreSupportResultString(
                    DotNetCoreSupportResult.GetResult(obj), sPropType);
            }
            catch (Exception e)
            {
                return new DotNetCoreSupportResultString(e);
            }
        }

        /// <summary>
        /// Returns the DefaultValueAttribute value of a public property and the assembly-qualified
        /// name of its type, or null and an empty string when any lookup step fails.
        /// </summary>
        private static (object? propVal, string sPropType)
            GetDefaultPropertyValueObject(string typeName, string propertyName)
        {
            Type? type = Type.GetType(typeName);
            if (type == null)
                return new (null, string.Empty);

            PropertyInfo? info = type.GetProperty(propertyName);
            if (info == null || info.PropertyType == null)
                return new (null, string.Empty);

            object? propVal = GetPropDefaultValueAttribute(info);
            if (propVal == null)
                return new (null, string.Empty);

            // Enum property types have System.Enum as their base type, and that base type name is
            // how an enum property is detected here.
            string? itemBaseType = info.PropertyType?.BaseType?.FullName;
            string sPropType;
            if (!string.IsNullOrEmpty(itemBaseType) &&
                info.PropertyType != null &&
                (itemBaseType.Equals("System.Enum") ||
                itemBaseType.Equals("System.FlagsAttribute")))
            {
                // Attribute metadata stores an enum argument as its underlying integer. For
                // example, a stored 2 becomes "2", which the enum converter parses back into the
                // member whose value is 2.
                string sItemValue = string.Format("{0}", propVal);
                propVal = TypeDescriptor.GetConverter(info.PropertyType)
                    .ConvertFromInvariantString(sItemValue);
                sPropType = info.PropertyType.AssemblyQualifiedName ?? string.Empty;
            }
            else
                sPropType = propVal.GetType().AssemblyQualifiedName ?? string.Empty;
            return new (propVal, sPropType);
        }

        private static object? GetPropDefaultValueAttribute(PropertyInfo pd)
        {
            // CustomAttributeData reads attribute metadata without building attribute instances.
            // The attribute type is matched by full name, not by type identity.
            foreach (CustomAttributeData cad in pd.CustomAttributes)
            {
                string? atributeTypeName = cad.Constructor?.DeclaringType?.FullName;
                if (atributeTypeName == null)
                    continue;
                // Only single-argument constructors match, so the (Type, string) form of
                // DefaultValueAttribute is skipped. The first match wins.
                if (atributeTypeName.Equals(
                    "System.ComponentModel.DefaultValueAttribute") &&
                    cad.ConstructorArguments.Count == 1)
                {
                    CustomAttributeTypedArgument values =
                        cad.ConstructorArguments[0];
                    return values.Value;
                }
            }
            return null;
        }

        public void SetArrayValue(IDotNetObject array, IDotNetBase value, int index)
        {
            DotNetCoreFrameworkCommon.SetArrayValue(array, value, index);
        }

        public string SetArrayValueEx(IDotNetObject array, IDotNetBase value, int index)
        {
            return DotNetCoreFrameworkCommon.SetArrayValueEx(array, value, index);
        }

        // ResourceService
        public DotNetCoreSupportResultObjects DeserializeResource(byte[] streamData)
        {
            try
            {
                // The stream wraps the caller's array read-only and is disposed once Deserialize
                // returns, so reading must finish within that call.
                using (MemoryStream stream = new MemoryStream(streamData, writable: false))
                {
                    return DotNetCoreResourceReader.Deserialize(stream, this);
                }
            }
            catch (Exception e)
            {
                return new DotNetCoreSupportResultObjects(e);
            }
        }

        public IDotNetCoreResourceWriter GetResourceWriter(string fileName)
        {
            return new DotNetCoreResourceWriter(fileName);
        }

        // Editor
        public IDotNetDesignSurface CreateDotNetDesignSurface(IDotNetDesignSurfaceVirt parent)
        {
            try
            {
                // SetCompatibleTextRenderingDefault throws once any window exists, so the
                // exception is ignored to let later design surfaces still be created.
                Application.SetCompatibleTextRenderingDefault(false);
            }
            catch { }
            return new DotNetDesignSurface(parent);
        }

        public IDotNetBasicDesignerLoader CreateDotNetBasicDesignerLoader(
            IDotNetBasicDesignerLoaderVirt parent)
        {
            return new DotNetBasicDesignerLoader(parent);
        }

        public IDotNetComponentResourceManager CreateDotNetComponentResourceManager(
            IDotNetComponentResourceManagerVirt parent)
        {
            return new DotNetComponentResourceManager(parent);
        }

        public IDotNetEditorController CreateDotNetEditorController(
            IDotNetEditorControllerVirt parent)
        {
            return new DotNetEditorController(parent);
        }


        // Expanding
        public IDotNetObjectComplexPropertyExpander GetObjectComplexPropertyExpander(
            IDotNetRecursionTracer tracer, IDotNetObject dotNetObj)
        {
            return new DotNetObjectComplexPropertyExpander(tracer, dotNetObj);
        }

        public IDotNetRecursionTracer GetPropertyRecursionTracer()
        {
            return new DotNetRecursionTracer();
        }

        public void VisitWFComplexProperty(IDotNetFoldComplexPropertyVisitor visitor,
                IDotNetWFProperty complexProperty)
        {
            DotNetCoreFrameworkCommon.VisitWFComplexProperty(visitor, complexProperty);
        }

        // PresentationFramework, WPF only
        public void LoadPresentationFrameworkAsm(string fullName, string altFullName)
        {
            DotNetCoreFrameworkCommon.LoadPresentationFrameworkAsm(fullName, altFullName);
        }

        public IBamlParserApp CreateBamlApp()
        {
            return new BamlHelper();
        }

        // logging
        public void InitLogger(IDotNetLog logger)
        {
            DotNetLog.Enable(logger);
        }

        public IDotNetStream CreateDotNetStream(byte[] bytes)
        {
            // MemoryStream uses the given array directly without copying it, so writes through the
            // stream change the caller's bytes, and the stream cannot grow past that array's
            // length.
            MemoryStream str = new (bytes);
            return new DotNetStream(str);
        }

        /// <summary>
        /// Each member other than Normal is a separate bit, so values can be combined with bitwise
        /// OR. Normal, at zero, means no bit is set.
        /// </summary>
        private enum ControlType
        {
            Normal = 0x0,
            MainMenu = 0x1,
            PopupMenu = 0x2,
            MenuItem = 0x4,
            TabControl = 0x8,
            TabPage = 0x10,
        }
    }

    /// <summary>
    /// Type resolver for the designer host. Only the single-argument GetType does real work. Every
    /// other member logs an error and returns null or nothing.
    /// </summary>
    internal class DotNetCoreTypeResolutionService : ITypeResolutionService
    {
        [return: DynamicallyAccessedMembers(
            DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)]
        public Type? GetType([DynamicallyAccessedMembers(
            DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] string name)
        {
            // Matching only the prefix up to the comma lets any assembly qualification after it
            // still map to the local TabControlDesigner and TabPageDesigner types.
            if (name.StartsWith("System.Windows.Forms.Design.TabControlDesigner,"))
            {
                return typeof(TabControlDesigner);
            }
            if (name.StartsWith("System.Windows.Forms.Design.TabPageDesigner,"))
            {
                return typeof(TabPageDesigner);
            }
            // Unresolved names are logged and give null rather than an exception.
            Type? type = Type.GetType(name);
            if (type == null)
            {
                DotNetLog.Info("Cannot solve Type ", name);
            }
            return type; 
        }

        private void NotImplemented()
        {
            // Each unimplemented member routes through here, so one log message marks every call
            // to them.
            DotNetLog.Error("TypeResolutionService not implemented", true);
        }
        
        public Assembly? GetAssembly(AssemblyName name) 
        {
            NotImplemented();
            return null; 
        }

        public Assembly? GetAssembly(AssemblyName name, bool throwOnError) 
        {
            NotImplemented();
            return null;
        }

        public string? GetPathOfAssembly(AssemblyName name)
        {
            NotImplemented();
            return null; 
        }

        [return: DynamicallyAccessedMembers(
            DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)]
        public Type? GetType([DynamicallyAccessedMembers(
            DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] string name,
    	    bool throwOnError) 
        {
            NotImplemented();
            return null;
        }

        [return: DynamicallyAccessedMembers(
            DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)]
        public Type? GetType([DynamicallyAccessedMembers(
            DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] string name,
            bool throwOnError, bool ignoreCase) 
        {
            NotImplemented();
            return null;
        }

        public void ReferenceAssembly(AssemblyName name)
        {
            NotImplemented();
        }
    
    }
}
