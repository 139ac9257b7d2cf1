/*
 * Holds the string and binary entries of one .NET resource file (ResX, ResW or compiled
 * .resources) and moves them between a resource reader, the host's translation resource and a
 * target writer. The constructor fills two keyed tables from the reader, and UpdateResourceData
 * overlays satellite values onto those same keys. ToFromPassolo turns each string into a token,
 * reads the translated text back, and sets the Changed flags and ExtraComment. GenerateTarget
 * picks a writer from the target extension and framework, and AddResourceToWriter then emits the
 * entries whose Changed flags that token pass set.
 */
#region using and path
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using Pass.AddIn.Core;
using DnDotNet.WFControlModel;
using DnDotNet.ReflectionHelper;
using DnDotNet.ProblemReport;
using DnDotNet.Tools;
using System.IO;
using DotNetCoreSupport.Common;
using ExtensionMethods;
using ResourceReaderWriter;
using DotNetSetup;

using ReflectionHelper;

#endregion

namespace DnDotNet.Parser.Resources
{
    public class WFStringTableResource : IResource
    {
        #region IResource implementation
        #region Members
        public string Name { get; private set; }

        /// <summary>
        /// Stays empty until ToFromPassolo reads the GUID of the matched host resource;
        /// GetResourceId returns it unchanged.
        /// </summary>
        private string _resourceId = string.Empty;
        private bool _isResx;
        private int _langID = 0;
        /// <summary>
        /// Framework reported by the reader. GenerateTarget uses it to choose between a plain
        /// .resources writer and building a target assembly, and it rejects the unknown value on
        /// that path.
        /// </summary>
        private DotNetCoreSupport.Common.DotNetVersion DependentFramework;
        
        // populated during Load operations
        BaseResourceReader _ResReader;
        /// <summary>
        /// Both tables are keyed by resource name and take only the reader's keys, so the later
        /// satellite and token passes only touch entries found at construction.
        /// </summary>
        Dictionary<string, StringAndComment> _Strings;
        Dictionary<string, WFBinaryProperty> _BinaryData;

        /// <summary>
        /// Collects the messages of binary extractions that fail in ToFromPassolo, added through
        /// AddParseError.
        /// </summary>
        internal StringCollection ParseErrors;
        #endregion

        #region Public Functions
        //
        // This constructor is used when reading a resource
        //
        public WFStringTableResource(BaseResourceReader resreader, string name, bool isResx, int langid)
        {
            Name = name;
            _isResx = isResx;
            _langID = langid;
            _ResReader = resreader;
            _Strings = new Dictionary<string, StringAndComment>();
            _BinaryData = new Dictionary<string, WFBinaryProperty>();
            ParseErrors = new StringCollection();

            DependentFramework = resreader.GetDependentFramework();
            // Only entries whose type is string or one of four binary types are kept; null values
            // and every other type are dropped. Dictionary.Add throws if the reader yields the
            // same key twice.
            IDictionaryEnumerator resourceEnum = resreader.GetResourceEnumerator();
            while (resourceEnum.MoveNext())
            {
                if (resourceEnum.Value != null)
                {
                    string strName = resourceEnum.Key.ToString();
                    IDotNetObject dotNetObj = resourceEnum.Value as IDotNetObject;
                    // A wrapped value reports its type name through IDotNetObject, since its
                    // runtime type is the wrapper; a plain value uses its own runtime type.
                    string strValueTypeName = dotNetObj != null ? dotNetObj.GetTypeFullName() : resourceEnum.Value.GetType().FullName;
                    if (strValueTypeName.Equals("System.String"))
                    {
                        string str = dotNetObj != null ? dotNetObj.GetToString() : resourceEnum.Value.ToString();
                        string comment = resreader.GetComment(strName);
                        _Strings.Add(strName, new StringAndComment(str, comment));
                    }
                    else if (strValueTypeName.Equals("System.Drawing.Bitmap") ||
                        strValueTypeName.Equals("System.Drawing.Icon") ||
                        strValueTypeName.Equals("System.IO.MemoryStream") ||
                        strValueTypeName.Equals("System.Byte[]")
                        )
                    {
                        string typeFullName = DotNetHelper.GetObjectTypeAssemblyQualifiedName(resourceEnum.Value);
                        _BinaryData.Add(strName, new WFBinaryProperty(strName, typeFullName, resourceEnum.Value, false));
                    }
                }
            }
        }

        public bool IsValidResource()
        {
            return true;
        }

        public long Parse()
        {
            return 0;
        }

        public void AddParseError(string error)
        {
            ParseErrors.Add(error);
        }

