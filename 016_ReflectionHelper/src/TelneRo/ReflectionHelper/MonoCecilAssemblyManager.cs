/*
 * Locates assemblies by name and reads them with Mono.Cecil, then answers questions about their
 * types without loading them into the runtime: whether properties are localizable, a property's
 * DefaultValue, base-type ancestry and the satellite contract version. A name is searched in the
 * configured folders as .dll, then as .exe, then through the retargetable-name map, then wherever
 * the runtime's reflection-only loader finds it. Each outcome is cached in
 * _AssemblyDefinitionsLoaded until Reset, with misses stored as null. Localizability and
 * default-value answers are memoised per type or per "Type::Property" key. Calling
 * FlagTypeOfExpressionOnly before the next public FindAndLoadAssembly keeps that lookup's folder
 * hits out of the cache and out of GetAssemblyFileList.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using Mono.Cecil;
using TelneRo.QuarovioInfo;
using System.Globalization;

namespace TelneRo.ReflectionHelper
{
    public class MonoCecilAssemblyManager
    {
        /// <summary>
        /// Folders searched in order; each entry is joined to the file name with a backslash.
        /// </summary>
        StringCollection _AssemblyPaths;
        /// <summary>
        /// Maps a full assembly name to another full name, which is tried when the original is not
        /// found in the folders.
        /// </summary>
        Dictionary<string, string> _RetargetableAssemblies;

        /// <summary>
        /// Shared by the two localizability checks: a bare type full name holds the
        /// HasLocalizableProperties answer, and "Type::Property" holds the IsLocalizableProperty
        /// answer. The "System.Object" entry, seeded as false, ends every base-type walk of
        /// HasLocalizableProperties.
        /// </summary>
        Dictionary<string, bool> _PropertyLocalizableInfo;
        /// <summary>
        /// DefaultValue results keyed "Type::Property"; a cached null still counts as a hit.
        /// </summary>
        Dictionary<string, System.Object> _PropertyDefaultValues;

        /// <summary>
        /// Keyed by full assembly name; a null value records a failed lookup so that name is not
        /// searched again.
        /// </summary>
        Dictionary<string, QuarovioAssemblyDefinitionInfo> _AssemblyDefinitionsLoaded;

        /// <summary>
        /// Set by FlagTypeOfExpressionOnly and cleared by the public FindAndLoadAssembly(string)
        /// after one lookup.
        /// </summary>
        bool _FlagTypeOfExpressionOnly = false;

        public MonoCecilAssemblyManager(StringCollection assemblyPaths, Dictionary<string, string> retargetableAssemblies)
        {
            _AssemblyPaths = assemblyPaths;
            _RetargetableAssemblies = retargetableAssemblies;

            _PropertyDefaultValues = new Dictionary<string, object>();

            _AssemblyDefinitionsLoaded = new Dictionary<string, QuarovioAssemblyDefinitionInfo>();

            _PropertyLocalizableInfo = new Dictionary<string, bool>();
            _PropertyLocalizableInfo["System.Object"] = false;
        }

        public void Reset()
        {
            _AssemblyDefinitionsLoaded.Clear();

            _PropertyLocalizableInfo.Clear();
            // Re-seed the System.Object stop entry, since Clear removed it and
            // HasLocalizableProperties relies on it to end its walk.
            _PropertyLocalizableInfo["System.Object"] = false;
        }

        string GetAssemblyLocation(string fullAssemblyName)
        {
            try
            {
                // Lets the runtime locate the assembly by its display name; any failure, including
                // a missing assembly, yields null.
                System.Reflection.Assembly assembly = System.Reflection.Assembly.ReflectionOnlyLoad(fullAssemblyName);
                if (assembly != null)
                {
                    return assembly.Location;
                }
            }
            catch (System.Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Tries each folder in order for assemblyname+exention and returns the first file Cecil
        /// can read, together with its path. A file that is not a valid image moves the search on
        /// to the next folder; any other read error is logged under "Parsing" and rethrown. Returns
        /// null when no folder holds a readable file, and caches nothing.
        /// </summary>
        public QuarovioAssemblyDefinitionInfo FindAndLoadAssembly(string assemblyname, string exention)
        {
            AssemblyDefinition adef = null;
            string filename = assemblyname + exention;
            foreach (string path in _AssemblyPaths)
            {
                string assemblypath = path + "\\" + filename;
                if (File.Exists(assemblypath))
                {
                    try
                    {
                        adef = AssemblyDefinition.ReadAssembly(assemblypath);
                    }
                    catch (BadImageFormatException)
                    {
                        continue;
                    }
                    catch(System.Exception e)
                    {
                        string method = string.Format("FindAndLoadAssembly({0})", assemblyname);
                        GlobalParseData.Singleton().ParseInfos.AddExceptionLogEntry(e, method, "Parsing");
                        throw e;
                    }
                    return new QuarovioAssemblyDefinitionInfo(adef, assemblypath);
                }
            }
            return null;
        }

        /// <summary>
        /// This method should only be used for type of expression which only need full properties list, no other actions.
        /// </summary>
        public AssemblyDefinition FindAndLoadAssembly(string fullAssemblyName)
        {
            // Goes through the caching overload with storeassembly true, then clears the
            // type-of-expression flag so it affects only this one lookup.
            var adef = FindAndLoadAssembly(fullAssemblyName, true);
            this._FlagTypeOfExpressionOnly = false;

            return adef;
        }

        /// <summary>
        /// Returns the first hit in this order: cache, folders as .dll, folders as .exe, the
        /// retargetable map, then the runtime's reflection-only location. storeassembly only
        /// decides whether the final misses are cached as null; a hit from the last step is cached
        /// either way.
        /// </summary>
        AssemblyDefinition FindAndLoadAssembly(string fullAssemblyName, bool storeassembly)
        {
            AssemblyDefinition adef;

            QuarovioAssemblyDefinitionInfo pai = null;

            // A cached null is a remembered failure and comes back as null without another search.
            if (_AssemblyDefinitionsLoaded.TryGetValue(fullAssemblyName, out pai))
            {
                if (pai == null)
                    return null;

                return pai.AssemblyDefinition;
            }
          

            // The converted name serves as the file base name for both folder searches, while the
            // cache key stays the full name.
            string assemblyname = ResNameMapper.QualifiedAssemblyNameToAssemblyName(fullAssemblyName);
            pai = FindAndLoadAssembly(assemblyname, ".dll");
            if (pai != null)
            {
                // With the type-of-expression flag set, a folder hit is returned but not cached,
                // so it also stays out of GetAssemblyFileList.
                if (!this._FlagTypeOfExpressionOnly)
                {
                    _AssemblyDefinitionsLoaded.Add(fullAssemblyName, pai);
                }
                return pai.AssemblyDefinition;
            }

            pai = FindAndLoadAssembly(assemblyname, ".exe");
            if (pai != null)
            {

                if (!this._FlagTypeOfExpressionOnly)
                {
                    _AssemblyDefinitionsLoaded.Add(fullAssemblyName, pai);
                }
                return pai.AssemblyDefinition;
            }

            string retargetablename;
            // Only a non-null mapped name is tried.
            if (_RetargetableAssemblies.TryGetValue(fullAssemblyName, out retargetablename))
            {
                if (retargetablename != null)
                {
                    // This goes through the public one-argument overload, so the
                    // type-of-expression flag has been cleared by the time this call continues.
                    adef = FindAndLoadAssembly(retargetablename);
                    if (adef != null)
                    {
                        // kind of add the retargetable one here.
                        _AssemblyDefinitionsLoaded.Add(fullAssemblyName, new QuarovioAssemblyDefinitionInfo(adef, null));

                        return adef;
                    }
                }
            }

            // Last resort: ask the runtime where the assembly lives; a null or missing location
            // ends the search.
            string location = GetAssemblyLocation(fullAssemblyName);
            if (location == null || !File.Exists(location))
            {
                if (storeassembly)
                {
                    _AssemblyDefinitionsLoaded.Add(fullAssemblyName, null);
                }
                return null;
            }

            // A file there that Cecil cannot read as an image counts as a miss; other read errors
            // propagate.
            try
            {
                adef = AssemblyDefinition.ReadAssembly(location);
            }
            catch (BadImageFormatException)
            {
                if (storeassembly)
                {
                    _AssemblyDefinitionsLoaded.Add(fullAssemblyName, null);
                }
                return null;
            }

            // Stored with a null path, so it is left out of GetAssemblyFileList.
            _AssemblyDefinitionsLoaded.Add(fullAssemblyName, new QuarovioAssemblyDefinitionInfo(adef, null));
            return adef;
        }

        /// <summary>
        /// Resolves tr and checks the resulting type. If tr cannot be resolved, including when tr
        /// is null, it returns false and sets ex.
        /// </summary>
        public bool HasLocalizableProperties(TypeReference tr, int level, ref UnresolvedTypeException ex)
        {
            try
            {
                TypeDefinition td = tr.Resolve();
                if (td != null)
                    return HasLocalizableProperties(td, level, ref ex);
            }
            catch
            {

            }
            ex = new UnresolvedTypeException("HasLocalizableProperties: TypeReference cannot resolve");
            return false;
        }

        /// <summary>
        /// Returns true as soon as a property declared on td carries [Localizable(true)]; otherwise
        /// it asks the base type through the public overload, with level counting the depth. Only
        /// the top-level call (level 0) caches its result, and only when no type in the chain
        /// failed to resolve. A true found directly on td is returned uncached.
        /// </summary>
        bool HasLocalizableProperties(TypeDefinition td, int level, ref UnresolvedTypeException ex)
        {

            // Cleared on every call so that, after the recursive call, ex reflects only failures
            // deeper in the chain.
            ex = null;
            string fullname = td.FullName;
            if (_PropertyLocalizableInfo.ContainsKey(fullname))
            {
                return _PropertyLocalizableInfo[fullname];
            }

            foreach (PropertyDefinition pd in td.Properties)
            {
                foreach (CustomAttribute ca in pd.CustomAttributes)
                {
                    if (ca.Constructor.DeclaringType.FullName.Equals("System.ComponentModel.LocalizableAttribute") && ca.ConstructorArguments.Count == 1)
                    {
                        // A bool argument prints as "True" or "False", so only Localizable(true)
                        // matches.
                        if (ca.ConstructorArguments[0].Value.ToString().Equals("True"))
                        {
                            return true;
                        }
                    }
                }
            }

            // Example: for C deriving from B deriving from System.Object, with no localizable
            // properties, the walk goes C (level 0), then B (level 1), then meets the seeded
            // System.Object entry and returns false; only C's entry is written.
            bool baselocallizable = HasLocalizableProperties(td.BaseType, level + 1, ref ex);
            if (level == 0 && ex == null)
                _PropertyLocalizableInfo[fullname] = baselocallizable;

            return baselocallizable;
        }

        /// <summary>
        /// Unlike HasLocalizableProperties, a type that cannot be resolved yields false without
        /// setting ex.
        /// </summary>
        public bool IsLocalizableProperty(TypeReference tr, string propertyName, ref UnresolvedTypeException ex)
        {
            try
            {
                TypeDefinition td = tr.Resolve();
                if (td != null)
                    return IsLocalizableProperty(td, propertyName, ref ex);
            }
            catch
            {

            }

            return false;
        }

        PropertyDefinition GetPropertyDefinition(TypeDefinition td, string name)
        {
            foreach (PropertyDefinition pd in td.Properties)
            {
                if (pd.Name.Equals(name))
                    return pd;
            }
            return null;
        }

        /// <summary>
        /// Looks only at properties declared on td, so a name not found there is cached as false
        /// without checking base types. Among single-argument attributes the first match wins:
        /// DesignerSerializationVisibility Hidden or Content gives false, and Localizable gives its
        /// own flag. Both results are cached under "Type::Property". With neither attribute
        /// present, the answer comes from the base type and is not cached under this key.
        /// </summary>
        bool IsLocalizableProperty(TypeDefinition td, string propertyname, ref UnresolvedTypeException ex)
        {
            string fullname = td.FullName + "::" + propertyname;
            if (_PropertyLocalizableInfo.ContainsKey(fullname))
            {
                return _PropertyLocalizableInfo[fullname];
            }

            PropertyDefinition pd = GetPropertyDefinition(td, propertyname);
            if (pd == null)
            {
                _PropertyLocalizableInfo[fullname] = false;
                return false;
            }

            foreach (CustomAttribute ca in pd.CustomAttributes)
            {
                if (ca.ConstructorArguments.Count == 1)
                {
                    string s = ca.Constructor.DeclaringType.FullName;
                    {
                        if (s.Equals("System.ComponentModel.DesignerSerializationVisibilityAttribute"))
                        {
                            // The argument is compared with the boxed int of each enum member, so
                            // it matches only when Cecil exposes the value as an int.
                            if (ca.ConstructorArguments[0].Value.Equals((int)DesignerSerializationVisibility.Hidden) || ca.ConstructorArguments[0].Value.Equals((int)DesignerSerializationVisibility.Content))
                            {
                                _PropertyLocalizableInfo[fullname] = false;
                                return false;
                            }                        
                        }
                        if (s.Equals("System.ComponentModel.LocalizableAttribute") && ca.ConstructorArguments.Count == 1)
                        {
                            if (ca.ConstructorArguments[0].Value.ToString().Equals("True"))
                            {
                                _PropertyLocalizableInfo[fullname] = true;
                                return true;
                            }
                            else
                            {
                                _PropertyLocalizableInfo[fullname] = false;
                                return false;
                            }
                        }
                    }
                }
            }

            // A null base type ends the walk with false through the public overload's catch.
            return IsLocalizableProperty(td.BaseType, propertyname, ref ex);
        }

        /// <summary>
        /// Returns the single argument of the assembly's SatelliteContractVersionAttribute as text,
        /// or null when that attribute is absent or reading the attributes throws.
        /// </summary>
        public string GetSatelliteContractVersion(AssemblyDefinition ad)
        {
            try
            {
                foreach (CustomAttribute ca in ad.CustomAttributes)
                {
                    if (ca.ConstructorArguments.Count == 1 && ca.Constructor.DeclaringType.FullName.Equals("System.Resources.SatelliteContractVersionAttribute"))
                    {
                        CustomAttributeArgument ctorArg = ca.ConstructorArguments[0];
                        return ctorArg.Value.ToString();
                    }
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Unlike the other public lookups, nothing here catches a failure to resolve tr, so it
        /// reaches the caller.
        /// </summary>
        public object GetDefaultPropertyValue(TypeReference tr, string propertyName)
        {
            return GetDefaultPropertyValue(tr.Resolve(), propertyName);
        }

        public bool IsInheritedFrom(TypeReference tr, string fullname)
        {
            try
            {
                TypeDefinition td = tr.Resolve();
                if (td != null)
                    return IsInheritedFrom(td, fullname);
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Walks td and its base types comparing full names, stopping with false at System.Object
        /// or at a base that cannot be resolved. td itself counts, so a type matches its own name.
        /// </summary>
        public bool IsInheritedFrom(TypeDefinition td, string fullname)
        {
            if (td == null)
                return false;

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
        /// Lists only cached assemblies that came from a folder search, since retargeted and
        /// runtime-located entries carry a null path and failures are null.
        /// </summary>
        public List<string> GetAssemblyFileList()
        {
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, QuarovioAssemblyDefinitionInfo> pai in _AssemblyDefinitionsLoaded)
            {
                if (pai.Value != null && pai.Value.AssemblyPath != null)
                    list.Add(pai.Value.AssemblyPath);
            }
            return list;
        }


        /// <summary>
        /// Throws when td declares no property of that name. With one argument, the first
        /// DefaultValueAttribute's raw argument is the value; with two, the first is mapped to a
        /// type name and loaded with Type.GetType, and the second is converted by that type's
        /// TypeConverter under en-US. Example: (typeof(Size), "10, 20") gives a Size of 10 by 20
        /// when the type loads, else null. The chosen value, even null, is cached; a property
        /// without the attribute returns null uncached.
        /// </summary>
        object GetDefaultPropertyValue(TypeDefinition td, string propertyname)
        {
            string fullname = td.FullName + "::" + propertyname;
            if (_PropertyDefaultValues.ContainsKey(fullname))
            {
                return _PropertyDefaultValues[fullname];
            }

            PropertyDefinition pd = GetPropertyDefinition(td, propertyname);
            if (pd == null)
                throw new System.Exception("We should only have one property definition");

            foreach (CustomAttribute ca in pd.CustomAttributes)
            {
                
                if (ca.Constructor.DeclaringType.FullName.Equals("System.ComponentModel.DefaultValueAttribute") && (ca.ConstructorArguments.Count == 1 || ca.ConstructorArguments.Count == 2))
                {
                    object o=null;
                    if (ca.ConstructorArguments.Count == 2)
                    {
                        Type valueType = System.Type.GetType(ResNameMapper.SafeTypeReferenceToFullQualfiedAssemblyName((TypeReference)ca.ConstructorArguments[0].Value));
                        if (valueType != null)
                            o = TypeDescriptor.GetConverter(valueType).ConvertFromString(null, new CultureInfo("en-US"), ca.ConstructorArguments[1].Value.ToString());
                    }
                    else
                        o = ca.ConstructorArguments[0].Value;
                    _PropertyDefaultValues[fullname] = o;
                    return o;
                   
                }
            }

            return null;
        }

        /// <summary>
        /// Affects only the next public FindAndLoadAssembly(string), which clears the flag again.
        /// </summary>
        public void FlagTypeOfExpressionOnly()
        {
            _FlagTypeOfExpressionOnly = true;
        }
    }
}
