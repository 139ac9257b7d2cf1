/*
 * Routes type lookup, object creation, resource handling and designer services to one of two back
 * ends: in-process reflection with Mono.Cecil metadata for .NET Framework targets, or
 * DotNetCoreManager.Server for .NET Core targets. The static IsCore flag chooses between them.
 * Reset clears the shared caches and sets IsCore to false. PrepareFramework or
 * PrepareFrameworkForResource then works out the target, sets IsCore and gives
 * DotNetAssemblyManager a matching assembly loader, and every later call reads that shared state.
 * Type lookups, probe results, property localizability and property default values are kept in
 * static dictionaries until the next Reset. Most object helpers take either an IDotNetObject,
 * which does the work itself, or a plain object, which DotNetCoreFrameworkCommon handles.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using DnDotNet.ReflectionHelper;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using Pass.AddIn.Core;
using Mono.Cecil;
using System.Drawing.Design;
using DnDotNet;
using System.ComponentModel.Design;
using System.Drawing;
using ReflectionHelper.Assembly;
using DotNetCoreSupport.Common;
using System.Drawing.Imaging;
using ReflectionHelper;
using System.IO;
using ReflectionHelper;
using ReflectionHelper;
using System.ComponentModel.Design.Serialization;
using DotNetCoreSupport.Common.Editor;
using ReflectionHelper;

namespace ReflectionHelper
  {
  /// <summary>
  /// Static facade: all state is static, and which back end a call reaches depends on IsCore at the
  /// moment of the call, so preparing another target changes the behaviour for every caller at
  /// once.
  /// </summary>
  public class DotNetHelper
    {
    /// <summary>
    /// Parser app created by PrepareFramework for the main file; each PrepareFramework call
    /// replaces it, and Reset leaves it untouched.
    /// </summary>
    public static IBamlParserApp BamlApp;

    /// <summary>
    /// True when the prepared target is a .NET Core version. The Prepare methods set it and Reset
    /// sets it back to false, so before any Prepare call every branch takes the in-process .NET
    /// Framework path.
    /// </summary>
    public static bool IsCore { get; private set; } = false;

    /// <summary>
    /// Project of the resource being processed. Reset takes it from the given resource, or from the
    /// global custom file when the resource is null; GetCurrentProject returns it.
    /// </summary>
    static CPAIProject CurrentProject;

    /// <summary>
    /// Win32 call used by CheckFileLocation; its numeric result is cast to System.IO.DriveType.
    /// </summary>
    [DllImport("kernel32.dll")]
    static extern uint GetDriveType(string rootPathName);


    /// <summary>
    /// Returns the shared state to a clean start before a new target. The assembly manager, type
    /// prober, server, component statics and both type caches are cleared, so nothing from the last
    /// target carries into the next.
    /// </summary>
    public static void Reset(CPAIResource resource)
      {
      DotNetAssemblyManager.Reset();
      AppDomainTypeProber.Reset();

      // The server exists only once a Core target has started it, so it is reset only when
      // present.
      DotNetCoreManager.Server?.Reset();
      DotNetComponent.ResetStatic();
      TypeCache.Clear();
      TypeProbeCache.Clear();

      IsCore = false;

      // Recreated rather than cleared so the seed entry can be added. System.Object is recorded as
      // having no localizable properties, so HasLocalizableProperties answers it without asking
      // the type.
      _PropertyLocalizableInfo = new Dictionary<string, bool>();
      _PropertyLocalizableInfo["System.Object"] = false;

      // Default values cached by GetDefaultPropertyValue are dropped here as well.
      _PropertyDefaultValues = new Dictionary<string, DotNetPropertyValue>();
      if (resource != null)
        {
        CurrentProject = resource.GetProject();
        }
      else
        {
        CurrentProject = GlobalParseData.Singleton().CustomFile.GetProject();
        }
      }

    public static CPAIProject GetCurrentProject() => CurrentProject;

    /// <summary>
    /// Forwards the same pair of names to the server for a Core target, or to the in-process helper
    /// otherwise.
    /// </summary>
    public static void LoadPresentationFrameworkAsm(string fullName, string altFullName)
      {
      if (IsCore)
        {
        DotNetCoreManager.Server.LoadPresentationFrameworkAsm(fullName, altFullName);
        }
      else
        {
        DotNetCoreFrameworkCommon.LoadPresentationFrameworkAsm(fullName, altFullName);
        }
      }

    /// <summary>
    /// Prepares the back end for a standalone .resources file, taking the framework from the file
    /// header instead of project data. Unlike PrepareFramework it never calls
    /// DotNetCoreManager.InitServer, so when the header points to Core the server must already
    /// exist.
    /// </summary>
    public static FrameworkVersion PrepareFrameworkForResource(string fileName)
      {
      // Use stream to avoid changing Read-World solution.
      FrameworkVersion framework = GetResourceFrameworkVersion(fileName);

      // The temp folder is set before any loader is created.
      AssemblyConverter.SetTempFolder(GlobalParseData.Singleton().AppTools.GetTempProjectFolder());

      // Set before the loaders are built, because the helpers after it branch on this flag.
      IsCore = framework.IsCore;

      DotNetParseTarget parseTarget = new DotNetParseTarget() { Framework = framework, };
      if (IsCore)
        {
        DotNetCoreManager.Server.InitLogger(DotNetLog.Instance);
        }

      // Both candidate loaders are built, and the server one is null when there is no server. Only
      // the one matching IsCore is handed to DotNetAssemblyManager.
      var fXloader = DotNetCoreManager.Server?.GetAssemblyLoader(parseTarget);
      var fXloaderImpl = DotNetXAssemblyLoader.CreateAssemblyLoader(parseTarget);
      var assemblyLoader = IsCore ? fXloader : fXloaderImpl;
      DotNetAssemblyManager.Prepare(framework, assemblyLoader);

      return framework;
      }

    /// <summary>
    /// Reads only the header. It expects a UInt32 equal to MAGIC_CODE, an Int32 that is read and
    /// ignored, an Int32 length and one skipped byte. It then decodes that many bytes as UTF-8 and
    /// searches them for a reader type name.
    /// </summary>
    static FrameworkVersion GetResourceFrameworkVersion(string fileName)
      {
      DotNetVersion frameworkVersion = DotNetVersion.UnknownFramework;
      using (FileStream stream = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
        {
        BinaryReader reader = new BinaryReader(stream);

        uint currentPosition = reader.ReadUInt32();
        if (currentPosition == MAGIC_CODE)
          {
          int version = reader.ReadInt32();
          var len = reader.ReadInt32();
          reader.ReadByte();
          var namebytes = reader.ReadBytes(len);
          string readerName = System.Text.Encoding.UTF8.GetString(namebytes);
          // A deserializing reader marks the file as a .NET 6 target; a plain ResourceReader marks
          // it as .NET Framework 4.0.
          if (readerName.Contains("System.Resources.Extensions.DeserializingResourceReader,"))
            {
            frameworkVersion = DotNetVersion.NET60;
            }
          else if (readerName.StartsWith("System.Resources.ResourceReader,"))
            {
            frameworkVersion = DotNetVersion.Framework40;
            }
          else
            {
            // Any other reader name falls back to Framework 4.0 and warns the user, so parsing
            // goes on instead of failing.
            frameworkVersion = DotNetVersion.Framework40;
            GlobalParseData.Singleton().ShowWarning("Unknown resource reader");
            }
          }
        else
          {
          // A file with a different first UInt32 is rejected before anything is prepared.
          throw new InvalidDataException("Incorrect .resources format " + fileName);
          }
        }

      // IsCore is derived from the version, so NET60 gives a Core target and Framework40 does not.
      return new FrameworkVersion() { Version = frameworkVersion, IsCore=DotNetVersionInfo.IsDotNetCore(frameworkVersion) };

      }

    /// <summary>
    /// Prepares the back end for an assembly file in a fixed order. It sets the temp folder, reads
    /// the framework from the stored version info and sets IsCore. For Core it starts the server
    /// and sets its logger before asking it for a loader. The loader then goes to
    /// DotNetAssemblyManager, default assemblies are registered, and last the BAML parser app is
    /// created with the chosen IsCore.
    /// </summary>
    public static FrameworkVersion PrepareFramework(string fileName, IBamlManager bamlParserAppFactory, FrameworkVersionStore verInfo)
      {
      AssemblyConverter.SetTempFolder(GlobalParseData.Singleton().AppTools.GetTempProjectFolder());

      FrameworkVersion framework = FrameworkDependencies.GetFrameworkDependency(verInfo);

      IsCore = framework.IsCore;

      // MainDllFile is filled here, unlike in PrepareFrameworkForResource, so the loader is told
      // which main assembly it serves.
      DotNetParseTarget parseTarget = new DotNetParseTarget() { Framework = framework, MainDllFile = fileName };

      IDotNetXAssemblyLoader assemblyLoader;
      if (IsCore)
        {
        DotNetCoreManager.InitServer(framework);
        DotNetCoreManager.Server.InitLogger(DotNetLog.Instance);
        assemblyLoader = DotNetCoreManager.Server.GetAssemblyLoader(parseTarget);
        }
      else
        {
        assemblyLoader = DotNetXAssemblyLoader.CreateAssemblyLoader(parseTarget);
        }
      DotNetAssemblyManager.Prepare(framework, assemblyLoader);

      // Runs only after DotNetAssemblyManager.Prepare has received the loader.
      DefaultAssemblies.InitDefaultAsm(verInfo, framework);

      BamlApp = bamlParserAppFactory.CreateParserApp(fileName, IsCore);

      return framework;
      }

    /// <summary>
    /// Counterpart of the Prepare methods; tells DotNetAssemblyManager that work on the current
    /// target is over.
    /// </summary>
    public static void DoneFramework()
      {
      DotNetAssemblyManager.Done();
      }

    /// <summary>
    /// Collected loader errors are written once as a warning and then cleared, so a second call
    /// writes nothing until new errors arrive. When there is no error collector, nothing happens.
    /// </summary>
    public static void ShowBamlErrors()
      {
      string errors = DotNetAssemblyManager.Errors?.GetErrors();
      if (!string.IsNullOrEmpty(errors))
        {
        AppToolsWriteWarning(errors);
        DotNetAssemblyManager.Errors.Clear();
        }
      }

    /// <summary>
    /// Wraps a raw Stream, asks a wrapped object for its own stream, and returns null for any other
    /// value, including null.
    /// </summary>
    public static IDotNetStream GetDotNetStream(object value)
      {
      if (value is System.IO.Stream)
        {
        return CreateDotNetStream(value as System.IO.Stream);
        }
      if (value is IDotNetObject)
        {
        return (value as IDotNetObject).GetStream();
        }
      return null;
      }

    /// <summary>
    /// For Core, the stream's content is copied into a byte array sized by Length and passed to the
    /// server. For the Framework, the stream itself is wrapped. Length is cast to int, so the
    /// content must fit an int-sized array.
    /// </summary>
    public static IDotNetStream CreateDotNetStream(Stream stream)
      {
      if (IsCore)
        {
        int size = (int)stream.Length;
        byte[] barr = new byte[size];
        stream.Read(barr, 0, size);
        return DotNetCoreManager.Server.CreateDotNetStream(barr);
        }
      else
        {
        return new DotNetStream(stream);
        }
      }

    static Dictionary<string, bool?> TypeProbeCache = new Dictionary<string, bool?>();

    /// <summary>
    /// The result is cached per fully qualified name, including null when the type cannot be found.
    /// A failed lookup is therefore not retried until Reset clears this cache.
    /// </summary>
    public static bool? TypeProbe(string fullqualifiedname)
      {
      // null also stands for a type that cannot be found; a found type gets the prober's verdict.
      bool? canLoad = null;
      if (!TypeProbeCache.TryGetValue(fullqualifiedname, out canLoad))
        {
        // The name is split into assembly and type parts and then resolved the same way as in
        // GetDotNetTypeFullyQualified.
        string assemblyName = ResNameMapper.FullQualifiedAssemblyNameToQualifiedAssemblyName(fullqualifiedname);
        string typeName = ResNameMapper.FullQualifiedAssmblyNameToFullName(fullqualifiedname);

        IDotNetType type = GetDotNetType(assemblyName, typeName);
        if (type != null)
          {
          canLoad = AppDomainTypeProber.TypeProbe(type);
          }
        TypeProbeCache[fullqualifiedname] = canLoad;
        }
      return canLoad;
      }

    /// <summary>
    /// Found and missing types are both cached by name until Reset clears this cache.
    /// Entries do not stay across targets.
    /// </summary>
    static Dictionary<string, IDotNetType> TypeCache = new Dictionary<string, IDotNetType>();

    /// <summary>
    /// Resolves an assembly-qualified name through TypeCache. The first lookup decides: its stored
    /// value is returned later even when it is null.
    /// </summary>
    public static IDotNetType GetDotNetType(string name)
      {
      IDotNetType type;
      if (!TypeCache.TryGetValue(name, out type))
        {
        type = GetDotNetTypeValue(name);
        TypeCache[name] = type;
        }
      return type;
      }

    /// <summary>
    /// For Core, the server resolves the name and a server error maps to null. Otherwise
    /// Type.GetType resolves it in-process and a found type is wrapped.
    /// </summary>
    static IDotNetType GetDotNetTypeValue(string name)
      {
      if (IsCore)
        {
        var res = DotNetCoreManager.Server.GetType(name);
        if (res.IsError()) return null;
        return (IDotNetType)res.Data;
        }
      else
        {
        Type standardType = Type.GetType(name);
        if (standardType == null) return null;
        return new DotNetType(standardType);
        }
      }

    /// <summary>
    /// Same back-end split for a predefined special type; an error or an unknown type maps to null.
    /// </summary>
    public static IDotNetType GetDotNetType(DotNetCoreSupportSpecialType specialType)
      {
      if (IsCore)
        {
        var res = DotNetCoreManager.Server.GetSpecialType(specialType);
        if (res.IsError()) return null;
        return (IDotNetType)res.Data;
        }
      else
        {
        Type type = DotNetCoreFrameworkCommon.GetSpecialType(specialType);
        if (type == null) return null;
        return new DotNetType(type);
        }
      }

    public static IDotNetType GetDotNetTypeFullyQualified(string fullqualifiedname)
      {
      string assemblyName = ResNameMapper.FullQualifiedAssemblyNameToQualifiedAssemblyName(fullqualifiedname);
      string typeName = ResNameMapper.FullQualifiedAssmblyNameToFullName(fullqualifiedname);

      return GetDotNetType(assemblyName, typeName);
      }

    /// <summary>
    /// When the assembly metadata is found, the type is tried through the cache with the
    /// definition's own full name, then by loading it from the main module file. When the metadata
    /// is not found, the only fallback is a cached lookup of the name with a version added. Any
    /// exception ends in null.
    /// </summary>
    public static IDotNetType GetDotNetType(string assemblyFullName, string typeFullName)
      {
      AssemblyDefinition assDef = DotNetAssemblyManager.Definitions.FindAndLoadAssemblyDefinition(assemblyFullName);
      if (assDef == null)
        {
        try
          {
          // Example: type "Foo.Bar" in assembly "Lib" gives "Foo.Bar, Lib". Only when
          // FixMissingAssemblyNameVersion changes that string is the extended name tried;
          // otherwise there is nothing new to try and null is returned.
          string mayBeFullName = typeFullName + ", " + assemblyFullName;
          string extendedFullName = FixMissingAssemblyNameVersion(mayBeFullName);
          if (!mayBeFullName.Equals(extendedFullName))
            {
            var typeFromDotNet = GetDotNetType(extendedFullName);
            if (typeFromDotNet != null)
              {
              return typeFromDotNet;
              }
            }

          }
        catch (Exception)
          {
           }
        return null;
        }

      try
        {
        // Uses assDef.Name.FullName rather than the caller's assembly name, so a partly given name
        // is looked up with the full identity the definition carries.
        IDotNetType type = GetDotNetType(typeFullName + ", " + assDef.Name.FullName);
        if (type == null)
          {
          type = GetDotNetTypeFromAssembly(assDef.MainModule.FileName, typeFullName);
          }

        return type;
        }
      catch (System.Security.SecurityException)
        {
        DotNetLog.Check("TODO# assembly with security issues");
        }
      catch
        {
        }

      // Reached only after an exception; a nested type name containing '+' is logged for checking
      // before null is returned.
      if (typeFullName.Contains("+"))
        {
        DotNetLog.Check("TODO# check nested class " + typeFullName);
        }
      return null;
      }

    public static string FixMissingAssemblyNameVersion(string fullName)
      {

      string[] partsOfFullName = fullName.Split(',');
      foreach (var part in partsOfFullName)
        {
        string[] keyValue = part.Trim().Split('=');
        // Parts that do not split into exactly two pieces on '=', such as the type and assembly
        // names, are skipped.
        if (keyValue.Length == 2)
          {
          if (keyValue[0].ToLowerInvariant() == "version")
            {
            return fullName;
            }
          }
        }
      fullName = fullName + ", Version=4.0.0.0"; // We probably loose some informations as runtime version.

      return fullName;

      }

    public static IDotNetType GetDotNetTypeFromAssembly(string assemblyFile, string typeFullName)
      {
      if (IsCore)
        {
        return DotNetCoreManager.Server.GetTypeFromAssembly(assemblyFile, typeFullName);
        }
      else
        {
        return DotNetCoreFrameworkCommon.GetTypeFromAssembly(assemblyFile, typeFullName);
        }
      }

    /// <summary>
    /// Caches the answer per full type name in the same dictionary as the property entries. A null
    /// type gives false and is not cached.
    /// </summary>
    public static bool HasLocalizableProperties(IDotNetType tp)
      {
      if (tp == null)
        {
        return false;
        }
      string typename = tp.GetFullName();
      if (_PropertyLocalizableInfo.ContainsKey(typename)) return _PropertyLocalizableInfo[typename];

      bool info = tp.IsLocalizable();

      _PropertyLocalizableInfo[typename] = info;
      return info;
      }

    /// <summary>
    /// The key is the assembly-qualified type name plus "::" and the property name. The type
    /// answers 1 for localizable, 0 for not and -1 for unresolved, which becomes null here.
    /// ClientSize is always treated as localizable without asking the type.
    /// </summary>
    public static bool? IsLocalizableProperty(IDotNetType tp, string propertyname)
      {
      string key = tp.GetAssemblyQualifiedName() + "::" + propertyname;
      if (_PropertyLocalizableInfo.ContainsKey(key)) return _PropertyLocalizableInfo[key];
      int isResolved = propertyname.Equals("ClientSize") ? 1 : tp.IsLocalizableProperty(propertyname);
      bool? result = (isResolved == -1) ? null : (bool?)(isResolved == 1);
      _PropertyLocalizableInfo[key] = isResolved == 1;
      return result;
      }

    /*
     * Returns 1: localizable, 0: not localizable
     */
    public static int IsLocalizableProperty(TypeReference tr, string propertyName)
      {
      try
        {
        // A reference that resolves to null gives 0, and any exception from resolution is
        // swallowed and also gives 0. The key uses the Cecil full name without an assembly part, a
        // different form from the assembly-qualified keys above.
        TypeDefinition td = tr.Resolve();
        if (td == null) return 0;

        string key = td.FullName + "::" + propertyName;
        if (_PropertyLocalizableInfo.ContainsKey(key)) return _PropertyLocalizableInfo[key] ? 1 : 0;
        int isResolved = IsLocalizableProperty(td, propertyName);
        _PropertyLocalizableInfo[key] = isResolved == 1;
        return isResolved;
        }
      catch { }

      return 0;
      }

    /// <summary>
    /// Decides by attributes on the property. A DesignerSerializationVisibility of Hidden or
    /// Content makes it non-localizable, and a LocalizableAttribute decides by its boolean
    /// argument. With neither attribute, the base type is checked through the TypeReference
    /// overload, which resolves the base and caches its answer.
    /// </summary>
    static int IsLocalizableProperty(TypeDefinition td, string propertyname)
      {
      PropertyDefinition pd = GetPropertyDefinition(td, propertyname);
      // Only properties that td itself declares are found, so a property not redeclared here gives
      // 0 without looking at base types.
      if (pd == null)
        {
        return 0;
        }

      foreach (var ca in pd.CustomAttributes)
        {
        // Only attributes with exactly one constructor argument are examined.
        if (ca.ConstructorArguments.Count == 1)
          {
          string cfullname = ca.Constructor.DeclaringType.FullName;

          if (cfullname.Equals("System.ComponentModel.DesignerSerializationVisibilityAttribute"))
            {
            object v = GetCustomAttributeConstructorArgumentsValue(ca);
            // The enum argument arrives as a boxed int, so it is compared with the members cast to
            // int. Any other value, such as Visible, falls through and the loop goes on.
            if (v.Equals((int)DesignerSerializationVisibility.Hidden) || v.Equals((int)DesignerSerializationVisibility.Content))
              {
              return 0;
              }
            }
          else if (cfullname.Equals("System.ComponentModel.LocalizableAttribute") && ca.ConstructorArguments.Count == 1)
            {
            // A boxed bool prints as "True" or "False", so only a true argument gives 1.
            return GetCustomAttributeConstructorArgumentsValue(ca).ToString().Equals("True") ? 1 : 0;
            }
          }
        }
      return IsLocalizableProperty(td.BaseType, propertyname);

      }

    /// <summary>
    /// Linear search by exact, case-sensitive name over the properties td declares; null when
    /// absent.
    /// </summary>
    static PropertyDefinition GetPropertyDefinition(TypeDefinition td, string name)
      {
      foreach (var pd in td.Properties)
        {
        if (pd.Name.Equals(name)) return pd;
        }
      return null;
      }

    /// <summary>
    /// Cecil may wrap an argument declared as object in another CustomAttributeArgument. One level
    /// of wrapping is removed so callers get the plain value. An index beyond the argument list
    /// throws.
    /// </summary>
    public static object GetCustomAttributeConstructorArgumentsValue(CustomAttribute ca, int index = 0)
      {
      var val = ca.ConstructorArguments[index].Value;
      if (val is CustomAttributeArgument)
        {
        CustomAttributeArgument cal = (CustomAttributeArgument)val;
        val = cal.Value;
        }
      return val;
      }

    public static bool IsInheritedFromComponent(IDotNetType type)
      {
      if (type == null)
        {
        return false;
        }
      return type.IsInheritedFromComponent();
      }

    /// <summary>
    /// A null type counts as a normal control; otherwise the type's integer result is cast to
    /// ControlType.
    /// </summary>
    public static ControlType InheritedFrom(IDotNetType type)
      {
      if (type == null)
        {
        return ControlType.Normal;
        }

      return (ControlType)type.InheritedFrom();
      }

    /// <summary>
    /// Compares full names up the base chain, starting with td itself. It returns false at
    /// System.Object, at a null definition, or at a base that cannot be resolved. Example: a direct
    /// subclass of System.ComponentModel.Component checked against that name returns true after one
    /// step up.
    /// </summary>
    public static bool IsInheritedFrom(TypeDefinition td, string fullname)
      {
      if (td == null)
        {
        return false;
        }

      if (td.FullName.Equals(fullname))
        {
        return true;
        }
      if (td.FullName.Equals("System.Object"))
        {
        return false;
        }
      return IsInheritedFrom(td.BaseType, fullname);
      }

    /// <summary>
    /// A base reference that cannot be resolved, whether it returns null or throws, counts as not
    /// inherited.
    /// </summary>
    static bool IsInheritedFrom(TypeReference tr, string fullname)
      {
      try
        {
        TypeDefinition td = tr.Resolve();
        if (td != null)
          {
          return IsInheritedFrom(td, fullname);
          }
        }
      catch { }

      return false;
      }

    /// <summary>
    /// Returns Unresolved when no type is found. Returns Retargeted, with names taken from the
    /// found type, when the type's assembly-qualified name differs from "type, assembly" (for
    /// example when another assembly version was found). Otherwise returns Resolved with the
    /// caller's names.
    /// </summary>
    public static DotNetTypeInfo GetTypeInfo(string assemblyfullname, string typefullname)
      {
      IDotNetType type = GetDotNetType(assemblyfullname, typefullname);
      if (type == null)
        {
        return new DotNetTypeInfo(assemblyfullname, typefullname, ResolvingFlags.Unresolved);
        }

      string org = typefullname + ", " + assemblyfullname;
      string typedAssemblyName = type.GetAssemblyQualifiedName();
      if (!typedAssemblyName.Equals(org))
        {
        return new DotNetTypeInfo(ResNameMapper.FullQualifiedAssemblyNameToQualifiedAssemblyName(typedAssemblyName), ResNameMapper.FullQualifiedAssmblyNameToFullName(typedAssemblyName), ResolvingFlags.Retargeted);
        }
      return new DotNetTypeInfo(assemblyfullname, typefullname, ResolvingFlags.Resolved);
      }

    /// <summary>
    /// Localizability cache shared by three lookups with three key forms: a plain type full name,
    /// an assembly-qualified name plus "::" and a property, and a Cecil full name plus "::" and a
    /// property. Only Reset clears it.
    /// </summary>
    static Dictionary<string, bool> _PropertyLocalizableInfo = new Dictionary<string, bool>();

    /// <summary>
    /// Default value cache, keyed by the declaring type's full name plus "::" and the property
    /// name.
    /// </summary>
    static Dictionary<string, DotNetPropertyValue> _PropertyDefaultValues = new Dictionary<string, DotNetPropertyValue>();

    /// <summary>
    /// The cache key comes from the property's declaring type and name. typename is passed on only
    /// to compute a value that is not cached yet.
    /// </summary>
    public static DotNetPropertyValue GetDefaultPropertyValue(string typename, PropertyDefinition propDef)
      {
      TypeDefinition td = propDef.DeclaringType;
      string propertyName = propDef.Name;

      TypeDefinition typeDef = td.Resolve();
      string key = typeDef.FullName + "::" + propertyName;
      if (_PropertyDefaultValues.ContainsKey(key)) return _PropertyDefaultValues[key];
      DotNetPropertyValue dpv = GetDefaultPropertyValue(typename, typeDef, propertyName);
      _PropertyDefaultValues[key] = dpv;
      return dpv;
      }

    /// <summary>
    /// A value that already is an IDotNetObject is returned as is. For Core, the value is turned
    /// into a DotNetObjectValue description and rebuilt by the server; a server error, a result
    /// that is not an IDotNetObject, or an object that reports IsNull all give null. For the
    /// Framework the value is simply wrapped.
    /// </summary>
    public static IDotNetObject CreateObject(object value)
      {
      if (value is IDotNetObject)
        {
        return (value as IDotNetObject);
        }
      if (IsCore)
        {
        DotNetObjectValue objValue = DotNetCoreFrameworkCommon.GetObjectValue(value, "", false);
        var result = DotNetCoreManager.Server.CreateObject(objValue);
        if (result.IsError()) return null;
        var dotNetObject = result.Data as IDotNetObject;
        if (dotNetObject == null) return dotNetObject;
        return (dotNetObject.IsNull() ? null : dotNetObject);
        }
      return new DotNetObject(value);
      }

    /// <summary>
    /// Reverse direction: the server builds the object from the description for Core, and
    /// DotNetCoreFrameworkCommon builds a local object for the Framework.
    /// </summary>
    public static IDotNetObject CreateObjectFromValue(DotNetObjectValue value)
      {
      if (IsCore)
        {
        var result = DotNetCoreManager.Server.CreateObject(value);
        if (result.IsError()) return null;
        return result.Data as IDotNetObject;
        }
      return new DotNetObject(DotNetCoreFrameworkCommon.GetValueObject(value));
      }


    /// <summary>
    /// Builds an object from an invariant-culture string, such as a type name with "10, 20". In
    /// Framework mode the type's TypeDescriptor converter parses the text, and an unknown type or
    /// unparsable text throws, which ends in null.
    /// </summary>
    public static IDotNetObject CreateObjectInvariant(string typeName, string value)
      {
      if (IsCore)
        {
        var res = DotNetCoreManager.Server.CreateObjectInvariant(typeName, value);
        if (res.IsError()) return null;
        return res.Data as IDotNetObject;
        }
      else
        {
        try
          {
          return new DotNetObject(TypeDescriptor.GetConverter(System.Type.GetType(typeName)).ConvertFromInvariantString(value));
          }
        catch (Exception)
          {
          }
        }
      return null;
      }


    /// <summary>
    /// Creates an array of size elements of elementType; a failure in either back end gives null.
    /// </summary>
    public static IDotNetObject CreateArrayInstance(IDotNetType elementType, int size)
      {
      if (IsCore)
        {
        var res = DotNetCoreManager.Server.CreateArrayInstance(elementType, size);
        if (res.IsError()) return null;
        return res.Data as IDotNetObject;
        }
      else
        {
        try
          {
          return new DotNetObject(DotNetCoreFrameworkCommon.CreateArrayInstance(elementType, size));
          }
        catch (Exception)
          {
          }

        return null;
        }
      }

    /// <summary>
    /// For Core, the server computes the value from the type name. For the Framework, the
    /// DefaultValueAttribute on the property is read and returned together with an
    /// assembly-qualified type name.
    /// </summary>
    static DotNetPropertyValue GetDefaultPropertyValue(string typeName, TypeDefinition td, string propertyName)
      {

      if (IsCore)
        {
        var res = DotNetCoreManager.Server.GetDefaultPropertyValue(typeName, propertyName);
        if (!res.Result.IsError())
          {
          return new DotNetPropertyValue(res.Result.Data as IDotNetObject, res.Value);
          }
        }
      else
        {
        // td is the declaring type of the property given to the public overload, so the property
        // is expected here; if it is missing, an exception is thrown.
        PropertyDefinition pd = GetPropertyDefinition(td, propertyName);
        if (pd == null)
          {
          throw new Exception("We should only have one property definition");
          }

        var b = GetPropDefaultValueAttribute(pd);
        if (b != null)
          {
          // The property's declared type is mapped to a name that Type.GetType can load
          // in-process.
          string typeString = ResNameMapper.TypeReferenceToFullQualfiedAssemblyName(pd.PropertyType);

          Type type = System.Type.GetType(typeString);
          string dotnetTypeString;
          if (type != null)
            {
            // Enum defaults sit in attribute metadata as their underlying number, so the number is
            // formatted and converted back through the type's converter. Example: argument 2
            // becomes "2", then the enum member with value 2, and the enum's own type name is
            // recorded instead of Int32.
            if (type.BaseType == typeof(Enum) || type.BaseType == typeof(FlagsAttribute))
              {
              string s = string.Format("{0}", b);
              b = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(s);
              dotnetTypeString = type.AssemblyQualifiedName;
              }
            else
              {
              // For other types, the recorded name is that of the attribute value's type, which
              // can differ from the property type.
              dotnetTypeString = b.GetType().AssemblyQualifiedName;
              }
            }
          else
            {
            dotnetTypeString = b.GetType().AssemblyQualifiedName;
            }
          return new DotNetPropertyValue(new DotNetObject(b), dotnetTypeString);
          }
        }

      // No default attribute, or a Core server error: an empty value with an empty type name.
      return new DotNetPropertyValue(null, "");
      }

    /// <summary>
    /// Returns the argument of the first single-argument DefaultValueAttribute, or null when there
    /// is none. A null argument also gives null and so reads the same as no attribute.
    /// </summary>
    static object GetPropDefaultValueAttribute(PropertyDefinition pd)
      {
      foreach (var ca in pd.CustomAttributes)
        {
        if (ca.Constructor.DeclaringType.FullName.Equals("System.ComponentModel.DefaultValueAttribute") && ca.ConstructorArguments.Count == 1)
          {
          return GetCustomAttributeConstructorArgumentsValue(ca);
          }
        }
      return null;
      }

    /// <summary>
    /// Value the first UInt32 of a file must equal for GetResourceFrameworkVersion to accept it.
    /// </summary>
    static readonly uint MAGIC_CODE = 0xBEEFCACE;

    /// <summary>
    /// Only Core targets deserialize through the server; for other targets, (false, default) tells
    /// the caller to use its own path. The stream is read into an array sized by its Length, and a
    /// server error is rethrown as an exception carrying the server's message.
    /// </summary>
    public static (bool, DotNetCoreSupportResultObjects) HandleDeserializeResource(System.IO.Stream stream)
      {
      if (!IsCore) return (false, default(DotNetCoreSupportResultObjects));
      byte[] data = new byte[stream.Length];
      stream.Read(data, 0, (int)stream.Length);
      var result = DotNetCoreManager.Server.DeserializeResource(data);
      if (result.IsError())
        {
        throw new Exception(result.Error.Message);
        }
      return (true, result);

      }

    /// <summary>
    /// A wrapped object reports its own type; a plain object uses GetType, so null throws.
    /// </summary>
    public static string GetObjectTypeAssemblyQualifiedName(object obj)
      {
      if (obj is IDotNetObject)
        {
        return (obj as IDotNetObject).GetTypeAssemblyQualifiedName();
        }
      return obj.GetType().AssemblyQualifiedName;
      }

    public static string GetObjectTypeFullName(object obj)
      {
      if (obj is IDotNetObject)
        {
        return (obj as IDotNetObject).GetTypeFullName();
        }
      return obj.GetType().FullName;
      }

    /// <summary>
    /// Framework targets return true only for the exact text "6, 13"; Core targets always return
    /// true.
    /// </summary>
    public static bool IsAutoScaleMagicDimension(string text)
      {
      if (!IsCore)
        {
        if (text.Equals("6, 13")) return true;
        }
      else
        {
        return true;
        }
      return false;
      }


    /// <summary>
    /// A plain null gives null rather than throwing.
    /// </summary>
    public static string GetObjectToString(object obj)
      {
      if (obj is IDotNetObject)
        {
        return (obj as IDotNetObject).GetToString();
        }
      return obj?.ToString();
      }

    /// <summary>
    /// Plain objects go through Convert.ToInt32, so null gives 0 and a value that cannot be
    /// converted throws.
    /// </summary>
    public static int GetObjectToInt(object obj)
      {

      if (obj is IDotNetObject)
        {
        return (obj as IDotNetObject).GetToInt();
        }
      return Convert.ToInt32(obj);
      }

    /// <summary>
    /// Plain objects are cast directly, so anything other than a byte array or null throws.
    /// </summary>
    public static byte[] GetObjectToByteArray(object obj)
      {
      if (obj is IDotNetObject)
        {
        return (obj as IDotNetObject).GetToByteArray();
        }
      return (byte[])obj;
      }

    /// <summary>
    /// -1 marks a value that is neither an object array nor a wrapped object; a string, for
    /// instance, gives -1.
    /// </summary>
    public static int GetObjectToObjectArrayLength(object obj)
      {
      if (obj is object[])
        {
        return ((object[])obj).Length;
        }
      if (obj is IDotNetObject)
        {
        var res = (obj as IDotNetObject).GetToObjectArrayLength();
        return res;
        }
      return -1;
      }
    /// <summary>
    /// An index outside an object array throws; a value of any other kind gives null.
    /// </summary>
    public static object GetObjectToObjectArrayItem(object vecObj, int index)
      {
      if (vecObj is object[])
        {
        return ((object[])vecObj)[index];
        }
      if (vecObj is IDotNetObject)
        {
        var item = (vecObj as IDotNetObject).GetToObjectArrayItem(index);
        return item;
        }
      return null;
      }

    public static string GetObjectIsComplexProperty(object obj)
      {
      if (obj is IDotNetObject)
        {
        return (obj as IDotNetObject).GetObjectIsComplexProperty();
        }
      return DotNetCoreFrameworkCommon.GetObjectIsComplexProperty(obj);
      }



    public static DotNetObjectValue GetObjectValue(object obj, string id, bool localizable)
      {
      if (obj is IDotNetObject)
        {
        return (obj as IDotNetObject).GetObjectValue(id, localizable);
        }
      return DotNetCoreFrameworkCommon.GetObjectValue(obj, id, localizable);
      }

    /// <summary>
    /// Merges val into obj, sets changed when the stored value differs, and returns what the caller
    /// should keep. A wrapped obj is updated in place and returned. A null obj takes a wrapped val.
    /// Two DotNetObjectValue descriptions are compared with IsEqual, a DotNetObject val is
    /// unwrapped and compared, and any other pair goes to DotNetCoreFrameworkCommon after val is
    /// turned into a description.
    /// </summary>
    public static object SetObjectData(object obj, object val, ref bool changed)
      {
      if (obj is IDotNetObject)
        {
        // A wrapped val is passed on directly; anything else is turned into a DotNetObjectValue
        // first.
        if (val is IDotNetObject)
          {
          (obj as IDotNetObject).SetObjectValue((val as IDotNetObject), ref changed);
          }
        else
          {
          var objValue = ToObjectValue(val);
          (obj as IDotNetObject).SetObjectValue(objValue, ref changed);
          }
        return obj;
        }
      if (obj == null && val is IDotNetObject)
        {
        changed = true;
        return val;
        }

      if (val is DotNetObjectValue)
        {
        var val1 = (DotNetObjectValue)val;
        if (obj is DotNetObjectValue)
          {
          var val2 = (DotNetObjectValue)obj;
          // When the two are equal the old instance is kept, so callers holding it see no
          // replacement.
          changed = !val2.IsEqual(val1);
          return changed ? (object)val1 : (object)val2;
          }
        }
      if (val is DotNetObject)
        {
        var o = (val as DotNetObject).GetObject();
        // Compared through the unwrapped value's Equals; when nothing changed, the original obj is
        // returned.
        changed = !o.Equals(obj);
        if (!changed)
          {
          return obj;
          }
        return o;
        }
      var valueObj = ToObjectValue(val);
      return DotNetCoreFrameworkCommon.GetChangedValue(obj, valueObj, ref changed);
      }

    /// <summary>
    /// A DotNetObjectValue passes through; any other value is described with an empty id and as not
    /// localizable.
    /// </summary>
    static DotNetObjectValue ToObjectValue(object val)
      {
      if (val is DotNetObjectValue)
        {
        return (DotNetObjectValue)val;
        }
      return DotNetCoreFrameworkCommon.GetObjectValue(val, "", false);
      }

    public static void SetArrayValue(IDotNetObject array, IDotNetBase value, int index)
      {
      if (IsCore)
        {
        DotNetCoreManager.Server.SetArrayValue(array, value, index);
        return;
        }
      DotNetCoreFrameworkCommon.SetArrayValue(array, value, index);
      }

    /// <summary>
    /// Same dispatch as SetArrayValue, but the chosen back end's string result is returned.
    /// </summary>
    public static string SetArrayValueEx(IDotNetObject array, IDotNetBase value, int index)
      {
      if (IsCore)
        {
        return DotNetCoreManager.Server.SetArrayValueEx(array, value, index);
        }
      return DotNetCoreFrameworkCommon.SetArrayValueEx(array, value, index);
      }

    /// <summary>
    /// Core targets get a server-side writer plugged into ResourceWriterCommon; Framework targets
    /// pass null in its place.
    /// </summary>
    public static IBaseResourceWriter GetResourcesWriter(string targetFile, bool rememberKeys)
      {

      var serverWriter=IsCore ? DotNetCoreManager.Server.GetResourceWriter(targetFile) : (IDotNetCoreResourceWriter)null;

      return new ResourceWriterCommon(targetFile, rememberKeys, serverWriter);
      }

    /// <summary>
    /// Describes obj with the id "Font". A LOGFONT is built from the description's data only when
    /// the description is of Font type; otherwise null is returned.
    /// </summary>
    public static LOGFONT GetObjectValueFont(object obj)
      {
      DotNetObjectValue val = GetObjectValue(obj, "Font", false);
      if (val.ObjType == DotNetObjectValue.EType.Font)
        {
        return new LOGFONT(((DotNetObjectValue)val).Data);
        }
      return null;
      }

    /// <summary>
    /// The factories below share one pattern: an in-process implementation wrapping parent for the
    /// Framework, or a server-created one for Core.
    /// </summary>
    public static IDotNetBasicDesignerLoader CreateDotNetBasicDesignerLoader(IDotNetBasicDesignerLoaderVirt parent)
      {
      if (!IsCore)
        {
        IDotNetBasicDesignerLoader serv = new DotNetBasicDesignerLoader(parent);
        return serv;
        }
      else
        {
        return DotNetCoreManager.Server.CreateDotNetBasicDesignerLoader(parent);
        }
      }

    public static IDotNetDesignSurface CreateDotNetDesignSurface(IDotNetDesignSurfaceVirt parent)
      {
      if (!IsCore)
        {
        IDotNetDesignSurface serv = new DotNetDesignSurface(parent);
        return serv;
        }
      else
        {
        return DotNetCoreManager.Server.CreateDotNetDesignSurface(parent);
        }
      }

    public static IDotNetComponentResourceManager CreateDotNetComponentResourceManager(IDotNetComponentResourceManagerVirt parent)
      {
      if (!IsCore)
        {
        IDotNetComponentResourceManager serv = new DotNetComponentResourceManager(parent);
        return serv;
        }
      else
        {
        return DotNetCoreManager.Server.CreateDotNetComponentResourceManager(parent);
        }
      }

    public static IDotNetEditorController CreateDotNetEditorController(IDotNetEditorControllerVirt parent)
      {
      if (!IsCore)
        {
        IDotNetEditorController serv = new DotNetEditorController(parent);
        return serv;
        }
      else
        {
        return DotNetCoreManager.Server.CreateDotNetEditorController(parent);
        }
      }

    /// <summary>
    /// For Core, the server expands wrapped objects. In Framework mode a wrapped object is first
    /// unwrapped, so the local expander works on the real object.
    /// </summary>
    public static IDotNetObjectComplexPropertyExpander GetObjectComplexPropertyExpander(IDotNetRecursionTracer tracer, object obj)
      {
      if (obj is IDotNetObject)
        {
        if (IsCore)
          {
          return DotNetCoreManager.Server.GetObjectComplexPropertyExpander(tracer, obj as IDotNetObject);
          }
        else
          {
          obj = (obj as DotNetObject).GetObject();
          }
        }

      return new DotNetObjectComplexPropertyExpander(tracer, obj);
      }



    public static IDotNetRecursionTracer GetPropertyRecursionTracer()
      {
      if (!IsCore)
        {
        IDotNetRecursionTracer server = new DotNetRecursionTracer();
        return server;
        }
      else
        {
        return DotNetCoreManager.Server.GetPropertyRecursionTracer();
        }
      }


    /// <summary>
    /// The visitor is driven by the server for Core and by the in-process helper otherwise.
    /// </summary>
    public static void VisitWFComplexProperty(IDotNetFoldComplexPropertyVisitor visitor, IDotNetWFProperty complexProperty)
      {
      if (IsCore)
        {
        DotNetCoreManager.Server.VisitWFComplexProperty(visitor, complexProperty);
        return;
        }
      DotNetCoreFrameworkCommon.VisitWFComplexProperty(visitor, complexProperty);
      }

    /// <summary>
    /// A wrapped object serializes itself; any other object goes to the common helper.
    /// </summary>
    public static byte[] SerializeImageListStreamer(object obj)
      {
      if (obj is IDotNetObject)
        {
        return (obj as IDotNetObject).SerializeImageListStreamer();
        }
      return DotNetCoreFrameworkCommon.SerializeImageListStreamer(obj);
      }

    public static byte[] ConvertImageToBytes(object data, string typeString)
      {
      if (data is IDotNetObject)
        {
        return (data as IDotNetObject).ConvertImageToBytes(typeString);
        }
      return DotNetCoreFrameworkCommon.ConvertImageToBytes(data, typeString);
      }

    /// <summary>
    /// The back end's name is mapped to enmBinaryType by exact, case-sensitive match. Any other
    /// name, such as "TIFF", gives Other.
    /// </summary>
    public static enmBinaryType GetImageBinaryType(object obj)
      {
      string binType;
      if (obj is IDotNetObject)
        {
        binType = (obj as IDotNetObject).GetImageBinaryType();
        }
      else
        {
        binType = DotNetCoreFrameworkCommon.GetImageBinaryType(obj);
        }
      switch (binType)
        {
        case "Bitmap":
          return enmBinaryType.Bitmap;
        case "GIF":
          return enmBinaryType.GIF;
        case "JPEG":
          return enmBinaryType.JPEG;
        case "PNG":
          return enmBinaryType.PNG;
        case "WMF":
          return enmBinaryType.WMF;
        default:
          return enmBinaryType.Other;
        }
      }

    /// <summary>
    /// Returns the short type name without namespace; a plain null throws.
    /// </summary>
    public static string GetDotNetTypeName(object obj)
        {
        if (obj is IDotNetObject)
        {
        return (obj as IDotNetObject).GetTypeName();
        }
      return obj.GetType().Name;
      }


    public static bool ObjectTypeIs(object obj, string typeName)
      {
      if (obj is IDotNetObject)
        {
        return (obj as IDotNetObject).TypeIs(typeName);
        }
      return DotNetCoreFrameworkCommon.ObjectTypeIs(obj, typeName);
      }

    internal static void AppToolsWriteWarning(string msg)
      {
      GlobalParseData.Singleton().AppTools.WriteLog(msg, ATLogType.Warning);
      }

    /// <summary>
    /// Directory of the assembly that contains this code.
    /// </summary>
    public static string GetAddInPath()
      {
      string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
      return path;
      }

    public static DriveType CheckFileLocation(string filename)
      {
      // GetDriveType needs a root path with a trailing backslash. The root of the file's path is
      // used, so the result reflects the drive that holds it.
      string root = Path.GetPathRoot(Path.GetFullPath(filename));
      return (DriveType)GetDriveType(root.EndsWith("\\") ? root : root + "\\");
      }

    /// <summary>
    /// Framework targets get null; only the server can create a BAML app here.
    /// </summary>
    public static IBamlParserApp CreateBamlApp()
      {
      if (!IsCore) return null;
      return DotNetCoreManager.Server.CreateBamlApp();
      }

    /// <summary>
    /// Maps a satellite assembly path to its main assembly. Example:
    /// "C:\app\de\MyApp.resources.dll" becomes "C:\app\de\MyApp.dll", which is tried as is and as
    /// .exe, then one folder up as "C:\app\MyApp.dll" and its .exe form. Returns null when the name
    /// has no ".resources" or none of the four files exists.
    /// </summary>
    public static string GetBaseFileNameFromSatelliteFileName(string satelliteFileName)
      {
      string nameWithoutResource = RemoveFinalPartFromName(satelliteFileName, ".resources");
      if (nameWithoutResource.Equals(satelliteFileName))
        {
        return null;
        }
      string dllOrExe =null;
        
      if (File.Exists(nameWithoutResource))
        {
        return nameWithoutResource;
        }
      else if (File.Exists(Path.ChangeExtension(nameWithoutResource, "exe")))
        {
        return Path.ChangeExtension(nameWithoutResource, "exe");
        }

      string pathAndManual = GetParentPath(nameWithoutResource);
      if (File.Exists(pathAndManual))
        {
        return pathAndManual;
        }

      if (File.Exists(Path.ChangeExtension(pathAndManual, "exe")))
        {
        dllOrExe = Path.ChangeExtension(pathAndManual, "exe");
        }

      return dllOrExe;
      }

    /// <summary>
    /// Moves the file name one folder up: "C:\app\de\MyApp.dll" becomes "C:\app\MyApp.dll".
    /// </summary>
    static string GetParentPath(string filepath)
      {
      var fullpathWithoutManual = Path.GetDirectoryName(filepath);
      var fname = Path.GetFileName(filepath);
      return Path.Combine(Path.GetDirectoryName(fullpathWithoutManual), fname);
      }

    /// <summary>
    /// Removes the last occurrence of part and keeps whatever follows it, so "MyApp.resources.dll"
    /// gives "MyApp.dll". Without the part, the input is returned unchanged, which the caller uses
    /// to spot a name that is not a satellite.
    /// </summary>
    static string RemoveFinalPartFromName(string resname, string part)
      {
      int dotpos = resname.LastIndexOf(part);
      if (dotpos >= 0)
        {
        return resname.Substring(0, dotpos) + resname.Substring(dotpos + part.Length);
        }
      return resname;
      }
    }
}