        public void UpdateResourceData(IResource satellite)
        {
            // Anything but a SatelliteResource is ignored.
            if (satellite is SatelliteResource == false) return;

            IDictionaryEnumerator satelliteEnum = ((SatelliteResource)satellite).ResReader.GetResourceEnumerator();
            while (satelliteEnum.MoveNext())
            {
                // Non-string keys and keys absent from both tables are skipped, so a satellite
                // never adds entries; it only replaces the values of existing strings or binaries.
                string strName = satelliteEnum.Key as string;
                if (strName != null)
                {
                    if (_Strings.ContainsKey(strName))
                    {
                        string str = DotNetHelper.GetObjectToString(satelliteEnum.Value);
                        _Strings[strName].Data = str;
                    }
                    else if (_BinaryData.ContainsKey(strName))
                    {
                        _BinaryData[strName].SetData(satelliteEnum.Value);
                    }
                }
            }
        }

        public bool ResourceContainsStrings()
        {
            return _Strings.Count > 0;
        }

        //
        // Prepare files for editing:
        // Create Passolo Resources:
        //
        public long ListContent()
        {
            // Registers the resource under its full name and language; the returned resource
            // object is not used here.
            string fullName = ResNameMapper.ResNameToFullName(Name);
            GlobalParseData.Singleton().CustomFile.HandleResource("StringTable.NET", fullName, _langID, 0);

            // ResX-based names also get a target-path rule suggestion, with .resw getting a
            // different rule from other ResX files.
            if (_isResx)
            {
                // special case for .resw
                if (Path.GetExtension(Name).Equals(".resw", StringComparison.CurrentCultureIgnoreCase))
                {
                    GlobalParseData.Singleton().CustomFile.SuggestTargetPathRule(3);
                }
                else
                {
                    GlobalParseData.Singleton().CustomFile.SuggestTargetPathRule(2);
                }
            }
            return 0;
        }
        //
        // Reader Pass: Create tokens for each resource string
        //
        public long ToFromPassolo()
        {
            // writeOnly is true when IsWriteOnlyChanged is off. In that case every entry below is
            // marked Changed, even when its text or bytes did not change.
            bool writeOnly = !GlobalParseData.Singleton().ProjectSettings.IsWriteOnlyChanged;
            bool bSegment = GlobalParseData.Singleton().ProjectSettings.IsEnabledSegmentation;
            string fullname = ResNameMapper.ResNameToFullName(Name);
            bool isNameText = false;
            
            if (_Strings.Count > 0)
            {
                // Lookup falls back in order: the full name as a string table, then the name
                // without extension as a string table, then the same short name as a Dialog.NET
                // resource with language 0. Only the last case sets isNameText, and if all three
                // fail an exception is thrown.
                CPAIResource CPResource = GlobalParseData.Singleton().CustomFile.HandleResource("StringTable.NET", fullname, _langID, 0);
                if (CPResource == null)
                {
                    // maybe it's not ResX
                    string localresname = Path.GetFileNameWithoutExtension(fullname);
                    if (CPResource == null) CPResource = GlobalParseData.Singleton().CustomFile.HandleResource("StringTable.NET", localresname, _langID, 0);
                    if (CPResource == null)
                    {
                        CPResource = GlobalParseData.Singleton().CustomFile.HandleResource("Dialog.NET", localresname, 0, 0);
                        isNameText = true;
                    }
                }
                if (CPResource == null)
                    throw new Exception(string.Format("HandleResource error: {0}", fullname));

                // Resource Identifier
                _resourceId = CPResource.GetProperty(enmDefaultResourceProperties.rpcGUID).ToString();

                foreach (KeyValuePair<string, StringAndComment> pair in _Strings)
                {
                    // A fresh token is requested for each string, filled, and then committed by
                    // HandleToken.
                    CPAIToken CPToken = CPResource.GetToken(0, true);
                    string strName = pair.Key;
                    if (isNameText)
                    {
                        CPToken.SetProperty(enmTokenProperties.tpcLanguageID , 1);
                        // For the dialog fallback, element names lose a trailing .Text; for
                        // example "label1.Text" (11 chars) minus 5 becomes "label1".
                        if (strName.EndsWith(".Text"))
                            strName = strName.Remove(strName.Length - 5);   // remove .Text at the end
                    }
                    CPToken.SetProperty(enmTokenProperties.tpcElement , strName);
                    CPToken.SetProperty(enmTokenProperties.tpcSegStart , bSegment ? 1 : 0);
                    string value = pair.Value.Data;
                    // Newlines are converted to the host encoding here and converted back to .NET
                    // encoding after the read below.
                    CPToken.SetProperty(enmTokenProperties.tpcText , value.NewlineEncodingDotNetToPassolo() );
                    if (pair.Value.Comment != null)
                        CPToken.SetProperty(enmTokenProperties.tpcDescription , pair.Value.Comment);

                    CPResource.HandleToken();

                    // The token's text is read back only in the reader action. The entry is marked
                    // Changed if that text differs from the stored data, or if writeOnly is set,
                    // and the data is then replaced.
                    if (GlobalParseData.Singleton().Action == enmParsingTypes.ptReader)
                    {
                        value = CPToken.GetProperty(enmTokenProperties.tpcText) as string;
                        value = value.NewlineEncodingPassoloToDotNet();
                        pair.Value.Changed = (pair.Value.Data != value) | writeOnly;
                        pair.Value.Data = value;
                        // ExtraComment joins the localization description and the class constant
                        // with CRLF when both are present, or holds whichever one is non-empty; it
                        // stays empty if neither is set.
                        string ExtraComment = "";
                        string strGlocDescription = CPToken.GetProperty(enmTokenProperties.tpcLocDescription) as string;
                        string strCxoConstant = CPToken.GetProperty(enmTokenProperties.tpcCxoClassConstant) as string;
                        if (!string.IsNullOrEmpty(strGlocDescription))
                            ExtraComment = strGlocDescription;
                        if (!string.IsNullOrEmpty(strCxoConstant))
                        {
                            if (!string.IsNullOrEmpty(ExtraComment)) ExtraComment += "\r\n";
                            ExtraComment += strCxoConstant;
                        }
                        pair.Value.ExtraComment = ExtraComment;
                    }
                }
            }

            ProjectSettings projSet = GlobalParseData.Singleton().ProjectSettings;
            foreach (KeyValuePair<string, WFBinaryProperty> pair in _BinaryData)
            {
                BinaryData binaryData;
                byte[] newData;
                // A null extraction clears the entry's data and skips it. An exception is recorded
                // in ParseErrors and logged, and the loop moves on, so one bad binary does not
                // stop the rest.
                try
                {
                    binaryData = pair.Value.ExtractBinaryData();
                    if (binaryData == null)
                    {
                        pair.Value.SetData(null);
                        continue;
                    }
                } 
                catch (Exception ex)
                {
                    string strError = ex.Message;
                    if (ex.InnerException != null) strError += Environment.NewLine + "InnerException: " + ex.InnerException.Message;
                    AddParseError(strError);
                    DotNetCoreSupport.Common.DotNetLog.Fail(ex, "ExtractBinaryData " + pair.Key);
                    continue;
                }
                // The name passed along is the resource full name, a dot and the entry key; for
                // example full name F and key icon give "F.icon".
                newData = BinaryResourceHelper.BinaryResourceToFromPassolo(binaryData.DataType, fullname + "." + pair.Key, binaryData.Data,
                    GlobalParseData.Singleton().Action, false);

                if (GlobalParseData.Singleton().Action == enmParsingTypes.ptReader)
                {
                    // The stored bytes are replaced only when they differ, but Changed can still
                    // be forced on by writeOnly.
                    bool same = ByteArrayComparer.SafeCompare(binaryData.Data, newData);

                    pair.Value.Changed = !same | writeOnly;
                    if (!same) pair.Value.SetBinaryData(newData);
                }
            }

            return 0;
        }

