using BelviVel.setup;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace BelviVel.Components
{
    /// <summary>
    ///   This example framework implementation of the net Parser component demonstrates how to create a parser for
    ///   PO10 based on pass.addin.framework
    /// </summary>
    public class ParserComponent : Parser
    {
        private const long ResultImportCancelled = 0x800400AC;
        private const long ResultInitFailed = 3;
        private const long ResultNoFile = 0x800400AA;
        private const long ResultCheckFileFailed = 0x80040136;

        private string m_packPath = string.Empty;
        private string m_packName = string.Empty;
        private string m_targetResourcesPath = string.Empty;
        private string m_destPack;
        private readonly List<string> m_destPacks = new List<string>();


        /// <summary>
        ///   Informs PO10 about the general capabilities of this parser. Is called by PO10 when the framework
        ///   detects a new parser
        /// </summary>
        /// <param name="parserData" type="pass.addin.core.CPAICustomParserData">
        ///   <para>Receives user information, file extensions and the parser flags</para>
        /// </param>
        /// <returns>
        ///   <para>NetConstants.PAIOK or a (previously undefined) error code.</para>
        /// </returns>
        /// <remarks>
        /// </remarks>
        public override int GetCustomParserData(ref CPAICustomParserData parserData) {
            // Semicolon-separated list, so the parser is offered both loose string XML files and
            // whole APK packages.
            parserData.FileExt = "xml;apk";
            parserData.FileDesc = Resources.strFileDesc;
            parserData.Flags = 16;
            return NetConstants.PAIOK;
        }

        /// <summary>
        /// Reads the Java runtime version from the registry and requires at least 1.7 before any
        /// APK work. For example "1.8.0_151" splits to major 1, minor 8 and passes, while "1.6"
        /// fails. Parts that do not parse count as 0.
        /// </summary>
        private bool CheckJava() {
            string versionLocalMachine = RegistryWOW6432.GetRegKey64(RegHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\JavaSoft\Java Runtime Environment", "CurrentVersion");
            string versionCurrentUser = RegistryWOW6432.GetRegKey32(RegHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\JavaSoft\Java Runtime Environment", "CurrentVersion");

            if (versionLocalMachine == null && versionCurrentUser == null) {
                ApplicationTools.WriteLog(Resources.errMissingJava, ATLogType.error);
                return false;
            }
            // When both lookups return a value, the first one wins.
            string version = versionLocalMachine != null ? versionLocalMachine : versionCurrentUser;
            string[] parts = version.Split('.');
            int vMajor = 0;
            int vMinor = 0;
            if (parts.Length >= 2) {
                int.TryParse(parts[0], out vMajor);
                int.TryParse(parts[1], out vMinor);
            }
            if (vMajor < 1 || (vMajor == 1 && vMinor < 7)) {
                ApplicationTools.WriteLog(string.Format(Resources.errWrongJava, "1.7", version), ATLogType.error);
                return false;
            }
            return true;
        }

        /// <summary>
        ///   Parses the given Android source file or Apk archive
        /// </summary>
        /// <returns>
        ///   <para>NetConstants.PAIOK or a (previously undefined) error code</para>
        /// </returns>
        /// <param name="filename" type="string">
        ///   <para>File to parse</para>
        /// </param>
        /// <param name="action" type="pass.addin.core.enmParsingTypes">
        ///   <para>Parsing action</para>
        /// </param>
        /// <param name="customFile" type="pass.addin.core.CPAICustomFile">
        ///   <para>The resource data container</para>
        /// </param>
        public override long ParseFile(string filename, enmParsingTypes action, CPAICustomFile customFile) {

            string ext = Path.GetExtension(filename);
            // Files of other types are refused during the query step so they are not claimed; for
            // any other action they are a no-op returning success.
            if (ext == null || (!ext.Equals(".xml", StringComparison.CurrentCultureIgnoreCase) &&
                !ext.Equals(".apk", StringComparison.CurrentCultureIgnoreCase))) {
                return action == enmParsingTypes.ParseQueryFile
                    ? ResultImportCancelled
                    : NetConstants.PAIOK;
            }
            if (ext.Equals(".apk", StringComparison.CurrentCultureIgnoreCase)) {
                long error;
                // The Java check and unpacking must succeed first, because ParseAPK reads from the
                // unpacked folder that InitializeAPK sets.
                if ((error = InitializeAPK(ref filename, action, customFile)) != NetConstants.PAIOK) {
                    return error;
                }
                return ParseAPK(filename, action, customFile);
            }
            return ParseXML(filename, action, customFile);
        }

        private long InitializeAPK(ref string filename, enmParsingTypes action, CPAICustomFile customFile) {

            if (!CheckJava()) {
                return ResultInitFailed;
            }

            string filenameInput = filename;
            string source = (string)customFile.GetProperty(CustFileProperty.SourceFile);
            // A filename that differs from the stored source file means a new archive is being
            // imported.
            bool editImport = filename != source;
            // Paths are set and the archive unpacked only when a temporary project folder exists;
            // otherwise m_packPath is cleared.
            if (AddInComponent.StaticApplicationTools.GetTempProjectFolder() != null) {
                //For imports, re-run parsing because the import file is an new archive and needs to be unpacked!
                //Edit targets must also be re-packed because they are already an updated version of previously unpacked targets...
                EnsureSource(filenameInput, editImport || action == enmParsingTypes.ParseTargetExport || action == enmParsingTypes.ParseTargetCopy, editImport);
            } else {
                m_packPath = string.Empty;
            }
            //put source apk file to resource
            if (action == enmParsingTypes.ParseMediaProcess) {
                // Stores the source archive with the file so the preview in TextDisplayInfo can
                // read it back as "ApkSource" and unpack it.
                customFile.StoreResFile("ApkSource", filenameInput);
            }
            return NetConstants.PAIOK;
        }

        private long ParseXML(string filename, enmParsingTypes action, CPAICustomFile customFile) {
            // Rule 0 is the .xml rule from GetTargetPathRule.
            customFile.SuggestTargetPathRule(0);
            switch (action) {
                case enmParsingTypes.ParseQueryFile:
                    return ResultNoFile;
                case enmParsingTypes.ParseLanguageID:
                    // A loose strings file yields one resource, with both numeric arguments 0.
                    customFile.HandleResource("Android Strings", "Strings", 0, 0);
                    return NetConstants.PAIOK;
                case enmParsingTypes.ParseMediaProcess:
                case enmParsingTypes.ParseTargetExport:
                case enmParsingTypes.ParseTargetCopy:
                    try {
                        AndroidParser xmlParser = new AndroidParser(action, customFile);
                        xmlParser.ParseFile(filename, false);
                    } catch (FileCheckFailedException) {
                        return ResultCheckFileFailed;
                    }
                    break;
                default:
                    break;
            }
            return NetConstants.PAIOK;
        }

        private long ParseAPK(string filename, enmParsingTypes action, CPAICustomFile customFile) {
            string packagePath = filename;
            // Rule 1 is the .apk rule from GetTargetPathRule.
            customFile.SuggestTargetPathRule(1);
            switch (action) {
                case enmParsingTypes.ParseQueryFile:
                    return ResultNoFile;
                case enmParsingTypes.ParseLanguageID:
                    // If InitializeAPK already unpacked the archive, languages are read from that
                    // folder and it is kept. Otherwise the archive is unpacked to a temp folder
                    // that GetLanguages deletes afterwards.
                    bool isDesignTime = Directory.Exists(m_packPath);
                    GetLanguages(isDesignTime ? m_packPath : packagePath, customFile, !isDesignTime);
                    return NetConstants.PAIOK;
                case enmParsingTypes.ParseMediaProcess:
                case enmParsingTypes.ParseTargetExport:
                case enmParsingTypes.ParseTargetCopy:
                    try {
                        AndroidParser converter = new AndroidParser(action, customFile);
                        // Relies on m_packPath having been set by InitializeAPK earlier in the
                        // same ParseFile call.
                        converter.ListStrings(m_packPath);
                        m_destPack = customFile.GetTargetFile();
                        if (action == enmParsingTypes.ParseTargetExport) {
                            // Without a usable Java the package is not repacked, and the call
                            // still returns success.
                            if (!CheckJava()) break;
                            //pack android source target
                            APKTools.PackAPK(m_packPath, m_destPack, customFile);
                            if (!m_destPacks.Contains(m_destPack)) {
                                m_destPacks.Add(m_destPack);
                            }

                            //register for PO10 event handling
                            EventsComponent.Register(customFile.GetProject());
                            EventsComponent.OnTargetsGenerated =
                                OnTargetsGenerated; // call event function after the target package was created
                        }
                    }
                    catch (FileCheckFailedException) {
                        return ResultCheckFileFailed;
                    }
                    break;
                default:
                    break;
            }
            return NetConstants.PAIOK;
        }

        /// <summary>
        /// Maps each res/values* folder to a language and lists its strings. "values" is the
        /// default language 0, and "values-de-rAT" becomes culture "de-AT". Folders whose culture
        /// lookup throws keep -1 and are skipped.
        /// </summary>
        private void GetLanguages(string apkSource, CPAICustomFile customFile, bool unpackToTemporaryFolder = true) {
            string targetPath;
            bool clean = false;
            DirectoryInfo customsDir = null;
            if (unpackToTemporaryFolder) {
                bool toTemp = true;
                // The temp folder is named after the archive, so app.apk unpacks to <temp>\app. An
                // existing folder is reused.
                targetPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(apkSource));
                if (!Directory.Exists(targetPath)) {
                    Directory.CreateDirectory(targetPath);
                }
                customsDir = new DirectoryInfo(targetPath);
                APKTools.UnpackAPK(apkSource, targetPath, toTemp);
            }
            else {
                clean = true;
                targetPath = apkSource;
            }
            StringListsManager keysManager = new StringListsManager(customFile);
            foreach (string valuesDir in Directory.EnumerateDirectories(Path.Combine(targetPath, "res"), "values*")) {
                int langId = -1;
                if (Path.GetFileNameWithoutExtension(valuesDir).Equals("values")) {
                    langId = 0; //Default is Language Id 0
                }
                else {
                    string culture = Path.GetFileNameWithoutExtension(valuesDir).Replace("values-", "").Replace("-r", "-");
                    try {
                        langId = ApplicationTools.GetLangID(culture, LanguageCodeTypes.AndroidCode);
                    }
                    catch { //no apk translation folder probably
                    }
                }
                if (langId >= 0) {
                    keysManager.ListContent(valuesDir, langId);
                }
            }

            // Only a folder unpacked by this method is deleted; an unpacked folder passed in is
            // kept.
            if (!clean && customsDir != null && customsDir.Exists) {
                customsDir.Delete(true);
            }
        }

        private bool EnsureSource(string filename, bool target, bool forceUnpack) {
            string filenameOriginal = filename;
            // Same folder that SetApkPaths stores in m_packPath, so UnpackAPK writes where
            // ParseAPK later reads.
            string packPath = APKTools.GetUnpackedAPKPath(filenameOriginal, target);
            SetApkPaths(filenameOriginal, target);
            APKTools.UnpackAPK(filenameOriginal, packPath, forceUnpack);
            return Directory.Exists(packPath);
        }

        private void SetApkPaths(string packedPath, bool target = false) {
            m_packName = Path.GetFileNameWithoutExtension(packedPath);
            m_packPath = APKTools.GetUnpackedAPKPath(packedPath, target);
            m_targetResourcesPath = Path.Combine(Path.GetDirectoryName(packedPath), m_packName, "res");
        }

        /// <summary>
        /// Runs on the target-generated event after an export. Signs each repacked package, or logs
        /// an error if a file does not exist.
        /// </summary>
        private void OnTargetsGenerated(CPAIProject project) {
            ProjectSettings settings = new ProjectSettings();
            settings.Load(AddInComponent.StaticAddin, project);
            foreach (string destPack in m_destPacks) {
                if (File.Exists(destPack)) {
                    APKTools.SignApk(project, destPack);
                }
                else {
                    ApplicationTools.WriteLog(Resources.errSigning, ATLogType.error);
                }
            }
            m_destPacks.Clear();
        }

        /// <summary>
        /// Index 0 describes XML targets and index 1 APK targets. Any other index returns -1.
        /// </summary>
        public override int GetTargetPathRule(int index, ref string name, ref string desc, ref string path) {
            switch (index) {
                case 0:
                    path = "<SrcDir>|<QueryAddIn>.xml";
                    desc = Resources.strAndroidStringsParserDesc;
                    name = Resources.strAndroidStringsParserName;
                    break;
                case 1:
                    path = "<SrcDir>|<QueryAddIn>.apk";
                    desc = Resources.strAndroidAPKParserDesc;
                    name = Resources.strAndroidAPkParserName;
                    break;
                default:
                    return -1;
            }
            return 0;
        }

        /// <summary>
        ///   Indicates the path and file location for the target resource to use. The
        ///   values of language and source filename are provided by the framework using this method. Implement this in
        ///   PO10::NetAddinserver::CPAIParser::HandleCustomPathRule() handling the custom suggestion rules
        /// </summary>
        /// <returns>
        ///   <para>NetConstants.PAIOK or a (previously undefined) error code</para>
        /// </returns>
        /// <param name="par" type="string">
        ///   <para>Rule of the suggestion path</para>
        /// </param>
        /// <param name="projectpath" type="string">
        ///   <para>
        ///     The saved path to the current project. Used as default path.
        ///   </para>
        /// </param>
        /// <param name="srcpath" type="string">
        ///   <para>Containing the filename of the source resource</para>
        /// </param>
        /// <param name="langid" type="int">
        ///   <para>Containing the destination language</para>
        /// </param>
        /// <param name="result" type="string">
        ///   <para>Containing filename and path of the target resource</para>
        /// </param>
        /// <remarks>
        /// </remarks>
        public override int QueryTargetPath(string par, string projectpath, string srcpath, int langid, ref string result) {
            // Example: source ...\res\values\strings.xml gives "\..\" + language folder +
            // "\strings", so the language folder sits beside values. An APK source gives "\" plus
            // the base name, e.g. "\app". The extension comes from the rule's <QueryAddIn>.xml or
            // .apk.
            string ext = Path.GetExtension(srcpath);
            string path;
            string basename = Path.GetFileNameWithoutExtension(Path.GetFileName(srcpath));
            string parentDir = Path.GetFileName(Path.GetDirectoryName(srcpath));
            string upDir;

            if (ext.Equals(".apk", StringComparison.CurrentCultureIgnoreCase)) {
                upDir = "";
                path = "";
            }
            else {
                upDir = parentDir != null && (parentDir == "values" || parentDir.StartsWith("values-"))
                        ? @"\.." //Cancel "values" folder to prepare for prefix
                        : string.Empty;
                path = APKTools.GetLanguageFolderName(langid) + @"\";
            }

            result = upDir + @"\" + path + basename;
            return NetConstants.PAIOK;
        }

        public override int EditCustomFileOptions(CPAIFileOptions[] fileOptions, int select) {
            // The profile must point at settings.dat in the add-in data folder before options are
            // read or written.
            PlProfile.SetProfileName(AddInComponent.StaticAddin.GetDataFolder() + @"\settings.dat");
            // The PO10 file type options (pre inport options)
            if (select == 2) {
                TargetOptions targetOptions = new TargetOptions();
                targetOptions.FromFileOptions(fileOptions[0]);
                using (TargetOptionsSetup form = new TargetOptionsSetup(targetOptions)) {
                    if (form.ShowDialog() == DialogResult.OK) {
                        targetOptions.ToFileOptions(fileOptions[0]);
                    }
                }
            }
            return NetConstants.PAIOK;
        }
    }
}
