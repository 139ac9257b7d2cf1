// Stand-in for the host application that loads the add-ins. It discovers them through the framework's
// AddInManager, initializes them as the host does and makes the host calls one command at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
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
            typeof(Parser), typeof(CustomGUI), typeof(Tagging), typeof(TokenCheck), typeof(Pass.AddIn.Framework.Tools), typeof(ExternalTools),
            typeof(Translations), typeof(CustomProperties), typeof(CustomResource), typeof(Spelling), typeof(ExportImport),
            typeof(Segmentation), typeof(ResourceDisplays), typeof(Events), typeof(GlossaryTranslation)
        };

        /// <summary>The project's source language (en-US).</summary>
        public const int SourceLanguage = 1033;

        /// <summary>Add-ins already handed out by the AddInManager: a later Load appends after them.</summary>
        static int _determined;

        public CPAIApplicationTools AppTools { get; } = new CPAIApplicationTools();
        public List<LoadedAddIn> AddIns { get; } = new List<LoadedAddIn>();
        /// <summary>Add-ins whose Initialize refused to load (e.g. an edition check): kept for their components.</summary>
        public List<LoadedAddIn> Refused { get; } = new List<LoadedAddIn>();
        public TextWriter Out { get; set; } = Console.Out;

        /// <summary>The open project (its folder exists), and the folder below which each add-in gets its data folder.</summary>
        public CPAIProject Project { get; } = new CPAIProject { Name = "PassHost", Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PassHost", "project")).FullName };
        public string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "PassHost", "data");

        /// <summary>Finds the add-ins below the folder and loads each as the host does: Initialize, then LoadAddIn;
        /// an add-in whose Initialize or LoadAddIn returns non-zero is not loaded.</summary>
        public void Load(string folder)
        {
            AppTools.Licensed = Services.License.IsLicensed();
            if (!AppTools.Projects.Contains(Project))
                AppTools.Projects.Add(Project);
            // The project is open: its folder holds the add-ins' temporary project files.
            if (AppTools.ProjectFolder == null)
                AppTools.ProjectFolder = Project.Folder;
            // The project's id, file and internal id, by which add-ins tell projects apart.
            Project.SetProperty(ProjectProperties.ProjectId, 1);
            Project.SetProperty(ProjectProperties.InternalID, 1);
            Project.SetProperty(ProjectProperties.ProjectFileName, Path.Combine(Project.Folder, Project.Name + ".lpu"));
            AddInManager.DetermineAddIns(folder, AppTools);
            for (int i = _determined; ; i = ++_determined)
            {
                AddInToken token = AddInManager.GetAddInToken(i);
                if (token == null)
                    break;
                CPAIAddIn paiAddIn = new CPAIAddIn { Name = Path.GetFileNameWithoutExtension(token.Path) };
                paiAddIn.DataFolder = Directory.CreateDirectory(Path.Combine(DataFolder, paiAddIn.Name)).FullName;
                AddInManager.InitializeAddIn(i, AppTools, paiAddIn);
                AddIn addIn = AddInManager.RequestAddInComponent<AddIn>(i);
                if (addIn == null) continue;
                CPAIInit init = new CPAIInit();
                int rc;
                try
                {
                    rc = addIn.Initialize(init, AppTools, paiAddIn);
                }
                catch (Exception e)
                {
                    // As the host does: an add-in whose Initialize throws is not loaded.
                    AppTools.WriteLog(string.Format("Add-in {0} not loaded (Initialize failed: {1})", paiAddIn.Name, e.Message), ATLogType.Information);
                    continue;
                }
                if (rc != 0)
                {
                    AppTools.WriteLog(string.Format("Add-in {0} not loaded (Initialize returned 0x{1:X8})", paiAddIn.Name, rc), ATLogType.Information);
                    Refused.Add(new LoadedAddIn { Index = i, AssemblyPath = token.Path, Init = init, Component = addIn, PAIAddIn = paiAddIn });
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
            source = Path.GetFullPath(source);
            Parser parser = Component<Parser>(addIn);
            CPAICustomFile file = NewFile(source, 0, null);
            long rc = parser.ParseFile(source, enmParsingTypes.PARSING_TYPE_DETECT, file);
            if (rc != 0x800400AA)
                throw new HostException(string.Format("{0} is not a file of {1} (0x{2:X8}) {3}", source, addIn.Name, rc, ErrorText(addIn, rc)));
            file = NewFile(source, 0, null);
            rc = parser.ParseFile(source, enmParsingTypes.PARSING_TYPE_SCAN_FILE, file);
            if (rc != 0)
                throw new HostException(string.Format("Error 0x{0:X8} parsing {1}: {2}", rc, source, ErrorText(addIn, rc)));
            file.Parsed = true;
            // The resources of the source list.
            foreach (CPAIResource resource in file.Resources)
                resource.SetProperty(enmDefaultResourceProperties.ResType, 0);
            return file;
        }

        /// <summary>Has the parser read a file of a type it lists in its custom parser data (GetCustomParserData),
        /// without the detect step, as the host does for the file types a parser names.</summary>
        public CPAICustomFile Scan(LoadedAddIn addIn, string source)
        {
            source = Path.GetFullPath(source);
            Parser parser = Component<Parser>(addIn);
            CPAICustomParserData data = new CPAICustomParserData();
            parser.GetCustomParserData(ref data);
            string extension = Path.GetExtension(source).TrimStart('.');
            if (data.FileExt == null || !data.FileExt.Split(';').Any(e => string.Equals(e.Trim().TrimStart('*', '.'), extension, StringComparison.OrdinalIgnoreCase)))
                throw new HostException(string.Format("{0} is not a file type of {1} ({2})", source, addIn.Name, data.FileExt));
            CPAICustomFile file = NewFile(source, 0, null);
            long rc = parser.ParseFile(source, enmParsingTypes.PARSING_TYPE_SCAN_FILE, file);
            if (rc != 0)
                throw new HostException(string.Format("Error 0x{0:X8} parsing {1}: {2}", rc, source, ErrorText(addIn, rc)));
            file.Parsed = true;
            return file;
        }

        /// <summary>Has the tagging component turn a string into the host's tagged form.</summary>
        public string Tag(LoadedAddIn addIn, string text, enmTagReasons reason, enmTagMode mode)
        {
            return Component<Tagging>(addIn).TagString(text, reason, mode, 0);
        }

        /// <summary>Has the tagging component turn a tagged string back into the string.</summary>
        public string Untag(LoadedAddIn addIn, string tagged, enmTagReasons reason, enmTagMode mode)
        {
            return Component<Tagging>(addIn).UntagString(tagged, reason, mode, 0);
        }

        /// <summary>Has the parser write the target file of the source file, each string translated from the
        /// translations (by string id, else by source text).</summary>
        public CPAICustomFile Generate(LoadedAddIn addIn, string source, string target, int language, Dictionary<string, string> translations)
        {
            source = Path.GetFullPath(source);
            target = Path.GetFullPath(target);
            Parser parser = Component<Parser>(addIn);
            CPAICustomFile file = NewFile(source, language, target);
            // The source list the project holds, whose resources the target list starts from.
            file.SourceList = NewFile(source, 0, null);
            parser.ParseFile(source, enmParsingTypes.PARSING_TYPE_SCAN_FILE, file.SourceList);
            file.Translate = (resource, token) => Translation(translations, token);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            long rc = parser.ParseFile(source, enmParsingTypes.PARSING_TYPE_WRITE, file);
            if (rc != 0)
                throw new HostException(string.Format("Error 0x{0:X8} writing {1}: {2}", rc, target, ErrorText(addIn, rc)));
            file.Parsed = true;
            return file;
        }

        /// <summary>Opens the add-in's custom editor (CustomGUI.CreateCustomEditor) on a parsed resource, in the display
        /// given, as the host's resource editor window does; the editor's child control is what it shows.</summary>
        public IPAINetCustomEditor OpenEditor(LoadedAddIn addIn, CPAIResource resource, PropSelectionType display, out CPAIResourceEditor editor)
        {
            editor = new CPAIResourceEditor { Display = display, Project = Project, StringList = resource.GetStringList() };
            IPAINetCustomEditor custom = Component<CustomGUI>(addIn).CreateCustomEditor(editor, resource);
            if (custom == null)
                throw new HostException(addIn.Name + " has no editor for " + resource.Type + " " + resource.ID);
            CPAICEInfo info = new CPAICEInfo();
            custom.GetInfoData(ref info);
            custom.OnSize(new System.Drawing.Size(640, 480));
            return custom;
        }

        /// <summary>The custom properties the host shows for a string: each (by name or number) under the prompt the
        /// custom properties component gives it (GetPropertyDefinitions; its name if none), with its value and whether it
        /// is read-only; hidden ones are left out.</summary>
        public List<Tuple<string, object, bool>> ShownProperties(LoadedAddIn addIn, CPAIToken token)
        {
            List<object> names = new List<object>();
            object name = null, value = null;
            while (token.CustomProperties.EnumProperties(names.Count, ref name, ref value) == 0)
                names.Add(name);
            CPAIPropertyDefinitions definitions = new CPAIPropertyDefinitions { CustomProperties = token.CustomProperties };
            Component<CustomProperties>(addIn).GetPropertyDefinitions(names.ToArray(), definitions);
            List<Tuple<string, object, bool>> shown = new List<Tuple<string, object, bool>>();
            for (int i = 0; i < names.Count; i++)
            {
                int flags;
                string prompt;
                definitions.Flags.TryGetValue(i, out flags);
                if ((flags & (int)PropertyFlagsDefinitions.HIDDEN) == 0)
                    shown.Add(Tuple.Create(definitions.Prompts.TryGetValue(i, out prompt) && prompt != "" ? prompt : names[i].ToString(),
                        token.CustomProperties.GetProperty(names[i]), (flags & (int)PropertyFlagsDefinitions.READONLY) != 0));
            }
            return shown;
        }

        /// <summary>The display windows the resource displays component offers for a parsed resource (GetResourceDisplays),
        /// each with its standard resource info (GetStandardResourceInfo) and the file that gives to show (GetData; null if
        /// none). The parser add-in is the resource's provider ("AddIn:" and its ident), as the host names it.</summary>
        public List<Tuple<CPAIResourceDisplay, IPAINetStandardResourceInfo, string>> ResourceDisplays(LoadedAddIn addIn, CPAIResource resource)
        {
            resource.SetProperty(enmDefaultResourceProperties.DEF_RESPROP_PROVIDER_NAME, "AddIn:" + addIn.Init.Ident);
            resource.SetProperty(enmDefaultResourceProperties.DEF_RESPROP_ORG_PROVIDER_NAME, "AddIn:" + addIn.Init.Ident);
            ResourceDisplays component = Component<ResourceDisplays>(addIn);
            List<CPAIResourceDisplay> displays = new List<CPAIResourceDisplay>();
            component.GetResourceDisplays(resource, ref displays);
            return displays.Select(display =>
            {
                IPAINetStandardResourceInfo info = component.GetStandardResourceInfo(resource, display.ID);
                string path = null;
                bool temporary = false;
                return Tuple.Create(display, info, info != null && info.GetData(ref path, ref temporary) == 0 ? path : null);
            }).ToList();
        }

        /// <summary>Tells each add-in with an events component of a project event (e.g. targets generated).</summary>
        public void ProjectEvent(PassoloEvent ev)
        {
            foreach (LoadedAddIn addIn in AddIns)
            {
                Events events = AddInManager.RequestAddInComponent<Events>(addIn.Index);
                if (events != null && Implements(addIn, "OnProjectEvent"))
                    events.OnProjectEvent(ev, Project);
            }
        }

        /// <summary>The target file of the source file in the language, by the target path rule the parser suggests
        /// while checking the file (or the host's default): its parts joined, each token replaced (source folder, name, title, language and
        /// region code, and the path the parser answers for &lt;QueryAddIn&gt; through QueryTargetPath).</summary>
        public string TargetPath(LoadedAddIn addIn, string source, int language)
        {
            source = Path.GetFullPath(source);
            Parser parser = Component<Parser>(addIn);
            CPAICustomFile file = NewFile(source, 0, null);
            parser.ParseFile(source, enmParsingTypes.PARSING_TYPE_DETECT, file);
            string name = null, desc = null, rule = null, result = null;
            // The host's default (a host-side suggestion): the source's file name in the language's folder beside the source.
            if (file.SuggestedTargetPathRule == (int)enmTargetPathRules.etUseSuggestedDefaultTgtPath)
                rule = "<SrcDir>\\<LangRgnCode>\\<SrcName>";
            else if (file.SuggestedTargetPathRule < 0 || parser.GetTargetPathRule(file.SuggestedTargetPathRule, ref name, ref desc, ref rule) != 0)
                throw new HostException(addIn.Name + " suggests no target path rule for " + source);
            string path = rule.Replace("|", "").Replace("<SrcDir>", Path.GetDirectoryName(source)).Replace("<SrcName>", Path.GetFileName(source))
                .Replace("<SrcTitle>", Path.GetFileNameWithoutExtension(source)).Replace("<LangRgnCode>", new CultureInfo(language).Name);
            if (path.Contains("<QueryAddIn>"))
            {
                int rc = parser.QueryTargetPath(rule, Project.Folder, source, language, ref result);
                if (rc != 0)
                    throw new HostException(string.Format("Error 0x{0:X8} asking {1} for the target path", rc, addIn.Name));
                path = path.Replace("<QueryAddIn>", result);
            }
            return Path.GetFullPath(path.Replace('\\', '/'));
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

        /// <summary>Has the parser import the translations the source file already holds (its import action).</summary>
        public CPAICustomFile Convert(LoadedAddIn addIn, string source)
        {
            source = Path.GetFullPath(source);
            Parser parser = Component<Parser>(addIn);
            CPAICustomFile file = NewFile(source, 0, null);
            long rc = parser.ParseFile(source, enmParsingTypes.FPAR_ACTION_CONVERT, file);
            if (rc != 0)
                throw new HostException(string.Format("Error 0x{0:X8} importing {1}: {2}", rc, source, ErrorText(addIn, rc)));
            return file;
        }

        /// <summary>Opens the parser's file options dialogs for the source file (select 1 = source options,
        /// 2 = target options, 0 = all) and keeps what they return with the file.</summary>
        public int EditFileOptions(LoadedAddIn addIn, string source, int select)
        {
            source = Path.GetFullPath(source);
            Parser parser = Component<Parser>(addIn);
            CPAIFileOptions[] options = ReadFileOptions(source);
            options[0].Project = options[1].Project = Project;
            int rc = parser.EditCustomFileOptions(new[] { options[select == 2 ? 1 : 0] }, select);
            WriteFileOptions(source, options);
            return rc;
        }

        /// <summary>The host keeps a file's options in "&lt;file&gt;.options": one "source|target TAB name TAB
        /// s|i|n (string, number, none) TAB value" a line (control characters as \xNN). Returns the source and the target options.</summary>
        public static CPAIFileOptions[] ReadFileOptions(string source)
        {
            CPAIFileOptions[] options = { new CPAIFileOptions(), new CPAIFileOptions() };
            options[1].SourceFileOptions = options[0];
            foreach (CPAIFileOptions o in options)
                o.SetFileProperty(CustFileProperty.FileName, source);
            if (!File.Exists(source + ".options"))
                return options;
            foreach (string line in File.ReadAllLines(source + ".options", Encoding.UTF8))
            {
                string[] f = line.Split('\t');
                if (f.Length < 4)
                    continue;
                CPAIFileOptions o = options[f[0] == "target" ? 1 : 0];
                if (f[2] == "i")
                    o.SetProperty(f[1], int.Parse(f[3], CultureInfo.InvariantCulture));
                else
                    o.SetProperty(f[1], f[2] == "n" ? null : Unescape(f[3]));
            }
            return options;
        }

        public static void WriteFileOptions(string source, CPAIFileOptions[] options)
        {
            List<string> lines = new List<string>();
            for (int i = 0; i < 2; i++)
            {
                foreach (KeyValuePair<string, object> value in options[i].Values)
                {
                    lines.Add(string.Join("\t", i == 0 ? "source" : "target", value.Key, value.Value == null ? "n" : value.Value is int ? "i" : "s",
                        Escape(System.Convert.ToString(value.Value, CultureInfo.InvariantCulture))));
                }
            }
            File.WriteAllLines(source + ".options", lines, new UTF8Encoding(false));
        }

        /// <summary>Hands a resource's data to the add-in's custom resource component as the host does while it scans a
        /// binary (the bytes of a file stand in for the resource the host reads out of it): RscCheckType must accept the
        /// type (a name such as HTML, or a number such as 23), then RscScan puts the strings into the resource of the
        /// source list; given a target, into the resource of the target list in the language, each string translated
        /// from the translations, and the data the add-in puts in place of the resource's is written to the target.</summary>
        public CPAIResource ScanResource(LoadedAddIn addIn, object type, string data, string target, int language, Dictionary<string, string> translations)
        {
            CustomResource component = Component<CustomResource>(addIn);
            byte[] bytes = File.ReadAllBytes(data);
            CPAIResData resData = new CPAIResData(bytes, bytes.Length);
            long rc = component.RscCheckType(type, resData);
            if (rc != 0)
                throw new HostException(string.Format("{0} is not a {1} resource of {2} (0x{3:X8}) {4}", data, type, addIn.Name, rc, ErrorText(addIn, rc)));
            CPAICustomFile file = NewFile(Path.GetFullPath(data), language, target == null ? null : Path.GetFullPath(target));
            if (translations != null)
                file.Translate = (r, token) => Translation(translations, token);
            CPAIResource resource = NewResource(file, type);
            resource.IsTargetList = target != null;
            rc = component.RscScan(type, resource, resData, (int)(target == null ? enmParsingTypes.PARSING_TYPE_SCAN_FILE : enmParsingTypes.PARSING_TYPE_WRITE));
            if (rc != 0)
                throw new HostException(string.Format("Error 0x{0:X8} scanning the resource {1}: {2}", rc, data, ErrorText(addIn, rc)));
            if (target != null)
                File.WriteAllBytes(target, resData.GetMem());
            return resource;
        }

        /// <summary>Opens the parser's options dialog for custom resources (EditCustomRscOptions) on the resource of the
        /// data file, and keeps the options it sets with the data file (as its source options), from where ScanResource
        /// hands them to the resource.</summary>
        public int EditResourceOptions(LoadedAddIn addIn, string data)
        {
            data = Path.GetFullPath(data);
            CPAIResource resource = NewResource(NewFile(data, 0, null), null);
            int rc = Component<Parser>(addIn).EditCustomRscOptions(new[] { resource });
            CPAIFileOptions[] options = ReadFileOptions(data);
            foreach (KeyValuePair<string, object> value in resource.GetNamedProperties())
                options[0].SetProperty(value.Key, value.Value);
            WriteFileOptions(data, options);
            return rc;
        }

        /// <summary>The resource of a data file in a list of the file, with the options kept for it.</summary>
        static CPAIResource NewResource(CPAICustomFile file, object type)
        {
            CPAIResource resource = file.HandleResource(System.Convert.ToString(type), Path.GetFileName((string)file.GetProperty(CustFileProperty.FileName)));
            foreach (KeyValuePair<string, object> value in file.SourceOptions.Values)
                resource.SetProperty(value.Key, value.Value);
            return resource;
        }

        /// <summary>The parser's file types and its target path rules (name, description, path), by index until it returns non-zero.</summary>
        public List<string[]> TargetPathRules(LoadedAddIn addIn, out CPAICustomParserData data)
        {
            Parser parser = Component<Parser>(addIn);
            data = new CPAICustomParserData();
            parser.GetCustomParserData(ref data);
            List<string[]> rules = new List<string[]>();
            string name = null, desc = null, path = null;
            for (int i = 0; parser.GetTargetPathRule(i, ref name, ref desc, ref path) == 0; i++)
                rules.Add(new[] { name, desc, path });
            return rules;
        }

        static int _cookie;

        /// <summary>Has the translations component look the text up (source language en-US): pretranslate answers at
        /// once; fuzzy, concordance and terms-async are answered through the host with a cookie, collected until the
        /// add-in reports it is done (WaitForStatus); terms, search and lookup (the add-in's dialog) answer at once.</summary>
        public List<CPAITranslation> Translate(LoadedAddIn addIn, string mode, int language, string text)
        {
            Translations component = Component<Translations>(addIn);
            int cookie = System.Threading.Interlocked.Increment(ref _cookie);
            CPAITranslations trans = new CPAITranslations(SourceLanguage, language);
            int from = AppTools.Log.Count;
            switch (mode)
            {
                case "pretranslate":
                    trans.Type = TranslationType.PreTranslation;
                    component.Translate(text, 100, 10, trans);
                    return trans.Translations;
                case "fuzzy":
                    trans.Type = TranslationType.Fuzzymatch;
                    trans.Cookie = cookie;
                    component.Translate(text, 50, 10, trans);
                    break;
                case "concordance":
                    trans.Type = TranslationType.Concordance;
                    trans.Cookie = cookie;
                    component.GetConcordances(text, 50, 10, trans);
                    break;
                case "terms-async":
                    trans.Type = TranslationType.Terminology;
                    component.GetTerminology(text, trans, cookie, 100, 10);
                    break;
                case "terms":
                    trans.Type = TranslationType.Terminology;
                    component.GetSyncTerminology(text, trans);
                    return trans.Translations;
                case "search":
                    trans.Type = TranslationType.Terminology;
                    component.SearchTerminology(text, trans);
                    return trans.Translations;
                case "lookup":
                    component.LookupTerminology(text, SourceLanguage, language);
                    return trans.Translations;
                default:
                    throw new HostException("No translation mode " + mode);
            }
            WaitForStatus(from);
            lock (AppTools.SentTranslations)
                return AppTools.SentTranslations.Where(t => t.Cookie == cookie).ToList();
        }

        /// <summary>Has the translations component store a translation, or a term (store-term).</summary>
        public uint Store(LoadedAddIn addIn, bool term, int language, string source, string translation)
        {
            Translations component = Component<Translations>(addIn);
            return term ? component.StoreTerminology(source, translation, SourceLanguage, language)
                : component.StoreTranslation(source, translation, SourceLanguage, language, 0, new CPAIToken());
        }

        /// <summary>The TMs and term databases the translations component offers, by index until it returns false.</summary>
        public List<CPAITransConnection> TransConnections(LoadedAddIn addIn)
        {
            Translations component = Component<Translations>(addIn);
            List<CPAITransConnection> connections = new List<CPAITransConnection>();
            for (CPAITransConnection c = new CPAITransConnection(); component.GetTransConnection(connections.Count, c); c = new CPAITransConnection())
                connections.Add(c);
            return connections;
        }

        /// <summary>Switches one kind of lookup of a connection the translations component lists on or off, as the
        /// host's TM list does; the add-in keeps the switch.</summary>
        public void ActivateTransConnection(LoadedAddIn addIn, string id, TranslationType type, bool active)
        {
            if (!TransConnections(addIn).Any(c => c.ID == id))
                throw new HostException(string.Format("{0} lists no connection {1}", addIn.Name, id));
            Component<Translations>(addIn).ActivateTransConnection(id, type, active);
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
            // The host hands Windows paths (the add-ins cut names at backslashes; MONO_IOMAP maps them).
            return new CPAIExportTargetFile { Path = target.Replace('/', '\\'), Mode = mode, LangID = language, ExportInfo = string.Empty };
        }

        /// <summary>Asks the tool for its export target for the format, then hands it the files to export.</summary>
        public uint ToolHandleExport(LoadedAddIn addIn, string format, CPAIProject project, List<CPAIExportTargetFile> files)
        {
            Pass.AddIn.Framework.Tools tools = Component<Pass.AddIn.Framework.Tools>(addIn);
            CPAIExportTargetData data = new CPAIExportTargetData();
            if (!tools.ToolGetExportTargetData(format, data))
                throw new HostException(string.Format("{0} has no export target for {1}", addIn.Name, format));
            Out.WriteLine("export target: {0}", data.TargetName);
            return tools.ToolHandleExport(format, project, files);
        }

        public int ToolSynchronizeBundle(LoadedAddIn addIn, CPAIProject project, List<CPAIExportTargetFile> files, bool silent)
        {
            return Component<Pass.AddIn.Framework.Tools>(addIn).ToolSynchronizeBundle(project, files, silent);
        }

        public int MacroMessage(LoadedAddIn addIn, string command, int lPar, string strPar)
        {
            return addIn.Component.OnMacroMessage(command, lPar, strPar);
        }

        CPAICustomFile NewFile(string source, int language, string target)
        {
            CPAICustomFile file = new CPAICustomFile();
            // The file's string lists by language: its own (default) resources, language 0.
            file.SetFileProperty(CustFileProperty.TargetLanguagesCount, 1);
            file.SetFileProperty(CustFileProperty.TargetLanguages + 0, 0);
            CPAIFileOptions[] options = ReadFileOptions(source);
            file.SourceOptions = options[0];
            file.TargetOptions = options[1];
            file.Project = Project;
            file.SetFileProperty(CustFileProperty.FileName, source);
            file.SetFileProperty(CustFileProperty.SourceLanguage, SourceLanguage);
            file.SetFileProperty(CustFileProperty.TargetLanguage, language);
            // The code pages of the languages: source file, source and target encodings.
            file.SetFileProperty(CustFileProperty.FILE_PROP_CODEPAGE, CodePage(SourceLanguage));
            file.SetFileProperty(CustFileProperty.FILE_PROP_UICODEPAGE, CodePage(SourceLanguage));
            file.SetFileProperty(CustFileProperty.SRCENCODING, CodePage(SourceLanguage));
            // The framework version the host keeps for the file (none yet), and the target id (-6: the target language).
            file.SetFileProperty(CustFileProperty.cfpFrameworkVersion, 0);
            file.SetFileProperty((CustFileProperty)(-6), language);
            if (target != null)
            {
                file.SetFileProperty(CustFileProperty.TargetLanguage, language);
                file.SetFileProperty(CustFileProperty.TargetFileName, target);
                file.SetFileProperty(CustFileProperty.TARGETENCODING, CodePage(language));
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

        /// <summary>The Windows (ANSI) code page of a language.</summary>
        public static int CodePage(int language)
        {
            return new CultureInfo(language).TextInfo.ANSICodePage;
        }

        /// <summary>Control characters (tag delimiters) written as \xNN.</summary>
        public static string Escape(string text)
        {
            return text == null ? null : System.Text.RegularExpressions.Regex.Replace(text, "[\\x00-\\x1f\\\\]", m => string.Format("\\x{0:x2}", (int)m.Value[0]));
        }

        public static string Unescape(string text)
        {
            return System.Text.RegularExpressions.Regex.Replace(text, "\\\\x([0-9a-fA-F]{2})", m => ((char)System.Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        }

        /// <summary>Ends every loaded add-in as the host does when it closes (Exit).</summary>
        public void Exit()
        {
            foreach (LoadedAddIn addIn in AddIns)
                addIn.Component.Exit();
        }

        /// <summary>The add-in's glossary translator, started as the host starts it (Initialize); the caller ends it
        /// with Destroy.</summary>
        public IPAINetGlossaryTranslator GlossaryTranslator(LoadedAddIn addIn)
        {
            IPAINetGlossaryTranslator translator = Component<GlossaryTranslation>(addIn).GetGlossaryTranslator();
            int rc = translator.Initialize();
            if (rc != 0)
                throw new HostException(string.Format("Glossary translator of {0} not started (0x{1:X8})", addIn.Name, rc));
            return translator;
        }

        /// <summary>Adds a common glossary to the host's list; transType: what it is used for (flags).</summary>
        public CPAIGlossary AddGlossary(string path, int transType)
        {
            CPAIGlossary glossary = new CPAIGlossary { Path = Path.GetFullPath(path), Enabled = true, TransType = transType,
                Context = GlossaryContext.CommonGlossaryContext };
            AppTools.Glossaries.Add(glossary);
            return glossary;
        }

        /// <summary>The host's project (id 1) in a folder; attached = open in the host.</summary>
        public static CPAIProject NewProject(string folder, string name, bool attached)
        {
            CPAIProject project = new CPAIProject { Attached = attached };
            project.SetProperty(ProjectProperties.Path, Path.GetFullPath(folder));
            project.SetProperty(ProjectProperties.Name, name);
            project.SetProperty(ProjectProperties.Id, 1);
            return project;
        }

        public uint ProjectEvent(LoadedAddIn addIn, PassoloEvent ev, CPAIProject project)
        {
            return Component<Events>(addIn).OnProjectEvent(ev, project);
        }

        /// <summary>Has the translator index a glossary (project null: a common glossary) unless its index is valid,
        /// and waits for the background indexing to end. Returns the index state.</summary>
        public GlossaryState IndexGlossary(IPAINetGlossaryTranslator translator, CPAIGlossary glossary, CPAIProject project)
        {
            project = project ?? new CPAIProject();
            translator.GetIndexState(DateTime.Now, glossary, project);
            if (glossary.State == GlossaryState.Indexed)
                return glossary.State;
            return WaitForIndex(translator, glossary, project, () => translator.CreateGlossaryIndex(glossary, project));
        }

        /// <summary>Exports the project's strings (id, source, translation) to a CSV file and has the translator
        /// index them; waits for the background indexing to end. Returns the index state.</summary>
        public GlossaryState IndexProject(IPAINetGlossaryTranslator translator, CPAIProject project, int language, List<string[]> strings)
        {
            string csv = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            using (StreamWriter writer = new StreamWriter(csv, false, Encoding.Unicode))
            {
                writer.WriteLine("ID\t{0}\t{1}", SourceLanguage, language);
                foreach (string[] item in strings)
                    writer.WriteLine(string.Join("\t", item.Select(EscapeCsv)));
            }
            CPAIGlossary glossary = new CPAIGlossary { Path = string.Empty };
            return WaitForIndex(translator, glossary, project, () => translator.CreateProjectIndex(csv, project));
        }

        static string EscapeCsv(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        /// <summary>Starts the indexing with the host's (ordered) UI context, then asks for the state until it is no
        /// longer Indexing (one minute at most).</summary>
        static GlossaryState WaitForIndex(IPAINetGlossaryTranslator translator, CPAIGlossary glossary, CPAIProject project, Func<int> create)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new OrderedSynchronizationContext());
            int rc;
            try
            {
                rc = create();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            if (rc != 0)
                throw new HostException(string.Format("Index not created (0x{0:X8})", rc));
            DateTime end = DateTime.Now.AddMinutes(1);
            do
            {
                Thread.Sleep(100);
                translator.GetIndexState(DateTime.Now, glossary, project);
            }
            while (glossary.State == GlossaryState.Indexing && DateTime.Now < end);
            return glossary.State;
        }

        /// <summary>Has the token check component check one translated string; both custom checks (terminology
        /// 16779264, blocked words 16781312) are on. Returns the errors reported.</summary>
        public List<string> CheckToken(LoadedAddIn addIn, CPAIProject project, int language, string source, string translation)
        {
            CPAIToken token = new CPAIToken();
            token.SetProperty(enmTokenProperties.tkpDefaultString, source);
            token.SetProperty(enmTokenProperties.Pe_intNumCharacters, source.Length);
            token.SetTargetProperty(enmTokenProperties.tkpDefaultString, translation);
            CPAIResource resource = new CPAIResource(null, "String", "1", language)
            {
                Project = project,
                ListInfo = new CPAIListInfo { Lang1 = SourceLanguage, Lang2 = language },
                IsTargetList = true
            };
            CPAITokenCheck checker = new CPAITokenCheck();
            checker.Options.Add(16779264);
            checker.Options.Add(16781312);
            TokenCheck check = Component<TokenCheck>(addIn);
            check.CheckToken(token, resource, checker);
            return checker.Errors.Select(e => e.Value).ToList();
        }

        /// <summary>Checks the source file's target list as the host's Check does: the parser reads the file into a list of
        /// the language in which each string carries its translation (as generate has it), then the token check component
        /// checks each resource (BeginCheckTokens, CheckToken for each string, EndCheckTokens) with every check option on.
        /// A resource whose check fails is logged, and the others are still checked. Returns the errors reported.</summary>
        public List<KeyValuePair<CPAIToken, string>> CheckTokens(LoadedAddIn addIn, string source, int language, Dictionary<string, string> translations)
        {
            source = Path.GetFullPath(source);
            CPAICustomFile file = NewFile(source, language, null);
            file.Translate = (resource, token) => Translation(translations, token);
            long rc = Component<Parser>(addIn).ParseFile(source, enmParsingTypes.PARSING_TYPE_SCAN_FILE, file);
            if (rc != 0)
                throw new HostException(string.Format("Error 0x{0:X8} parsing {1}: {2}", rc, source, ErrorText(addIn, rc)));
            file.Parsed = true;
            TokenCheck check = Component<TokenCheck>(addIn);
            CPAITokenCheck checker = new CPAITokenCheck { AllOptions = true };
            foreach (CPAIResource resource in file.Resources)
            {
                resource.IsTargetList = true;
                try
                {
                    check.BeginCheckTokens(resource, checker);
                    foreach (CPAIToken token in resource.Tokens)
                        check.CheckToken(token, resource, checker);
                    check.EndCheckTokens(resource, checker);
                }
                catch (Exception e)
                {
                    AppTools.WriteLog(string.Format("Check of {0} {1} failed ({2}): {3}: {4}", resource.Type, resource.ID, addIn.Name, e.GetType().Name, e.Message), ATLogType.Error);
                }
            }
            return checker.Errors;
        }

        static int _tmCookie;

        /// <summary>Waits until the add-in reports its status (ATLogType.StatusPr) after log entry <paramref name="from"/>
        /// and then writes nothing more for 300 ms: a translations add-in with a worker reports its progress and, once
        /// its queue is done, that it is done. At most 10 s.</summary>
        void WaitForStatus(int from)
        {
            int quiet = 0, count = -1;
            for (int waited = 0; waited < 10000 && quiet < 300; waited += 20)
            {
                Thread.Sleep(20);
                bool reported = false;
                for (int i = from; i < AppTools.Log.Count && !reported; i++)
                    reported = AppTools.Log[i].Key == ATLogType.StatusPr;
                quiet = reported && AppTools.Log.Count == count ? quiet + 20 : 0;
                count = AppTools.Log.Count;
            }
        }

        /// <summary>Has the translations component look each text up: pre-translation (AutoTranslate) answers at once
        /// through the translations object; fuzzy and concordance requests are queued with a cookie each and answered
        /// through the host (SendTranslation) until the add-in reports it is done. One list of results per text.</summary>
        public List<List<CPAITranslation>> TmLookup(LoadedAddIn addIn, TranslationType type, int language, IList<string> texts, int minMatch)
        {
            Translations component = Component<Translations>(addIn);
            var results = new List<List<CPAITranslation>>();
            var cookies = new List<int>();
            for (int n = 0; n < texts.Count; n++)
            {
                CPAITranslations trans = new CPAITranslations(SourceLanguage, language) { Type = type };
                if (type == TranslationType.AutoTranslate)
                {
                    component.Translate(texts[n], minMatch, 10, trans);
                    results.Add(trans.Translations);
                    continue;
                }
                trans.Cookie = Interlocked.Increment(ref _tmCookie);
                cookies.Add(trans.Cookie);
                int from = AppTools.Log.Count;
                if (type == TranslationType.Concordance)
                    component.GetConcordances(texts[n], minMatch, 10, trans);
                else
                    component.Translate(texts[n], minMatch, 10, trans);
                if (n == texts.Count - 1)
                    WaitForStatus(from);
            }
            lock (AppTools.SentTranslations)
            {
                foreach (int cookie in cookies)
                    results.Add(AppTools.SentTranslations.Where(t => t.Cookie == cookie).ToList());
            }
            return results;
        }

        /// <summary>Has the translations component store a translation of a string whose custom properties
        /// (attribute values) are given, and waits until the add-in reports it is done. Empty source and
        /// translation ask only whether the add-in would store one. The host's store setting is handed on first:
        /// update mode 1 replaces an existing unit of the same source, 0 adds one beside it.</summary>
        public uint TmStore(LoadedAddIn addIn, int language, string source, string translation, IEnumerable<KeyValuePair<string, string>> properties, int updateMode = 0)
        {
            CPAIToken token = new CPAIToken();
            foreach (KeyValuePair<string, string> property in properties)
                token.CustomProperties.SetProperty(property.Key, property.Value);
            int from = AppTools.Log.Count;
            Translations component = Component<Translations>(addIn);
            component.UpdateExistingTranslations(updateMode);
            uint rc = component.StoreTranslation(source, translation, SourceLanguage, language, 0, token);
            if (!string.IsNullOrEmpty(source))
                WaitForStatus(from);
            return rc;
        }

        /// <summary>Reads a UTF-8 file of project strings: one "string id TAB source TAB translation" a line.</summary>
        public static List<string[]> ReadProjectStrings(string path)
        {
            return File.ReadAllLines(path, Encoding.UTF8).Select(l => l.Split('\t')).Where(f => f.Length >= 3).ToList();
        }

        /// <summary>An LCID from a language code such as de-DE.</summary>
        public static int Language(string code)
        {
            return new CultureInfo(code).LCID;
        }

        /// <summary>Asks a translations add-in for one string as the host does: first for pretranslation, answered
        /// at once through the list handed in (AddTranslation); then asynchronously with a cookie, answered through
        /// SendTranslation: waits up to timeout ms for the first answer, then as long as further ones come within a second.</summary>
        public List<CPAITranslation> Translate(LoadedAddIn addIn, int lang1, int lang2, string text, out List<CPAITranslation> sent, int timeout = 30000)
        {
            IPAINetTranslations translations = Component<Translations>(addIn);
            CPAITranslations pre = new CPAITranslations { Lang1 = lang1, Lang2 = lang2, Type = TranslationType.PreTranslation };
            translations.Translate(text, 100, 1, pre);
            int cookie = System.Threading.Interlocked.Increment(ref _cookie);
            lock (AppTools.SentTranslations)
            {
                int before = AppTools.SentTranslations.Count;
                translations.Translate(text, 70, 5, new CPAITranslations { Lang1 = lang1, Lang2 = lang2, Type = TranslationType.Fuzzymatch, Cookie = cookie });
                DateTime end = DateTime.Now.AddMilliseconds(timeout);
                while (!AppTools.SentTranslations.Skip(before).Any(t => t.Cookie == cookie) && DateTime.Now < end)
                    System.Threading.Monitor.Wait(AppTools.SentTranslations, end - DateTime.Now);
                if (AppTools.SentTranslations.Skip(before).Any(t => t.Cookie == cookie))
                    while (System.Threading.Monitor.Wait(AppTools.SentTranslations, 1000) && DateTime.Now < end) { }
                sent = AppTools.SentTranslations.Where(t => t.Cookie == cookie).ToList();
            }
            return pre.Translations;
        }
    }

    public class HostException : Exception
    {
        public HostException(string message) : base(message) { }
    }
}