        public long Reduce()
        {
            return 0;
        }

        //Not implemented
        public bool GenerateReport(ReportStreamWriter stream)
        {
            return false;
        }

        /// <summary>
        /// Writes only entries flagged Changed, and binaries also need a non-null object. Unless
        /// IsWriteOnlyChanged is set, it then copies whatever the writer lacks from the original
        /// reader. The writer is closed here, so callers must not add to it afterwards.
        /// </summary>
        private void AddResourceToWriter(IBaseResourceWriter writer)
        {
            bool writeResxComments = GlobalParseData.Singleton().ProjectSettings.IsWriteResxComments;
            foreach (KeyValuePair<string, StringAndComment> pair in _Strings)
            {
                if (pair.Value.Changed)
                {
                    string comment = null;

                    if (writeResxComments)
                    {
                        comment = GetComments(pair.Value);
                    }

                    writer.AddResource(pair.Key, pair.Value.Data, comment);
                }
            }
            foreach (KeyValuePair<string, WFBinaryProperty> pair in _BinaryData)
            {
                if (pair.Value.Obj != null && pair.Value.Changed)
                {
                    writer.AddResource(pair.Key, pair.Value.Obj);
                }
            }
            if (!GlobalParseData.Singleton().ProjectSettings.IsWriteOnlyChanged && _ResReader != null)
            {
                writer.CopyMissingResourceData(_ResReader);
            }
            writer.Close();
        }

