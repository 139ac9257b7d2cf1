/*
 * Reads a compiled assembly with Mono.Cecil and walks its embedded resources, handing XAML
 * documents, string tables and image or XML items to a host custom-file object that registers them
 * and can return translated values. ParseFile is the entry point: it stores the action code, host
 * file and tools in fields that every private helper reads, so those helpers only work inside a
 * ParseFile call. Resource sets go through ProcessResourceFile, which tries XAML first and falls
 * back to a string table, while other resources go straight to HandleInternalResource. For the
 * manage action the results are collected into a new satellite assembly that carries the target
 * culture, and it is written to the host file's filename property.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using Mono.Cecil;
using Pass.AddIn.Core;
using System.IO;
using Pass.AddIn.Framework;
using DnDotNet.ReflectionHelper;

namespace Pass.Silverlight
{
    /// <summary>
    /// The only instance is built by the static constructor and reached through Instance. Its
    /// fields persist between calls, so each ParseFile call overwrites the state left by the
    /// previous one.
    /// </summary>
    public class SilverlightAddIn
    {
        public static SilverlightAddIn Instance { get; private set; }
        public String Name { get; private set; }
        public String FullName { get; private set; }
        /// <summary>
        /// Holds the version of the assembly's mscorlib reference, or an empty string when there is
        /// none.
        /// </summary>
        public String DotNetFramework { get; private set; }

        static SilverlightAddIn()
        {
            Instance = new SilverlightAddIn();
        }
        private SilverlightAddIn()
        { }

        const string XamlResourceType = "Silverlight.XAML";
        const string StringTableResourceType = "StringTable.NET";

        /// <summary>
        /// Action code passed to ParseFile. The helpers compare it with the CPConst action
        /// constants to choose between only registering resources and also reading back or writing
        /// translated values.
        /// </summary>
        int _action;
        CPAICustomFile _customFile;
        CPAIApplicationTools _appTools;
        /// <summary>
        /// Created anew by each ParseFile call. Until the first call it is null, and
        /// GetFailedAssemblyList then returns null.
        /// </summary>
        XamlParser _parser;

        /// <summary>
        /// Write a log messsage.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="type">Type</param>
        public void WriteLog(string message, ATLogType type)
        {
            // Relies on _appTools having been set by an earlier ParseFile call.
            _appTools.WriteLog(message, type);
        }

        /// <summary>
        /// Parse a Silverlight file
        /// </summary>
        /// <param name="file">file</param>
        /// <param name="action">action</param>
        /// <param name="customFile">customFile</param>
        /// <param name="appTools">appTools</param>
        public void ParseFile(string file, int action, CPAICustomFile customFile, CPAIApplicationTools appTools, string targetFileNonSilverlightAssemblies = null)
        {
            // These fields are stored first because the private helpers read them instead of
            // taking them as parameters.
            _action = action;
            _customFile = customFile;
            _appTools = appTools;

            var assembly = AssemblyDefinition.ReadAssembly(file);

            Name = assembly.Name.Name;
            FullName = assembly.Name.FullName;
            DotNetFramework = GetFrameworkDependency(assembly);

            // The last argument is true only for the manage action.
            _parser = new XamlParser(assembly, file, action == CPConst.ACT_MANAGE);

            CultureInfo ti = null;
            if (action == CPConst.ACT_MANAGE)
            {
                bool bufWriteAccess = true;
                // The list info supplies Lang2, the target language as an LCID.
                CPAIListInfo listInfo = customFile.GetListInfo(ref bufWriteAccess);

                try
                {
                    // The resulting culture's IETF tag becomes the satellite culture and is
                    // inserted into the resource names. If the conversion throws, the error is
                    // logged and ParseFile returns before any resource is touched, so nothing is
                    // written.
                    ti = CultureInfoLcidConversion.ConvertLcidToCultureInfo(GlobalParseData.Singleton().AppTools, (int)listInfo.Lang2, null);
                }
                catch (Exception ex)
                {
                    var msg = ex.Message + "\n" + ex.StackTrace;
                    GlobalParseData.Singleton().AppTools.WriteLog(msg, ATLogType.AT_E_ERR);
                    return;
                }

            }

            string path = null;
            AssemblyDefinition sateliteAssembly = null;
            var module = assembly.MainModule;
            if (action == CPConst.ACT_MANAGE)
            {
                path = customFile.GetProperty(CustFileProperty.PROPERTY_FILENAME, PropSelectionType.PROP_CATEGORY_OBJECT).ToString();
                // The name is changed on the loaded source assembly so the satellite gets the name
                // of the source plus ".resources", for example "MyApp" becomes "MyApp.resources".
                // Name and FullName were read earlier, so they keep the original value.
                assembly.Name.Name = assembly.Name.Name + ".resources";
                sateliteAssembly = AssemblyDefinition.CreateAssembly(assembly.Name, module.Name, ModuleKind.Dll);
                sateliteAssembly.Name.Version = assembly.Name.Version;
                sateliteAssembly.Name.Culture = ti.IetfLanguageTag;
                sateliteAssembly.Name.PublicKey = assembly.Name.PublicKey;
                sateliteAssembly.Name.PublicKeyToken = assembly.Name.PublicKeyToken;

                // The satellite gets a single explicit mscorlib reference with a fixed version,
                // neutral culture and the token bytes below.
                var mscorlibAssemblyName = new AssemblyNameReference("mscorlib", new Version("2.0.5.0"));
                mscorlibAssemblyName.Culture = "neutral";
                var tokenBytes = new byte[8] { 0x7c, 0xec, 0x85, 0xd7, 0xbe, 0xa7, 0x79, 0x8e };
                mscorlibAssemblyName.PublicKeyToken = tokenBytes;

                sateliteAssembly.MainModule.AssemblyReferences.Add(mscorlibAssemblyName);
            }

            string newFilename = null;

            // The index i names the per-resource temporary files, and the same index is used later
            // to join those files in source order.
            for (int i = 0; i < module.Resources.Count; i++)
            {
                if (targetFileNonSilverlightAssemblies != null)
                {
                    // When a target file is given, each resource set is written to its own file,
                    // for example "out.bin" and index 2 give "out.bin_2".
                    newFilename = targetFileNonSilverlightAssemblies + "_" + i.ToString();
                }

                EmbeddedResource embeddedResource = module.Resources[i] as EmbeddedResource;
                MemoryStream memStream = new MemoryStream(embeddedResource.GetResourceData());
                MemoryStream memResStream = new MemoryStream();
                ResourceWriter newResWriter = null;

                // The suffix test ignores case and decides between processing a whole resource set
                // and handing over a single raw item.
                if (embeddedResource.Name.ToLower().EndsWith(".resources"))
                {
                    if (String.IsNullOrEmpty(newFilename) == false)
                    {
                        newResWriter = new ResourceWriter(newFilename);
                    }
                    else
                    {
                        newResWriter = new ResourceWriter(memResStream);
                    }
                    var resourceReader = new ResourceReader(memStream);
                    ProcessResourceFile(embeddedResource, resourceReader, newResWriter);
                }
                else
                {
                    // The scan action skips raw items entirely. The other actions pass the raw
                    // bytes to the host, but only manage uses the bytes that come back, which
                    // replace the empty memResStream.
                    if (action != CPConst.ACT_SCAN)
                    {
                        byte[] translatedData = null;
                        HandleInternalResource(embeddedResource.Name, embeddedResource.GetResourceData(), out translatedData);
                        if (translatedData != null && action == CPConst.ACT_MANAGE)
                        {
                            //Putting it back where it came from.
                            memResStream = new MemoryStream(translatedData);
                        }
                    }
                }

                if (action == CPConst.ACT_MANAGE)
                {
                    // Starts as the original so that resources with nothing new are copied into
                    // the satellite unchanged.
                    EmbeddedResource newEmbeddedResource = embeddedResource;
                    if (newResWriter != null)
                        newResWriter.Close();

                    // A new resource is built when a writer was used or translated raw bytes
                    // exist. Its name gets the culture segment from GetTargetResourceName.
                    if (newResWriter != null || memResStream.Length > 0)
                    {
                        var newName = GetTargetResourceName(embeddedResource.Name, ti);
                        if (newResWriter != null && String.IsNullOrEmpty(newFilename) == false)
                        {
                            byte[] bytes = File.ReadAllBytes(newFilename);
                            newEmbeddedResource = new EmbeddedResource(newName, embeddedResource.Attributes, bytes);
                        }
                        else
                        {
                            newEmbeddedResource = new EmbeddedResource(newName, embeddedResource.Attributes, memResStream.ToArray());
                        }
                    }
                    // Resources are added in the same order as in the source module.
                    sateliteAssembly?.MainModule.Resources.Add(newEmbeddedResource);
                }
            }

            if (action == CPConst.ACT_MANAGE)
            {
                // newFilename is set only when a target file was given and at least one resource
                // exists. The per-index files are then joined in index order, and indexes without
                // a file, such as raw items, are skipped.
                if (String.IsNullOrEmpty(newFilename) == false)
                {
                    using (var output = File.Create(targetFileNonSilverlightAssemblies))
                    {
                        for (int i = 0; i < module.Resources.Count; i++)
                        {
                            if (!File.Exists(targetFileNonSilverlightAssemblies + "_" + i.ToString()))
                                continue;
                            var input = File.OpenRead(targetFileNonSilverlightAssemblies + "_" + i.ToString());
                            input.CopyTo(output);
                        }

                    }
                }
                sateliteAssembly.Write(path);
            }
        }

        /// <summary>
        /// Inserts the culture tag before the last ".resources", which is found ignoring case. For
        /// example "MyApp.Strings.resources" with de-DE gives "MyApp.Strings.de-DE.resources".
        /// Names without that suffix, such as images, come back unchanged.
        /// </summary>
        string GetTargetResourceName(string resName, CultureInfo lang)
        {
            int soIdx = resName.ToLower().LastIndexOf(".resources");
            if (soIdx > -1)
                return string.Format("{0}.{1}.resources", resName.Substring(0, soIdx), lang.IetfLanguageTag);
            return resName;
        }

        /// <summary>
        /// Takes the segment between the last two dots and treats it as a culture name when it has
        /// two letters or a '-' as its third character. "Strings.fr-FR.resources" yields "fr-FR"
        /// and that culture's LCID, while "Strings.resources" has no earlier dot and yields 0. The
        /// result is also 0 when the segment has another shape or the conversion throws.
        /// </summary>
        private int GetLanguageCode(string resourceName)
        {
            int lastPt = resourceName.LastIndexOf('.');
            if (lastPt < 1)
                return 0;
            int prevPt = resourceName.LastIndexOf('.', lastPt - 1);

            if (prevPt < 1)
                return 0;
            string LangStr = resourceName.Substring(prevPt + 1, lastPt - prevPt - 1);
            // For example "Common" has length 6 and 'm' at index 2, so "Strings.Common.resources"
            // yields 0.
            if ((LangStr.Length == 2) || ((LangStr.Length > 2) && (LangStr[2] == '-')))
            {
                CultureInfo cl;
                try
                {
                    cl = CultureInfoLcidConversion.ConvertLcidToCultureInfo(LangStr);
                }
                catch
                {
                    return 0;
                }

                return cl.LCID;
            }
            else
                return 0;
        }

        private void ProcessResourceFile(EmbeddedResource embeddedResource, ResourceReader resourceReader, ResourceWriter resourceWriter)
        {
            // A language is only read from the name for scan and multi. For transfer and manage it
            // stays 0.
            int langId = 0;
            if (_action == CPConst.ACT_SCAN || _action == CPConst.ACT_MULTI)
                langId = GetLanguageCode(embeddedResource.Name);
            // Both methods call GetEnumerator on the same reader and so each reads the entries
            // from the start. The string-table pass runs only when no XAML entry was registered or
            // processed.
            var ok = ProcessXamlResource(resourceReader, resourceWriter, _customFile, langId);
            if (!ok) //if no xaml then shlep stringtable changes
                ProcessStringTable(embeddedResource.Name, resourceReader, resourceWriter, _customFile, langId);
        }

        /// <summary>
        /// Compares the extension without regard to case. The list has to match the cases in
        /// HandleInternalResource.
        /// </summary>
        private bool IsInternalResource(string resName)
        {
            int typePoint = resName.LastIndexOf(".");
            if (typePoint < 0)
            {
                return false;
            }
            string typeName = resName.Substring(typePoint + 1, resName.Length - typePoint - 1).ToLower();
            if (typeName.Equals("bmp") || typeName.Equals("ico") || typeName.Equals("png") || typeName.Equals("xml"))
            {
                return true;
            }
            return false;
        }

        private bool ProcessXamlResource(ResourceReader resourceReader, ResourceWriter resourceWriter, CPAICustomFile customFile, int langId)
        {
            // Entries whose name ends in .xaml go to the parser, and other stream-valued entries
            // with an image or xml extension go to HandleInternalResource. All remaining entries,
            // such as strings, are ignored here.
            var i = resourceReader.GetEnumerator();
            bool regionFound = false;
            while (i.MoveNext())
            {
                string resName = i.Key.ToString();
                Stream stream = i.Value as Stream;
                if (resName.ToLower().EndsWith(".xaml"))
                {
                    // Scan only registers the XAML resource without parsing it.
                    if (this._action == CPConst.ACT_SCAN)
                    {
                        customFile.HandleResource(XamlResourceType, resName, langId, 0);
                        regionFound = true;
                    }
                    else if (this._action == CPConst.ACT_TRANSFER || this._action == CPConst.ACT_MANAGE || this._action == CPConst.ACT_MULTI)
                    {
                        try
                        {
                            var xamlResource = new XamlResource(resName, stream);
                            var newStream = HandleXamlResource(xamlResource, customFile, langId);
                            if (newStream != null)
                            {
                                // The parsed stream for app.xaml is not written, and the continue
                                // also skips setting regionFound for this entry.
                                if (resName.ToLower().Equals("app.xaml"))
                                    continue;
                                resourceWriter.AddResource(resName, newStream);
                            }
                            regionFound = true;
                        }
                        catch (Exception ex)
                        {
                            // The error is logged with the resource name and recorded, and the
                            // loop goes on with the next entry.
                            var msg = string.Format("An error occurred while parsing '{0}'", resName);

                            this.WriteLog(msg, ATLogType.AT_E_ERR);

                            Exception internalException = ex.InnerException;

                            // When an inner exception exists, only its message is recorded.
                            // Otherwise the whole exception is recorded.
                            if (internalException != null)
                            {
                                GlobalParseData.Singleton().ParseInfos.AddExceptionLogEntry(internalException.Message, resName, "ProcessXamlResource");
                            }
                            else
                            {
                                GlobalParseData.Singleton().ParseInfos.AddExceptionLogEntry(ex, resName, "ProcessXamlResource");
                            }
                        }
                    }
                }
                else if (stream != null)
                {
                    if (IsInternalResource(resName))
                    {
                        // Reads the whole stream into a buffer of its reported length with a
                        // single Read call.
                        byte[] byteStream = new byte[stream.Length];
                        var length = stream.Read(byteStream, 0, (int)stream.Length);
                        byte[] translatedData = null;
                        HandleInternalResource(resName, byteStream, out translatedData);
                        // HandleInternalResource only returns bytes under manage, so the writer
                        // only receives these items in that action.
                        if (translatedData != null)
                        {
                            var t = new MemoryStream(translatedData);
                            resourceWriter.AddResource(resName, t);
                        }
                    }
                }
            }
            return (regionFound);
        }

        /// <summary>
        /// Returns the name without its culture segment. Names where GetLanguageCode finds no
        /// culture, or where the LCID conversion throws (which is logged), come back unchanged.
        /// </summary>
        private string RemoveLangPartFromName(string resname)
        {
            var langId = GetLanguageCode(resname);
            if (langId == 0)
                return resname;

            CultureInfo lang;
            try
            {
                lang = CultureInfoLcidConversion.ConvertLcidToCultureInfo(GlobalParseData.Singleton().AppTools, langId, null);
            }
            catch (Exception ex)
            {
                var msg = ex.Message + "\n" + ex.StackTrace;
                GlobalParseData.Singleton().AppTools.WriteLog(msg, ATLogType.AT_E_ERR);
                return resname;
            }

            // This cuts the name at the language segment. For example,
            // "Strings.de-DE.resources" becomes "Strings.resources".
            var soIdx = resname.LastIndexOf('.', resname.LastIndexOf('.') - 1) + 1;

            return string.Format("{0}resources", resname.Substring(0, soIdx));
        }

        private bool ProcessStringTable(string resourceName, ResourceReader resourceReader, ResourceWriter resourceWriter, CPAICustomFile customFile, int langId)
        {
            // For action value 4 the culture segment is stripped, so the resource registers under
            // its name without a culture.
            if (_action == 4) resourceName = RemoveLangPartFromName(resourceName);
            // The resource is registered for every action, and scan stops right after that.
            CPAIResource resource = customFile.HandleResource(StringTableResourceType, resourceName, langId, 0);
            if (_action == CPConst.ACT_SCAN)
            {
                return true;
            }
            // Entries are first copied into two parallel lists. A non-string key or value makes
            // the method return false before any token is created or anything is written.
            var dictEnum = resourceReader.GetEnumerator();
            List<String> keys = new List<String>();
            List<String> values = new List<String>();
            while (dictEnum.MoveNext())
            {
                if (!(dictEnum.Value is String) || !(dictEnum.Key is String))
                    return false;
                keys.Add(dictEnum.Key as String);
                values.Add(dictEnum.Value as String);
            }
            for (int i = 0; i < keys.Count; i++)
            {
                // The token index is the entry's position in enumeration order.
                CPAIToken token = resource.GetToken(i, true);
                token.SetProperty(enmTokenProperties.TP_KEY, keys[i]);
                token.SetProperty(enmTokenProperties.TP_VALUE, values[i]);
                resource.HandleToken();

                // Under manage the value is read back from the token, where the host may have
                // replaced it with a translation, and written under the original key.
                if (_action == CPConst.ACT_MANAGE)
                {
                    string newVal = token.GetProperty(enmTokenProperties.TP_VALUE, PropSelectionType.PROP_CATEGORY_TOKEN) as string;
                    resourceWriter.AddResource(keys[i], newVal);
                }
            }
            return true;
        }

        /// <summary>
        /// Each parser callback creates the next token, counted by tokCount which the lambda
        /// captures. The key joins uid and property name, for example "Button1" and "Content" give
        /// "Button1.Content". The callback returns the token's current value only under manage and
        /// null otherwise.
        /// </summary>
        private Stream HandleXamlResource(XamlResource xamlResource, CPAICustomFile cf, int langId)
        {
            CPAIResource resource = cf.HandleResource(XamlResourceType, xamlResource.ResourceName, langId, 0);
            int tokCount = 0;
            return _parser.ParseResource(xamlResource, (uid, info) =>
            {
                string transStr = null;
                CPAIToken token = resource.GetToken(tokCount++, true);
                token.SetProperty(enmTokenProperties.TP_KEY, string.Format("{0}.{1}", uid, info.PropertyName));
                token.SetProperty(enmTokenProperties.TP_VALUE, info.Data);
                resource.HandleToken();
                if (_action == CPConst.ACT_MANAGE)
                    transStr = token.GetProperty(enmTokenProperties.TP_VALUE, PropSelectionType.PROP_CATEGORY_TOKEN) as string;
                return transStr;
            });
        }

        /// <summary>
        /// Handle internal resource (xml, ico, bmp, png).
        /// </summary>
        /// <param name="resName">resource name</param>
        /// <param name="data">data</param>
        /// <param name="translatedData">translated data</param>
        private void HandleInternalResource(string resName, byte[] data, out byte[] translatedData)
        {
            translatedData = null;
            int typePoint = resName.LastIndexOf(".");
            if (typePoint < 0)
            {
                return;
            }
            string typeName = resName.Substring(typePoint + 1, resName.Length - typePoint - 1);
            CPAIResData restype = null;
            // The host is asked for a new resource data object only under manage.
            bool newRes = _action == CPConst.ACT_MANAGE;
            switch (typeName.ToLower())
            {
                case "xml":
                case "bmp":
                case "ico":
                case "png":
                    restype = _customFile.CreateResData(data, data.Length, newRes); ;
                    // The host receives the type in upper case, for example "PNG".
                    _customFile.HandleInternalResource(typeName.ToUpper(), resName, restype);
                    break;

                default:
                    break;
            }
            // The bytes are taken from the host object before DestroyResData releases it.
            if (_action == CPConst.ACT_MANAGE && restype != null)
                translatedData = restype.GetMem();

            if (restype != null)
                _customFile.DestroyResData(restype);
        }

        /// <summary>
        /// Returns the version of the first reference whose name matches mscorlib ignoring case.
        /// </summary>
        private String GetFrameworkDependency(AssemblyDefinition ass)
        {
            String frameworkVersion = String.Empty;

            for (int i = 0; i < ass.MainModule.AssemblyReferences.Count; i++)
            {
                if (ass.MainModule.AssemblyReferences[i].Name.ToLower().Equals("mscorlib"))
                {
                    frameworkVersion = ass.MainModule.AssemblyReferences[i].Version.ToString();
                    return frameworkVersion;
                }
            }

            return frameworkVersion;
        }

        /// <summary>
        /// Returns null when ParseFile has not yet created a parser.
        /// </summary>
        public Dictionary<string, bool> GetFailedAssemblyList()
        {
            if (_parser != null)
                return _parser.GetFailedAssemblyList();
            else
                return null;
        }
    }
}
