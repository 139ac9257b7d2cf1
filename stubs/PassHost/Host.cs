// Stand-in for the host application that loads the add-ins. It discovers them through the framework's
// AddInManager, initializes them as the host does and makes the host calls one command at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace PassHost
{
    /// <summary>One add-in the host has loaded.</summary>
    public class LoadedAddIn
    {
        public int Index { get; set; }
        public string AssemblyPath { get; set; }
        public CPAIInit Init { get; set; }
        public AddIn Component { get; set; }
        public CPAIAddIn PAIAddIn { get; set; }

        public string Name => Path.GetFileNameWithoutExtension(AssemblyPath);
    }

    public class Host
    {
        /// <summary>Component bases in the order of the config file's tags.</summary>
        public static readonly Type[] ComponentTypes =
        {
            typeof(Parser), typeof(CustomGUI), typeof(Tagging), typeof(TokenCheck), typeof(Tools), typeof(ExternalTools),
            typeof(Translations), typeof(CustomProperties), typeof(CustomResource), typeof(Spelling), typeof(ExportImport),
            typeof(Segmentation), typeof(ResourceDisplays), typeof(Events), typeof(GlossaryTranslation)
        };

        /// <summary>The project's source language (en-US).</summary>
        public const int SourceLanguage = 1033;

        /// <summary>Add-ins already handed out by the AddInManager: a later Load appends after them.</summary>
        static int _determined;

        public CPAIApplicationTools AppTools { get; } = new CPAIApplicationTools();
        public List<LoadedAddIn> AddIns { get; } = new List<LoadedAddIn>();
        public TextWriter Out { get; set; } = Console.Out;

        /// <summary>Finds the add-ins below the folder and loads each as the host does: Initialize, then LoadAddIn;
        /// an add-in whose Initialize or LoadAddIn returns non-zero is not loaded.</summary>
        public void Load(string folder)
        {
            AddInManager.DetermineAddIns(folder, AppTools);
            for (int i = _determined; ; i = ++_determined)
            {
                AddInToken token = AddInManager.GetAddInToken(i);
                if (token == null)
                    break;
                CPAIAddIn paiAddIn = new CPAIAddIn { Name = Path.GetFileNameWithoutExtension(token.Path) };
                AddInManager.InitializeAddIn(i, AppTools, paiAddIn);
                AddIn addIn = AddInManager.RequestAddInComponent<AddIn>(i);
                if (addIn == null) continue;
                CPAIInit init = new CPAIInit();
                int rc = addIn.Initialize(init, AppTools, paiAddIn);
                if (rc != 0)
                {
                    AppTools.WriteLog(string.Format("Add-in {0} not loaded (Initialize returned 0x{1:X8})", paiAddIn.Name, rc), ATLogType.Information);
                    continue;
                }
                rc = addIn.LoadAddIn();
                if (rc != 0)
                {
                    AppTools.WriteLog(string.Format("Add-in {0} not loaded (LoadAddIn returned 0x{1:X8})", paiAddIn.Name, rc), ATLogType.Information);
                    continue;
                }
                AddIns.Add(new LoadedAddIn { Index = i, AssemblyPath = token.Path, Init = init, Component = addIn, PAIAddIn = paiAddIn });
            }
        }

        /// <summary>An add-in by its assembly name, name or ident (case-insensitive).</summary>
        public LoadedAddIn Find(string name)
        {
            LoadedAddIn addIn = AddIns.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(a.Init.Name, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(a.Init.Ident, name, StringComparison.OrdinalIgnoreCase));
            if (addIn == null)
                throw new HostException("No add-in named " + name);
            return addIn;
        }

        public T Component<T>(LoadedAddIn addIn) where T : AddInComponent
        {
            T component = AddInManager.RequestAddInComponent<T>(addIn.Index);
            if (component == null)
                throw new HostException(string.Format("Add-in {0} has no {1} component", addIn.Name, typeof(T).Name));
            return component;
        }

        /// <summary>True when the add-in's own classes implement the method (the host skips it otherwise).</summary>
        public bool Implements(LoadedAddIn addIn, string method)
        {
            return !AddInManager.DisregardMethod(addIn.Index, method);
        }

        public IEnumerable<string> ComponentNames(LoadedAddIn addIn)
        {
            foreach (Type type in ComponentTypes)
            {
                object component = typeof(AddInManager).GetMethod("RequestAddInComponent").MakeGenericMethod(type)
                    .Invoke(null, new object[] { addIn.Index });
                if (component != null)
                    yield return type.Name;
            }
        }

        public int Setup(LoadedAddIn addIn)
        {
            return addIn.Component.Setup();
        }

        string ErrorText(LoadedAddIn addIn, long rc)
        {
            string text = null;
            addIn.Component.GetErrorText(rc, ref text);
            return text;
        }

        /// <summary>Checks the source file with the parser, then has it read the file into a new custom file.</summary>
        public CPAICustomFile Parse(LoadedAddIn addIn, string source)
        {
            Parser parser = Component<Parser>(addIn);
            CPAICustomFile file = NewFile(source, 0, null);
            long rc = parser.ParseFile(source, enmParsingTypes.PARSING_TYPE_DETECT, file);
            if (rc != 0x800400AA)
                throw new HostException(string.Format("{0} is not a file of {1} (0x{2:X8}) {3}", source, addIn.Name, rc, ErrorText(addIn, rc)));
            file = NewFile(source, 0, null);
            rc = parser.ParseFile(source, enmParsingTypes.PARSING_TYPE_SCAN_FILE, file);
            if (rc != 0)
                throw new HostException(string.Format("Error 0x{0:X8} parsing {1}: {2}", rc, source, ErrorText(addIn, rc)));
            return file;
        }

        /// <summary>Has the parser write the target file of the source file, each string translated from the
        /// translations (by string id, else by source text).</summary>
        public CPAICustomFile Generate(LoadedAddIn addIn, string source, string target, int language, Dictionary<string, string> translations)
        {
            Parser parser = Component<Parser>(addIn);
            CPAICustomFile file = NewFile(source, language, target);
            file.Translate = (resource, token) => Translation(translations, token);
            long rc = parser.ParseFile(source, enmParsingTypes.PARSING_TYPE_WRITE, file);
            if (rc != 0)
                throw new HostException(string.Format("Error 0x{0:X8} writing {1}: {2}", rc, target, ErrorText(addIn, rc)));
            return file;
        }

        /// <summary>Exports the source file's strings, with their translations, through the export add-in.</summary>
        public int Export(LoadedAddIn exporter, string outFile, LoadedAddIn parser, string source, int language, Dictionary<string, string> translations)
        {
            CPAICustomFile file = Parse(parser, source);
            List<CPAIToken> tokens = new List<CPAIToken>();
            foreach (CPAIResource resource in file.Resources)
            {
                foreach (CPAIToken token in resource.Tokens)
                {
                    string translation = Translation(translations, token);
                    if (translation != null)
                    {
                        token.SetTargetProperty(enmTokenProperties.tkpDefaultString, translation);
                        token.SetProperty(enmTokenProperties.TPROP_CHECKED, 1);
                    }
                    tokens.Add(token);
                }
            }
            ExportImport export = Component<ExportImport>(exporter);
            CExpImpData data = new CExpImpData();
            export.GetExpImpData(data);
            CPAIStringList list = new CPAIStringList(SourceLanguage, language, tokens);
            CPAIExportOptions options = new CPAIExportOptions();
            IPAINetExportWriter writer = export.GetExportWriter();
            if (writer != null)
            {
                writer.Open(outFile);
                int rc = writer.Write(outFile, list, options);
                rc = writer.Close(outFile) | rc;
                writer.Destroy();
                return rc;
            }
            ExportWriterEx writerEx = export.GetExportWriterEx();
            if (writerEx == null)
                throw new HostException(exporter.Name + " has no export writer");
            writerEx.Open(outFile);
            int result = writerEx.Write(outFile, list, options);
            result = writerEx.Close(outFile) | result;
            writerEx.Destroy();
            return result;
        }

        /// <summary>Opens the project whose data folder is the folder (the add-ins keep their project settings there).</summary>
        public CPAIProject OpenProject(string folder)
        {
            folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(folder);
            AppTools.ProjectFolder = folder;
            AppTools.Properties[Pass.PlcProperties.atProjectState] = 1;
            AppTools.Properties[ATProperties.ImportFilesPath] = folder;
            CPAIProject project = new CPAIProject();
            project.SetProperty(ProjectProperties.ProjectFolder, folder);
            return project;
        }

        /// <summary>The project's target file of the source file in the language (folder/language/file name), written
        /// through the parser when the mode sends it; a file to fetch is only named.</summary>
        public CPAIExportTargetFile TargetFile(CPAIProject project, SyncBundleMode mode, LoadedAddIn parser, string source, int language,
            Dictionary<string, string> translations)
        {
            string folder = Path.Combine((string)project.GetProperty(ProjectProperties.ProjectFolder), new CultureInfo(language).Name);
            string target = Path.Combine(folder, Path.GetFileName(source));
            if (mode == SyncBundleMode.BUNDLE_TO_FTP_UPLOAD || mode == SyncBundleMode.BUNDLE_TO_CONNECTION_UPLOAD || mode == SyncBundleMode.BUNDLE_TO_PROJECT_UPLOAD)
            {
                Directory.CreateDirectory(folder);
                Generate(parser, source, target, language, translations);
            }
            return new CPAIExportTargetFile { Path = target, Mode = mode, LangID = language, ExportInfo = string.Empty };
        }

        /// <summary>Asks the tool for its export target for the format, then hands it the files to export.</summary>
        public uint ToolHandleExport(LoadedAddIn addIn, string format, CPAIProject project, List<CPAIExportTargetFile> files)
        {
            Tools tools = Component<Tools>(addIn);
            CPAIExportTargetData data = new CPAIExportTargetData();
            if (!tools.ToolGetExportTargetData(format, data))
                throw new HostException(string.Format("{0} has no export target for {1}", addIn.Name, format));
            Out.WriteLine("export target: {0}", data.TargetName);
            return tools.ToolHandleExport(format, project, files);
        }

        public int ToolSynchronizeBundle(LoadedAddIn addIn, CPAIProject project, List<CPAIExportTargetFile> files, bool silent)
        {
            return Component<Tools>(addIn).ToolSynchronizeBundle(project, files, silent);
        }

        public int MacroMessage(LoadedAddIn addIn, string command, int lPar, string strPar)
        {
            return addIn.Component.OnMacroMessage(command, lPar, strPar);
        }

        CPAICustomFile NewFile(string source, int language, string target)
        {
            CPAICustomFile file = new CPAICustomFile();
            file.SetFileProperty(CustFileProperty.FileName, source);
            file.SetFileProperty(CustFileProperty.SourceLanguage, SourceLanguage);
            if (target != null)
            {
                file.SetFileProperty(CustFileProperty.TargetLanguage, language);
                file.SetFileProperty(CustFileProperty.TargetFileName, target);
            }
            return file;
        }

        static string Translation(Dictionary<string, string> translations, CPAIToken token)
        {
            string translation;
            string id = token.GetProperty(enmTokenProperties.tkpTokenStringRef, PropSelectionType.PROP_ORIGINAL) as string;
            if (!string.IsNullOrEmpty(id) && translations.TryGetValue(id, out translation))
                return translation;
            string text = token.GetProperty(enmTokenProperties.tkpDefaultString, PropSelectionType.PROP_ORIGINAL) as string;
            return text != null && translations.TryGetValue(text, out translation) ? translation : null;
        }

        /// <summary>Reads a UTF-8 translations file: one "string id or source text TAB translation" a line.</summary>
        public static Dictionary<string, string> ReadTranslations(string path)
        {
            Dictionary<string, string> translations = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0)
                    translations[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
            return translations;
        }

        /// <summary>An LCID from a language code such as de-DE.</summary>
        public static int Language(string code)
        {
            return new CultureInfo(code).LCID;
        }
    }

    public class HostException : Exception
    {
        public HostException(string message) : base(message) { }
    }
}