        /// <summary>
        /// Joins Comment and ExtraComment with a newline, skipping either one if it is null or
        /// empty. For example "A" and "B" give "A", a newline, then "B"; only ExtraComment "B"
        /// gives "B"; both empty gives null.
        /// </summary>
        private string GetComments(StringAndComment value)
        {
            string sComment = null;
            if (value.Comment != null && value.Comment != string.Empty)
            {
                sComment = value.Comment;
            }

            if (value.ExtraComment != null && value.ExtraComment != string.Empty)
            {
                if (sComment != null) sComment += Environment.NewLine;
                sComment += value.ExtraComment;
            }
            return sComment;
        }

        /// <summary>
        /// Writes the .resources file into a temp build folder derived from the source directory,
        /// then builds a target assembly from it for the custom file's framework version.
        /// </summary>
        private long GenerateTargetForSingleResource(string sourcefile, string targetfile)
        {
            string fullFolderName = GlobalParseData.Singleton().GetTempFolder(Path.GetDirectoryName(sourcefile));
            string fileName = Path.GetFileName(targetfile);

            try
            {
                Directory.CreateDirectory(fullFolderName);
            }
            catch
            {
                // Any failure creating the folder is replaced by a message naming the folder, and
                // the original exception is not kept.
                throw new Exception(string.Format(Messages.CreateBuildDirError, fullFolderName));
            }

            bool addmissing = !GlobalParseData.Singleton().ProjectSettings.IsWriteOnlyChanged;
            
            IBaseResourceWriter Writer;
            Writer = DotNetHelper.GetResourcesWriter(Path.Combine(fullFolderName, fileName), addmissing);

            AddResourceToWriter(Writer);
            
            int fw = (int) GlobalParseData.Singleton().CustomFile.GetProperty (Pass.AddIn.Core.CustFileProperty.cfpFrameworkVersion);

            TargetBuildLib.BuildData bd = new TargetBuildLib.BuildData(sourcefile, targetfile, fullFolderName, fw, !addmissing);
            bd.AddResource(fileName, fileName, false);
            TargetBuildLib.TargetBuilder builder = new TargetBuildLib.TargetBuilder();
            TargetBuildLib.BuildResult result = builder.BuildTargetAssembly(bd, DependentFramework);

            // A non-null build result counts as an error: it is logged, and LogError's return
            // value becomes this method's result.
            if (result != null)
                return GlobalParseData.Singleton().LogError(result.ToString());

            return 0;
        }

        public long GenerateTarget(string sourcefile, string targetfile)
        {
            IBaseResourceWriter writer;
            // Routing: .resx and .resw targets get a ResX writer. Other targets that have a source
            // file and a framework that is neither NET80 nor .NET Core go through
            // GenerateTargetForSingleResource. All remaining cases, including a null source file,
            // use a plain resources writer.
            string ext = Path.GetExtension(targetfile);
            bool resx = ext.Equals(".resx", StringComparison.CurrentCultureIgnoreCase) || ext.Equals(".resw", StringComparison.CurrentCultureIgnoreCase);
            bool resource = (sourcefile != null) && !resx;
            if (resx)
            {
                writer = new ResourceReaderWriter.ResXWriter(targetfile);
            }
            else
            {
                if (resource)
                {
                    // An unknown framework is an error only on the .resources path with a source
                    // file.
                    if (DependentFramework == DotNetCoreSupport.Common.DotNetVersion.UnknownFramework)
                        throw new Exception("Dependent framework cannot be retrieve for .resource file");
                    if (DependentFramework != DotNetCoreSupport.Common.DotNetVersion.NET80 && !DotNetVersionInfo.IsDotNetCore(DependentFramework))
                    {
                        return GenerateTargetForSingleResource(sourcefile, targetfile);
                    }
                }

                writer = DotNetHelper.GetResourcesWriter(targetfile, !GlobalParseData.Singleton().ProjectSettings.IsWriteOnlyChanged);
            }

            AddResourceToWriter(writer);

            // Patching runs only for ResX targets, and only after AddResourceToWriter has closed
            // the writer.
            if (resx) TargetFilePatcher.PatchTargetFile(sourcefile, targetfile);

            return 0;
        }

        #endregion // Public Functions

        #endregion // IResource implementation

        #region Visitor pattern support
        public void Accept(IVisitor visitor)
        {
            visitor.VisitWFStringTableResource(this);
        }
        #endregion

        #region IDirtyValue Members

        /// <summary>
        /// Always reports modified, whatever the entries' Changed flags say.
        /// </summary>
        public bool IsModified()
        {
            return true;
        }

        #endregion

        #region WFResource Members
        public string GetResourceId()
        {
            return _resourceId;
        }
        #endregion
    }
}
