/*
 * Holds one project's .NET parser settings and moves them between memory and an XML document
 * rooted at ProjectSettings. Load asks the project for its ProjectSettings.xml resource path. It
 * skips rereading when that same path is already loaded and Modified is false; otherwise it reads
 * the file or, when the file does not exist, the defaults file beside the add-in assembly.
 * LoadFromFile fills the flags, issue actions, signing paths and property lists through XPath
 * readers. Save runs SaveToFile into a temporary file and hands it to the project to store.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.IO;
using System.Text;
using Pass.AddIn.Core;

namespace DotNetSetup
{
    public class ProjectSettings
    {
        /// <summary>
        /// Version attribute of the last file read; empty when the file has none, which
        /// FixExcludedBamlProperties treats as a settings file from before versioning.
        /// </summary>
        private string Version;

        public bool IsExtractBitmaps { get; set; }
        public bool IsExtractIconsCursors { get; set; }
        public bool IsExtractBinaries { get; set; }
        public bool IsEmbedRefAssemblies { get; set; }
        public bool IsCacheAssemblies { get; set; }
        public bool IsEnabledAutoSize { get; set; }
        public bool IsEnabledHideResource { get; set; }
        public bool IsProcessFailedForms { get; set; }
        public bool IsWriteOnlyChanged { get; set; }
        public bool IsWriteResxComments { get; set; }
        public bool IsDisabledMissingUidWarn { get; set; }
        public bool IsHiddenBAMLExcluded { get; set; }
        public bool IsExtractBAMLHyperlinks { get; set; }
        public bool IsEnabledSegmentation { get; set; }
        public bool IsResourcesAssemblyHandledAsMain { get; set; }

        /// <summary>
        /// Replaced, not cleared, by each LoadFromFile with the list that
        /// CommonSettings.ReadExternalReferences returns.
        /// </summary>
        public List<string> ExternalReferencesPaths { get; set; }
        /// <summary>
        /// These four lists are created once in the constructor and only cleared and refilled by
        /// LoadFromFile, so references to them held elsewhere see the reloaded contents.
        /// </summary>
        public List<CustomProperty> CustomProperties;
        public List<ExcludedProperty> ExcludedProperties;
        public List<string> BamlProperties;
        public List<string> ExcludedBamlProperties;

        public string Signingfilepath { get; set; }
        public string Signingdirpath { get; set; }

        /// <summary>
        /// After a load Isusedirpath is always the negation of Isusefilepath; SaveToFile writes a
        /// usedirpath attribute, but only usefilepath is read back.
        /// </summary>
        public bool Isusefilepath { get; set; }
        public bool Isusedirpath { get; set; }

        public bool IsenableDReport { get; set; }
        public bool Islogosdetails { get; set; }
        public bool Isloginstalledsw { get; set; }
        public bool Isloginitilaizedcomcode { get; set; }
        public bool IsCreateRefAsmReport { get; set; }
        public bool IslogComponentTypeProbing { get; set; }

        /// <summary>
        /// Stored in the file as the lower-cased member name, for example DisableVisualEditing as
        /// "disablevisualediting"; Unknown stands for any text that matches none of the names.
        /// </summary>
        public enum IssueAction
        {
            Ignore,
            DisableVisualEditing,
            AbortParsingAssembly,
            Unknown,
            /// <summary>
            /// The parser's name for AbortParsingAssembly: a missing item is an error that stops
            /// parsing (and visual editing).
            /// </summary>
            Error = AbortParsingAssembly
        }

        /// <summary>
        /// Ignore when the option is missing from the file, Unknown when its value is not one of
        /// the three lower-case names.
        /// </summary>
        public IssueAction IssueMissingBaseForm;
        public IssueAction IssueMissingContainerControl;
        public IssueAction IssueMissingControl;

        /// <summary>
        /// Reset to false by Load before it reads; Load consults it to decide whether the cached
        /// result can be reused, and the setup dialog saves only instances where it is true.
        /// </summary>
        public bool Modified { get; set; }

        /// <summary>
        /// Resource path of the last Load, compared with the next request's path to skip rereading.
        /// </summary>
        private string LoadedFile;
        /// <summary>
        /// Written as the version attribute by SaveToFile, so files saved here never trigger the
        /// old-file repair in FixExcludedBamlProperties.
        /// </summary>
        private const string CurrentVersion = "1";

        /// <summary>
        /// Lists start empty and Modified false; the options keep their type defaults until Load,
        /// LoadDefaults or LoadFromFile runs.
        /// </summary>
        public ProjectSettings()
        {
            Modified = false;
            CustomProperties = new List<CustomProperty>();
            ExcludedProperties = new List<ExcludedProperty>();
            BamlProperties = new List<string>();
            ExcludedBamlProperties = new List<string>();
            ExternalReferencesPaths = new List<string>();
        }

        /// <summary>
        /// Returns true without touching any field when the same path was loaded before and nothing
        /// is modified; a modified instance is reread, so unsaved changes are replaced by the
        /// file's contents. Otherwise the result of LoadFromFile or LoadDefaults is returned.
        /// </summary>
        public bool Load(CPAIAddIn addin, CPAIProject project)
        {
            string path = project.GetResFile(addin, "ProjectSettings.xml");
            if (LoadedFile != null && LoadedFile.Equals(path) && !Modified)
                return true;
            // LoadedFile and Modified are set before reading, so even a failed read counts as the
            // loaded path on the next call.
            LoadedFile = path;
            Modified = false;

            if (File.Exists(path))
                return LoadFromFile(path);
            return LoadDefaults();
        }

        /// <summary>
        /// Reads the ProjectSettings.xml in the folder of the executing assembly through the same
        /// LoadFromFile, so a missing or unreadable file makes it return false.
        /// </summary>
        public bool LoadDefaults()
        {
            string addinFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string filename = Path.Combine(addinFolder, "ProjectSettings.xml");
            return LoadFromFile(filename);
        }

        /// <summary>
        /// Path.GetTempFileName creates an empty file that SaveToFile overwrites; StoreResFile then
        /// receives that path. Exceptions thrown while writing propagate to the caller.
        /// </summary>
        public bool Save(CPAIAddIn addin, CPAIProject project)
        {
            string tempFile = Path.GetTempFileName();
            if (!SaveToFile(tempFile))
                return false;
            project.StoreResFile(addin, "ProjectSettings.xml", tempFile);
            return true;
        }

        /// <summary>
        /// Two spellings of the automation id property; FixExcludedBamlProperties keeps them paired
        /// in old files so excluding one excludes both.
        /// </summary>
        private const string AutomationIdOption1 = "AutomationId";
        private const string AutomationIdOption2 = "AutomationProperties.AutomationId";

        /// <summary>
        /// Clears the four lists first, then fills every setting from XPath queries. Any exception
        /// makes it return false, leaving fields set before the failure with their new values and
        /// the lists cleared or partly filled.
        /// </summary>
        private bool LoadFromFile(string path)
        {
            CustomProperties.Clear();
            ExcludedProperties.Clear();
            BamlProperties.Clear();
            ExcludedBamlProperties.Clear();

            try
            {
                XmlDocument xdoc = new XmlDocument();
                // With no resolver the document does not fetch external DTDs or entities the file
                // refers to.
                xdoc.XmlResolver = null;
                xdoc.Load(path);

                // Version must be read before LoadExcludedBamlProperties runs, because its repair
                // step depends on it.
                Version = ReadStringValue(xdoc, "/ProjectSettings/@version");

                IsExtractBitmaps = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='ExtractBitmaps']/@value");
                IsExtractIconsCursors = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='ExtractIconsCursors']/@value");
                IsExtractBinaries = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='ExtractBinaries']/@value");
                IsEmbedRefAssemblies = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='EmbedRefAssemblies']/@value");
                IsWriteOnlyChanged = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='WriteOnlyChanged']/@value");
                IsCacheAssemblies = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='CacheAssemblies']/@value");
                // AutoSize and HideResource default to true when their option is absent; every
                // other parser flag defaults to false.
                IsEnabledAutoSize = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='AutoSize']/@value", true);
                IsEnabledHideResource = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='HideResource']/@value", true);
                IsProcessFailedForms = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='ProcessFailedForms']/@value");
                IsResourcesAssemblyHandledAsMain = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='ResourcesAssemblyHandledAsMain']/@value");
                IsWriteResxComments = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='WriteResxComments']/@value");
                IsDisabledMissingUidWarn = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='DisabledMissingUidWarn']/@value");
                IsHiddenBAMLExcluded = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='HiddenBAMLExcluded']/@value");
                IsExtractBAMLHyperlinks = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='ExtractBAMLHyperlinks']/@value");
                IsEnabledSegmentation = ReadBoolValue(xdoc, "/ProjectSettings/ParserOptions/Option[@name='DoSegmentation']/@value");

                IssueMissingBaseForm = ReadIssueAction(xdoc, "/ProjectSettings/IssueHandling/Option[@name='MissingBaseForm']/@value");
                IssueMissingContainerControl = ReadIssueAction(xdoc, "/ProjectSettings/IssueHandling/Option[@name='MissingContainerControl']/@value");
                IssueMissingControl = ReadIssueAction(xdoc, "/ProjectSettings/IssueHandling/Option[@name='MissingControl']/@value");

                // Only the filepath Property's usefilepath attribute decides which signing
                // location is in use; both locations become empty strings when missing.
                Isusefilepath = ReadBoolValue(xdoc, "/ProjectSettings/Signing/Property[@name='filepath']/@usefilepath"); 
                Isusedirpath = !Isusefilepath;
                Signingfilepath = ReadStringValue(xdoc, "/ProjectSettings/Signing/Property[@name='filepath']/@location");
                Signingdirpath = ReadStringValue(xdoc, "/ProjectSettings/Signing/Property[@name='dirpath']/@location");

                ExternalReferencesPaths = CommonSettings.ReadExternalReferences(xdoc, "/ProjectSettings/ExternalReferences/Path/@value");

                XmlNodeList nlCustomProperties = xdoc.SelectNodes("/ProjectSettings/CustomProperties/Property");

                // ReadCustomProperty never returns null, so every Property element adds an entry,
                // even one with no attributes.
                foreach (XmlNode node in nlCustomProperties)
                {
                    CustomProperty prop = ReadCustomProperty(node);
                    if (prop != null)
                        CustomProperties.Add(prop);
                }

                XmlNodeList nlExclusion = xdoc.SelectNodes("/ProjectSettings/ExcludedProperties/Property");

                foreach (XmlNode node in nlExclusion)
                {
                    ExcludedProperty prop = ReadExcludedProperty(node);
                    if (prop != null)
                        ExcludedProperties.Add(prop);
                }

                // Property elements without a Name attribute are skipped here, unlike custom and
                // excluded properties.
                XmlNodeList nlBamlProperties = xdoc.SelectNodes("/ProjectSettings/BamlProperties/Property");
                foreach (XmlNode node in nlBamlProperties)
                {
                    string propname = ReadBamlProperty(node);
                    if (propname != null)
                        BamlProperties.Add(propname);
                }

                LoadExcludedBamlProperties(xdoc);

                // Logging flags default to false when their option is absent.
                IsenableDReport = ReadBoolValue(xdoc, "/ProjectSettings/Logging/Option[@name='EnableDiagnosticReport']/@value");
                Islogosdetails = ReadBoolValue(xdoc, "/ProjectSettings/Logging/Option[@name='LogOSsystemDetails']/@value");
                Isloginstalledsw = ReadBoolValue(xdoc, "/ProjectSettings/Logging/Option[@name='LogInstalledSoftware']/@value");
                Isloginitilaizedcomcode = ReadBoolValue(xdoc, "/ProjectSettings/Logging/Option[@name='LogInitializedComponentCode']/@value");
                IsCreateRefAsmReport = ReadBoolValue(xdoc, "/ProjectSettings/Logging/Option[@name='CreateRefAsmReport']/@value");
                IslogComponentTypeProbing = ReadBoolValue(xdoc, "/ProjectSettings/Logging/Option[@name='LogComponentTypeProbing']/@value"); 


                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A missing ExcludedBamlProperties element gives four defaults, while an element that is
        /// present but empty gives an empty list, so all exclusions can be removed.
        /// </summary>
        private void LoadExcludedBamlProperties(XmlDocument xdoc)
        {
            /// read the defaults if there are no baml propperties
            if (xdoc.SelectSingleNode("/ProjectSettings/ExcludedBamlProperties") == null)
            {
                ExcludedBamlProperties.Add(AutomationIdOption1);
                ExcludedBamlProperties.Add(AutomationIdOption2);
                ExcludedBamlProperties.Add("Command");
                ExcludedBamlProperties.Add("Style");
            }
            else
            {
                XmlNodeList nlProperties = xdoc.SelectNodes("/ProjectSettings/ExcludedBamlProperties/Property");

                foreach (XmlNode node in nlProperties)
                {
                    string propname = ReadExcludedBamlProperty(node);
                    if (propname != null)
                        ExcludedBamlProperties.Add(propname);
                }

                // Only lists read from the file are repaired; the defaults already contain both
                // automation id spellings.
                FixExcludedBamlProperties();
            }
        }

        /// <summary>
        /// For files without a version attribute, adds the missing automation id spelling when
        /// exactly one is present. Example: an old file excluding only AutomationId gains
        /// AutomationProperties.AutomationId; a file with both or neither is left unchanged.
        /// </summary>
        private void FixExcludedBamlProperties()
        {
            /// fix the project settings from a previous version
            if (String.IsNullOrEmpty(Version))
            {
                // old version of project setting file
                int indexAutomationIdOption1 = ExcludedBamlProperties.IndexOf(AutomationIdOption1);
                int indexAutomationIdOption2 = ExcludedBamlProperties.IndexOf(AutomationIdOption2);
                bool option1Exist = (indexAutomationIdOption1 == -1) ? false : true;
                bool option2Exist = (indexAutomationIdOption2 == -1) ? false : true;
                if (option1Exist && !option2Exist)
                    ExcludedBamlProperties.Add(AutomationIdOption2);
                if (!option1Exist && option2Exist)
                    ExcludedBamlProperties.Add(AutomationIdOption1);
            }
        }

        /// <summary>
        /// Returns the case-sensitive Name attribute, or null when it is absent;
        /// ReadExcludedBamlProperty behaves the same way.
        /// </summary>
        private static string ReadBamlProperty(XmlNode node)
        {
            XmlAttribute attr = node.Attributes["Name"];
            if (attr == null)
                return null;

            return attr.Value;
        }

        private static string ReadExcludedBamlProperty(XmlNode node)
        {
            XmlAttribute attr = node.Attributes["Name"];
            if (attr == null)
                return null;

            return attr.Value;
        }

        /// <summary>
        /// Writes the whole document in a fixed order, beginning with the version attribute, and
        /// always returns true; failures surface as exceptions from the writer. The UTF-8 encoding
        /// writes no byte order mark.
        /// </summary>
        private bool SaveToFile(string path)
        {
            UTF8Encoding encode = new UTF8Encoding(false);
            XmlTextWriter writer = new XmlTextWriter(path, encode);
            writer.Formatting = Formatting.Indented;

            writer.WriteStartDocument();

            writer.WriteStartElement("ProjectSettings");
            writer.WriteStartAttribute("version");
            writer.WriteValue(CurrentVersion);
            writer.WriteEndAttribute();

            writer.WriteStartElement("ParserOptions");
            // Options and values are paired by index, so a new option needs an entry at the same
            // position in both arrays and a matching read in LoadFromFile. Several file names
            // differ from their properties, such as AutoSize for IsEnabledAutoSize and
            // DoSegmentation for IsEnabledSegmentation.
            string[] options = new string[] { 
                "ExtractBitmaps", 
                "ExtractIconsCursors", 
                "ExtractBinaries", 
                "EmbedRefAssemblies", 
                "WriteOnlyChanged", 
                "CacheAssemblies", 
                "AutoSize", 
                "HideResource",
                "ProcessFailedForms",
                "ResourcesAssemblyHandledAsMain", 
                "WriteResxComments",
                "DisabledMissingUidWarn", 
                "HiddenBAMLExcluded", 
                "ExtractBAMLHyperlinks", 
                "DoSegmentation" };
            // bool.ToString gives True or False; WriteOption lowers them to true and false, the
            // only form ReadBoolValue accepts as true.
            string[] values = new string[] {
                IsExtractBitmaps.ToString(),
                IsExtractIconsCursors.ToString(),
                IsExtractBinaries.ToString(),
                IsEmbedRefAssemblies.ToString(),
                IsWriteOnlyChanged.ToString(),
                IsCacheAssemblies.ToString(),
                IsEnabledAutoSize.ToString(),
                IsEnabledHideResource.ToString(),
                IsProcessFailedForms.ToString(),
                IsResourcesAssemblyHandledAsMain.ToString(),
                IsWriteResxComments.ToString(),
                IsDisabledMissingUidWarn.ToString(), 
                IsHiddenBAMLExcluded.ToString(), 
                IsExtractBAMLHyperlinks.ToString(), 
                IsEnabledSegmentation.ToString() };

            WriteOptions(writer, options, values);
            writer.WriteEndElement();

            writer.WriteStartElement("ExternalReferences");
            CommonSettings.WriteExternalReferences(writer, ExternalReferencesPaths);
            writer.WriteEndElement();

            writer.WriteStartElement("CustomProperties");
            WriteCustomProperties(writer, this.CustomProperties);
            writer.WriteEndElement();


            writer.WriteStartElement("ExcludedProperties");
            WriteExcludedProperties(writer, this.ExcludedProperties);
            writer.WriteEndElement();

            writer.WriteStartElement("BamlProperties");
            WriteBamlProperties(writer, this.BamlProperties);
            writer.WriteEndElement();

            writer.WriteStartElement("ExcludedBamlProperties");
            WriteExcludedBamlProperties(writer, this.ExcludedBamlProperties);
            writer.WriteEndElement();


            // Each signing Property gets name, location and a use flag; every WriteStartAttribute
            // ends the attribute before it, so only the last one needs WriteEndAttribute.
            writer.WriteStartElement("Signing");
            writer.WriteStartElement("Property");
            writer.WriteStartAttribute("name");
            writer.WriteValue("filepath");            
            writer.WriteStartAttribute("location");
            writer.WriteValue(Signingfilepath);            
            writer.WriteStartAttribute("usefilepath");
            // WriteValue with a bool writes lower-case true or false, which ReadBoolValue reads
            // back.
            writer.WriteValue(Isusefilepath);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("Property");
            writer.WriteStartAttribute("name");
            writer.WriteValue("dirpath");
            writer.WriteStartAttribute("location");
            writer.WriteValue(Signingdirpath);
            writer.WriteStartAttribute("usedirpath");
            writer.WriteValue(Isusedirpath);
            writer.WriteEndAttribute();
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteStartElement("IssueHandling");
            string[] issueOptions = new string[]
                                    {
                                        "MissingBaseForm",
                                        "MissingContainerControl",
                                        "MissingControl"
                                    };
            // Enum names are lowered by WriteOption, for example DisableVisualEditing becomes
            // disablevisualediting, matching the cases in ReadIssueAction.
            string[] issueValues = new string[] {
                IssueMissingBaseForm.ToString(),
                IssueMissingContainerControl.ToString(),
                IssueMissingControl.ToString()
            };

            WriteOptions(writer, issueOptions, issueValues);
            writer.WriteEndElement();

            writer.WriteStartElement("Logging");
            string[] loggingoptions = new string[]
                                    {
                                        "EnableDiagnosticReport",
                                        "LogOSsystemDetails",
                                        "LogInstalledSoftware",
                                        "LogInitializedComponentCode",
                                        "CreateRefAsmReport",
                                        "LogComponentTypeProbing"
                                    };
            string[] loggingvalues = new string[] {
                IsenableDReport.ToString(),
                Islogosdetails.ToString(),
                Isloginstalledsw.ToString(),
                Isloginitilaizedcomcode.ToString(),
                IsCreateRefAsmReport.ToString(),
                IslogComponentTypeProbing.ToString()
            };
            WriteOptions(writer, loggingoptions, loggingvalues);
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.Flush();
            writer.Close();

            return true;
        }

        /// <summary>
        /// Writes only property and controltype, the two attributes ReadExcludedProperty reads.
        /// </summary>
        private void WriteExcludedProperties(XmlTextWriter writer, List<ExcludedProperty> property)
        {
            for (int i = 0; i < property.Count; i++)
            {
                writer.WriteStartElement("Property");
                writer.WriteStartAttribute("property");
                writer.WriteValue(property[i].Property);
                writer.WriteStartAttribute("controltype");
                writer.WriteValue(property[i].Controltype);
                writer.WriteEndAttribute();
                writer.WriteEndElement();
            }

        }
        /// <summary>
        /// Also writes localizable through WriteValue as lower-case true or false, so the
        /// comparison with "true" in ReadCustomProperty restores it.
        /// </summary>
        private void WriteCustomProperties(XmlTextWriter writer, List<CustomProperty> property)
        {
            for (int i = 0; i < property.Count; i++)
            {
                writer.WriteStartElement("Property");
                writer.WriteStartAttribute("property");
                writer.WriteValue(property[i].Property);
                writer.WriteStartAttribute("controltype");
                writer.WriteValue(property[i].Controltype);
                writer.WriteStartAttribute("localizable");
                writer.WriteValue(property[i].Localizable);
                writer.WriteEndAttribute();
                writer.WriteEndElement();
            }

        }
        /// <summary>
        /// Writes the capitalized Name attribute that ReadBamlProperty looks for.
        /// </summary>
        private void WriteBamlProperties(XmlTextWriter writer, List<string> propertyName)
        {
            for (int i = 0; i < propertyName.Count; i++)
            {
                writer.WriteStartElement("Property");
                writer.WriteStartAttribute("Name");
                writer.WriteValue(propertyName[i]);
                writer.WriteEndAttribute();
                writer.WriteEndElement();
            }
        }

        private void WriteExcludedBamlProperties(XmlTextWriter writer, List<string> propertyName)
        {
            for (int i = 0; i < propertyName.Count; i++)
            {
                writer.WriteStartElement("Property");
                writer.WriteStartAttribute("Name");
                writer.WriteValue(propertyName[i]);
                writer.WriteEndAttribute();
                writer.WriteEndElement();
            }

        }
        /// <summary>
        /// Only the exact lower-case "true" yields true; "True", "1" or null give false.
        /// </summary>
        private bool getattributevalue(string value)
        {
            bool retValue;
            if (value == "true")
                retValue = true;
            else
                retValue = false;
            return retValue;
        }

        /// <summary>
        /// A missing node gives defaultValue; a present node is true only for the exact text
        /// "true", so "True" or "1" read as false.
        /// </summary>
        private bool ReadBoolValue(XmlDocument doc, string xpath, bool defaultValue = false)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            if(node==null)
            {
                return defaultValue;
            }
            return node.Value == "true";
        }

        /// <summary>
        /// A missing node gives an empty string rather than null.
        /// </summary>
        private string ReadStringValue(XmlDocument doc, string xpath)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            if (node == null)
                return string.Empty;

            return node.Value;
        }

        /// <summary>
        /// Missing attributes leave the matching member as a new CustomProperty holds it;
        /// localizable becomes true only for the exact text "true". The result is never null.
        /// </summary>
        private CustomProperty ReadCustomProperty(XmlNode node)
        {
            CustomProperty prop = new CustomProperty();

            XmlAttribute attr = node.Attributes["property"];
            if (attr != null)
                prop.Property = attr.Value;

            attr = node.Attributes["controltype"];
            if (attr != null)
                prop.Controltype = attr.Value;

            attr = node.Attributes["localizable"];
            if (attr != null)
                prop.Localizable = attr.Value == "true";

            return prop;
        }

        /// <summary>
        /// Missing attributes leave members as a new ExcludedProperty holds them; the result is
        /// never null.
        /// </summary>
        private ExcludedProperty ReadExcludedProperty(XmlNode node)
        {
            ExcludedProperty prop = new ExcludedProperty();

            XmlAttribute attr = node.Attributes["property"];
            if (attr != null)
                prop.Property = attr.Value;

            attr = node.Attributes["controltype"];
            if (attr != null)
                prop.Controltype = attr.Value;

            return prop;
        }

        /// <summary>
        /// Same mapping as ReadIssueAction without its missing-node case: only the exact lower-case
        /// names match, so "Ignore" or null give Unknown.
        /// </summary>
        public IssueAction getIssueActionValue(string value)
        {
            switch (value)
            {
                case "ignore":
                    return IssueAction.Ignore;
                case "disablevisualediting":
                    return IssueAction.DisableVisualEditing;
                case "abortparsingassembly":
                    return IssueAction.AbortParsingAssembly;
                default:
                    return IssueAction.Unknown;
            }
        }

        /// <summary>
        /// A missing option means Ignore, but unrecognized text means Unknown, so an empty value
        /// attribute yields Unknown.
        /// </summary>
        private IssueAction ReadIssueAction(XmlDocument doc, string xpath)
        {
            XmlNode attr = doc.SelectSingleNode(xpath);
            if (attr == null)
                return IssueAction.Ignore;

            switch (attr.Value)
            {
                case "ignore":
                    return IssueAction.Ignore;
                case "disablevisualediting":
                    return IssueAction.DisableVisualEditing;
                case "abortparsingassembly":
                    return IssueAction.AbortParsingAssembly;
                default:
                    return IssueAction.Unknown;
            }
        }

        /// <summary>
        /// Pairs name[i] with value[i]; value needs at least as many entries as name, or indexing
        /// throws.
        /// </summary>
        private void WriteOptions(XmlTextWriter writer, string[] name, string[] value)
        {
            for (var i = 0; i < name.Length; i++)
            {
                WriteOption(writer, name[i], value[i]);
            }
        }

        /// <summary>
        /// Writes an Option element with name and value attributes, the value lower-cased as
        /// ReadBoolValue and ReadIssueAction expect.
        /// </summary>
        private void WriteOption(XmlTextWriter writer, string name, string value)
        {
            writer.WriteStartElement("Option");
            writer.WriteStartAttribute("name");
            writer.WriteValue(name);
            writer.WriteStartAttribute("value");
            writer.WriteValue(value.ToLower());
            writer.WriteEndAttribute();
            writer.WriteEndElement();
        }
    }
}
