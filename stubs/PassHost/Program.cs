// Stand-in for the host application: the command line that starts the add-ins (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Pass.AddIn.Core;

namespace PassHost
{
    public static class Program
    {
        const string Usage = @"PassHost [--addins <folder>] <command>
  list
  license
  setup <add-in>
  parse <add-in> <source file>
  scan <add-in> <source file of a type the parser lists>
  tag <add-in> <reason> <mode> <string>          (enmTagReasons, enmTagMode names; control characters shown as \xNN)
  untag <add-in> <reason> <mode> <tagged string>
  generate <add-in> <source file> <target file> <language> <translations.tsv>
  target <add-in> <source file> <language>      (the target file the parser's target path rule gives)
  export <add-in> <out file> <parser add-in> <source file> <language> <translations.tsv>
  options <add-in> <source file> source|target|all
  options <add-in> <data file> resource          (the options of custom resources, kept with the data file)
  resource <add-in> <HTML|23> <data file> [<language> <translations.tsv> <out file>]   (a file's bytes as a resource of a binary)
  convert <add-in> <source file>
  rules <add-in>
  translate <add-in> pretranslate|fuzzy|concordance|terms|terms-async|search|lookup <language> <text>
  translate <add-in> pretranslate-strings|fuzzy-strings <language> <strings.tsv>
  translate <add-in> store|store-term <language> <source text> <translation> [--update] [<attribute>=<value> ...]   (--update: replace a unit of the same source)
  translate <add-in> connections
  translate <add-in> activate <connection id> pretranslate|fuzzy|concordance|terms on|off   (then lists the connections)
  glossary-index <add-in> <glossary file>
  glossary-translate <add-in> <glossary file> <language> <min match> <text>
  project-index <add-in> <project folder> <project name> <language> <strings.tsv>
  project-translate <add-in> <project folder> <project name> <min match> <strings.tsv> <text>
  check <add-in> <glossary file> <terminology|blocked> <language> <source text> <translation>
  check <add-in> <source file> <language> <translations.tsv>   (the add-in's token checks on the target list, every option on)
  tool-export <add-in> <format> <project folder> <parser add-in> <source file> <language> <translations.tsv> [<export info: recipient>]
  tool-sync <add-in> <mode> <silent|interactive> <project folder> <parser add-in> <source file> <language> <translations.tsv>
  macro <add-in> <command> <text> [<command> <text> ...]   (played in order until one fails)
  edit <add-in> <source file> <resource index>   (the add-in's custom editor on a parsed resource, in a window)
  properties <add-in> <source file>   (each resource's display windows and files; each string's place there and shown custom properties)";

        public static int Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            if (args.Length > 1 && args[0] == "--addins")
            {
                folder = args[1];
                args = args.Skip(2).ToArray();
            }
            if (args.Length == 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            Host host = new Host();
            using (Services.StartTelemetry())
            {
                try
                {
                    host.Load(folder);
                    return Run(host, args);
                }
                catch (HostException e)
                {
                    Console.Error.WriteLine("Error: " + e.Message);
                    return 1;
                }
                finally
                {
                    host.Exit();
                }
            }
        }

        public static int Run(Host host, string[] args)
        {
            TextWriter o = host.Out;
            switch (args[0] + "/" + args.Length)
            {
                case "list/1":
                    foreach (LoadedAddIn addIn in host.AddIns)
                    {
                        o.WriteLine("{0}\t{1}\t{2}\t{3}", addIn.Name, addIn.Init.Type, addIn.Init.Ident, addIn.Init.Name);
                        o.WriteLine("\t" + string.Join(", ", host.ComponentNames(addIn)));
                    }
                    return 0;
                case "license/1":
                    Services.PrintLicense(o);
                    return 0;
                case "setup/2":
                    {
                        int rc = host.Setup(host.Find(args[1]));
                        o.WriteLine("setup: 0x{0:X8}", rc);
                        return rc == 0 ? 0 : 1;
                    }
                case "parse/3":
                    {
                        CPAICustomFile file = host.Parse(host.Find(args[1]), args[2]);
                        foreach (CPAIResource resource in file.Resources)
                        {
                            o.WriteLine("resource\t{0}\t{1}", resource.Type, resource.ID);
                            foreach (CPAIToken token in resource.Tokens)
                            {
                                o.WriteLine("\t{0}\t{1}", token.GetProperty(enmTokenProperties.tkpTokenStringRef),
                                    token.GetProperty(enmTokenProperties.tkpDefaultString));
                            }
                        }
                        return 0;
                    }
                case "scan/3":
                    {
                        CPAICustomFile file = host.Scan(host.Find(args[1]), args[2]);
                        foreach (CPAIResource resource in file.Resources)
                        {
                            o.WriteLine("resource\t{0}\t{1}", resource.Type, resource.ID);
                            foreach (CPAIToken token in resource.Tokens)
                                o.WriteLine("\t{0}", token.GetProperty(enmTokenProperties.tkpDefaultString));
                        }
                        return 0;
                    }
                case "tag/5":
                    o.WriteLine(Host.Escape(host.Tag(host.Find(args[1]), args[4], (enmTagReasons)Enum.Parse(typeof(enmTagReasons), args[2]),
                        (enmTagMode)Enum.Parse(typeof(enmTagMode), args[3]))));
                    return 0;
                case "untag/5":
                    o.WriteLine(Host.Escape(host.Untag(host.Find(args[1]), Host.Unescape(args[4]), (enmTagReasons)Enum.Parse(typeof(enmTagReasons), args[2]),
                        (enmTagMode)Enum.Parse(typeof(enmTagMode), args[3]))));
                    return 0;
                case "generate/6":
                    {
                        CPAICustomFile file = host.Generate(host.Find(args[1]), args[2], args[3], Host.Language(args[4]), Host.ReadTranslations(args[5]));
                        o.WriteLine("generated {0} ({1} strings)", args[3], file.Resources.Sum(r => r.Tokens.Count));
                        host.ProjectEvent(PassoloEvent.media_targetGenerated);
                        return 0;
                    }
                case "target/4":
                    o.WriteLine(host.TargetPath(host.Find(args[1]), args[2], Host.Language(args[3])));
                    return 0;
                case "options/4" when args[3] == "resource":
                    {
                        int rc = host.EditResourceOptions(host.Find(args[1]), args[2]);
                        o.WriteLine("options: 0x{0:X8} {1}.options", rc, args[2]);
                        return rc == 0 ? 0 : 1;
                    }
                case "resource/4":
                case "resource/7":
                    {
                        bool target = args.Length == 7;
                        CPAIResource resource = host.ScanResource(host.Find(args[1]), int.TryParse(args[2], out int number) ? (object)number : args[2], args[3],
                            target ? args[6] : null, target ? Host.Language(args[4]) : 0, target ? Host.ReadTranslations(args[5]) : null);
                        o.WriteLine("resource\t{0}\t{1}", resource.Type, resource.ID);
                        foreach (CPAIToken token in resource.Tokens)
                        {
                            o.WriteLine("\t{0}\t{1}", token.GetProperty(enmTokenProperties.tkpTokenStringRef, PropSelectionType.PROP_ORIGINAL),
                                token.GetProperty(enmTokenProperties.tkpDefaultString, PropSelectionType.PROP_ORIGINAL));
                        }
                        if (target)
                            o.WriteLine("translated {0} ({1} strings)", args[6], resource.Tokens.Count);
                        return 0;
                    }
                case "options/4":
                    {
                        int rc = host.EditFileOptions(host.Find(args[1]), args[2], args[3] == "target" ? 2 : args[3] == "source" ? 1 : 0);
                        o.WriteLine("options: 0x{0:X8} {1}.options", rc, args[2]);
                        return rc == 0 ? 0 : 1;
                    }
                case "convert/3":
                    {
                        CPAICustomFile file = host.Convert(host.Find(args[1]), args[2]);
                        foreach (CPAIResource resource in file.Resources)
                        {
                            o.WriteLine("resource\t{0}\t{1}", resource.Type, resource.ID);
                            foreach (CPAIToken token in resource.Tokens)
                            {
                                o.WriteLine("\t{0}\t{1}", token.GetProperty(enmTokenProperties.tkpTokenStringRef),
                                    token.GetProperty(enmTokenProperties.tkpDefaultString));
                            }
                        }
                        return 0;
                    }
                case "rules/2":
                    {
                        CPAICustomParserData data;
                        foreach (string[] rule in host.TargetPathRules(host.Find(args[1]), out data))
                            o.WriteLine("rule\t{0}\t{1}\t{2}", rule[0], rule[2], rule[1]);
                        o.WriteLine("files\t{0}\t{1}\t0x{2:X}", data.FileExt, data.FileDesc, data.Flags);
                        return 0;
                    }
                case "translate/5" when args[2].EndsWith("-strings"):
                case "translate/6" when args[2] == "store":
                    return RunTranslations(host, args);
                case "translate/5":
                    foreach (CPAITranslation t in host.Translate(host.Find(args[1]), args[2], Host.Language(args[3]), args[4]))
                        o.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", t.Match, t.From, t.Length, t.Source, t.Translation, t.Origin);
                    return 0;
                case "translate/6" when args[2] == "activate":
                    {
                        TranslationType type = args[4] == "pretranslate" ? TranslationType.PreTranslation : args[4] == "fuzzy" ? TranslationType.FuzzyMatch
                            : args[4] == "concordance" ? TranslationType.Concordance : args[4] == "terms" ? TranslationType.Terminology : throw new HostException("No lookup " + args[4]);
                        host.ActivateTransConnection(host.Find(args[1]), args[3], type, args[5] == "on" ? true : args[5] == "off" ? false : throw new HostException("on or off, not " + args[5]));
                        goto case "translate/3";
                    }
                case "translate/6":
                    {
                        uint rc = host.Store(host.Find(args[1]), args[2] == "store-term", Host.Language(args[3]), args[4], args[5]);
                        o.WriteLine("{0}: 0x{1:X8}", args[2], rc);
                        return rc == 0 ? 0 : 1;
                    }
                case "translate/3":
                    foreach (CPAITransConnection c in host.TransConnections(host.Find(args[1])))
                        o.WriteLine("{0}\t{1}\t{2}\t{3}", c.ID, c.Name, c.Type, c.ActiveTypes);
                    return 0;
                case "export/7":
                    {
                        int rc = host.Export(host.Find(args[1]), args[2], host.Find(args[3]), args[4], Host.Language(args[5]), Host.ReadTranslations(args[6]));
                        o.WriteLine("export: {0} {1}", rc == 0 ? "OK" : "failed", args[2]);
                        return rc == 0 ? 0 : 1;
                    }
                case "glossary-index/3":
                case "glossary-translate/6":
                case "project-index/6":
                case "project-translate/7":
                case "check/7":
                    return RunGlossaryTranslator(host, args);
                case "check/5":
                    {
                        var errors = host.CheckTokens(host.Find(args[1]), args[2], Host.Language(args[3]), Host.ReadTranslations(args[4]));
                        foreach (var error in errors)
                            o.WriteLine("error: {0}: {1}", error.Key.GetProperty(enmTokenProperties.tkpTokenStringRef), error.Value);
                        o.WriteLine("check: {0} error(s)", errors.Count);
                        return 0;
                    }
                case "tool-export/8":
                case "tool-export/9":
                    {
                        CPAIProject project = host.OpenProject(args[3]);
                        List<CPAIExportTargetFile> files = new List<CPAIExportTargetFile> { host.TargetFile(project, SyncBundleMode.BUNDLE_TO_FTP_UPLOAD,
                            host.Find(args[4]), args[5], Host.Language(args[6]), Host.ReadTranslations(args[7])) };
                        if (args.Length > 8)
                            files[0].ExportInfo = args[8];
                        uint rc = host.ToolHandleExport(host.Find(args[1]), args[2], project, files);
                        o.WriteLine("tool-export: 0x{0:X8} {1}", rc, files[0].Path);
                        return rc == 0 ? 0 : 1;
                    }
                case "tool-sync/9":
                    {
                        CPAIProject project = host.OpenProject(args[4]);
                        SyncBundleMode mode = (SyncBundleMode)Enum.Parse(typeof(SyncBundleMode), args[2]);
                        List<CPAIExportTargetFile> files = new List<CPAIExportTargetFile> { host.TargetFile(project, mode,
                            host.Find(args[5]), args[6], Host.Language(args[7]), Host.ReadTranslations(args[8])) };
                        int rc = host.ToolSynchronizeBundle(host.Find(args[1]), project, files, args[3] == "silent");
                        o.WriteLine("tool-sync: 0x{0:X8} {1}", rc, files[0].Path);
                        return rc == 0 ? 0 : 1;
                    }
                case "edit/4":
                    {
                        LoadedAddIn addIn = host.Find(args[1]);
                        CPAIResource resource = host.Parse(addIn, args[2]).Resources[int.Parse(args[3])];
                        CPAIResourceEditor editor;
                        IPAINetCustomEditor view = host.OpenEditor(addIn, resource, PropSelectionType.PST_TRANSLATION, out editor);
                        using (System.Windows.Forms.Form window = new System.Windows.Forms.Form { Text = resource.Type + " " + resource.ID })
                        {
                            if (editor.Child != null)
                                window.Controls.Add(editor.Child);
                            window.Show();
                            System.Windows.Forms.Application.DoEvents();
                            o.WriteLine("editor {0} {1}: {2}", resource.Type, resource.ID, editor.Child != null ? editor.Child.GetType().Name : "no child window");
                        }
                        return view.Destroy() == 0 ? 0 : 1;
                    }
                case "properties/3":
                    return RunProperties(host, args);
                case string _ when args[0] == "macro" && args.Length >= 4 && args.Length % 2 == 0:
                    {
                        int rc = 0;
                        for (int i = 2; i < args.Length && rc == 0; i += 2)
                        {
                            rc = host.MacroMessage(host.Find(args[1]), args[i], 0, args[i + 1]);
                            o.WriteLine("macro {0}: {1}", args[i], rc);
                        }
                        foreach (var message in host.AppTools.InternalMessages)
                            o.WriteLine("internal message {0}: {1}", message.Item1, message.Item3.Replace("\n", " | "));
                        return rc == 0 ? 0 : 1;
                    }
            }
            if (args[0] == "translate" && args.Length >= 6 && args[2] == "store")
                return RunTranslations(host, args);
            Console.Error.WriteLine(Usage);
            return 2;
        }

        /// <summary>The properties command: for each resource of the parsed file the display windows the add-in offers and
        /// the file each shows; for each string its line, column and length in the first display that shows a file, and
        /// the custom properties shown under their prompts (read-only ones marked). An add-in gets only the part whose
        /// component it has.</summary>
        static int RunProperties(Host host, string[] args)
        {
            TextWriter o = host.Out;
            LoadedAddIn addIn = host.Find(args[1]);
            List<string> components = host.ComponentNames(addIn).ToList();
            foreach (CPAIResource resource in host.Parse(addIn, args[2]).Resources)
            {
                o.WriteLine("resource\t{0}\t{1}", resource.Type, resource.ID);
                var displays = components.Contains("ResourceDisplays") ? host.ResourceDisplays(addIn, resource)
                    : new List<Tuple<CPAIResourceDisplay, IPAINetStandardResourceInfo, string>>();
                foreach (var display in displays)
                    o.WriteLine("\tdisplay\t{0}\t{1}", display.Item1.Name, display.Item3 ?? "(no file)");
                IPAINetStandardResourceInfo source = displays.Where(d => d.Item3 != null).Select(d => d.Item2).FirstOrDefault();
                foreach (CPAIToken token in resource.Tokens)
                {
                    o.WriteLine("\t{0}\t{1}", token.GetProperty(enmTokenProperties.tkpTokenStringRef), token.GetProperty(enmTokenProperties.tkpDefaultString));
                    int line = -1, column = -1, length = -1;
                    if (source != null && source.GetTokenTextPosition(token, ref line, ref column, ref length) == 0 && line >= 0)
                        o.WriteLine("\t\tline {0}, column {1}, length {2}", line, column, length);
                    if (components.Contains("CustomProperties"))
                        foreach (var property in host.ShownProperties(addIn, token))
                            o.WriteLine("\t\t{0}: {1}{2}", property.Item1, property.Item2, property.Item3 ? " (read-only)" : "");
                }
                foreach (var display in displays)
                    display.Item2?.Destroy();
            }
            return 0;
        }

        /// <summary>The translations commands: TM connections, lookups (one text, or each string of a strings file,
        /// printed as id, match, source, translation, origin) and storing a translation.</summary>
        static int RunTranslations(Host host, string[] args)
        {
            TextWriter o = host.Out;
            LoadedAddIn addIn = host.Find(args[1]);
            int language = Host.Language(args[3]);
            if (args[2] == "store")
            {
                var properties = args.Skip(6).Where(a => a != "--update").Select(a => a.Split(new[] { '=' }, 2)).Select(a => new System.Collections.Generic.KeyValuePair<string, string>(a[0], a.Length > 1 ? a[1] : ""));
                uint rc = host.TmStore(addIn, language, args[4], args[5], properties, args.Skip(6).Contains("--update") ? 1 : 0);
                o.WriteLine("store: {0}", rc == 0 ? "OK" : "0x" + rc.ToString("X"));
                return rc == 0 ? 0 : 1;
            }
            string mode = args[2].Substring(0, args[2].Length - "-strings".Length);
            var items = Host.ReadProjectStrings(args[4]);
            TranslationType type = mode == "pretranslate" ? TranslationType.AutoTranslate : mode == "concordance" ? TranslationType.Concordance : TranslationType.FuzzyMatch;
            var results = host.TmLookup(addIn, type, language, items.Select(i => i[1]).ToList(), mode == "pretranslate" ? 100 : 50);
            for (int i = 0; i < items.Count; i++)
            {
                foreach (CPAITranslation t in results[i])
                    o.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}", items[i][0], t.Match, t.Source, t.Translation, t.Origin);
            }
            return 0;
        }
    
        /// <summary>The glossary translation commands: the translator is started first and ended last, as the host does.</summary>
        static int RunGlossaryTranslator(Host host, string[] args)
        {
            TextWriter o = host.Out;
            LoadedAddIn addIn = host.Find(args[1]);
            CPAIGlossary glossary = args[0].StartsWith("project") ? null
                : host.AddGlossary(args[2], args[0] != "check" ? 31 : args[3] == "blocked" ? 16 : 8);
            IPAINetGlossaryTranslator translator = host.GlossaryTranslator(addIn);
            try
            {
                switch (args[0])
                {
                    case "glossary-index":
                        {
                            GlossaryState state = host.IndexGlossary(translator, glossary, null);
                            o.WriteLine("index: {0} {1}", state, args[2]);
                            return state == GlossaryState.Indexed ? 0 : 1;
                        }
                    case "glossary-translate":
                        {
                            CPAIProject project = new CPAIProject();
                            translator.GetIndexState(DateTime.Now, glossary, project);
                            CPAITranslations trans = new CPAITranslations(Host.SourceLanguage, Host.Language(args[3]));
                            int rc = translator.TranslateFromGlossary(glossary, project, args[5], int.Parse(args[4]), trans);
                            foreach (CPAITranslation t in trans.Translations)
                                o.WriteLine("{0}\t{1}\t{2}", t.Match, t.Source, t.Translation);
                            return rc == 0 ? 0 : 1;
                        }
                    case "project-index":
                        {
                            CPAIProject project = Host.NewProject(args[2], args[3], true);
                            host.ProjectEvent(addIn, PassoloEvent.PEVT_OPENPROJECT, project);
                            GlossaryState state = host.IndexProject(translator, project, Host.Language(args[4]), Host.ReadProjectStrings(args[5]));
                            host.ProjectEvent(addIn, PassoloEvent.PEVT_CLOSEPROJECT, project);
                            o.WriteLine("index: {0} {1}", state, args[3]);
                            return state == GlossaryState.Indexed ? 0 : 1;
                        }
                    case "project-translate":
                        {
                            CPAIProject project = Host.NewProject(args[2], args[3], true);
                            var strings = Host.ReadProjectStrings(args[5]).ToDictionary(f => f[0]);
                            host.ProjectEvent(addIn, PassoloEvent.PEVT_OPENPROJECT, project);
                            CPAITranslations trans = new CPAITranslations();
                            int rc = translator.TranslateFromProject(project, args[6], int.Parse(args[4]), trans);
                            host.ProjectEvent(addIn, PassoloEvent.PEVT_CLOSEPROJECT, project);
                            foreach (CPAITranslation t in trans.Translations)
                            {
                                string[] item;
                                strings.TryGetValue(t.StringId, out item);
                                o.WriteLine("{0}\t{1}\t{2}\t{3}", t.Match, t.StringId, item?[1], item?[2]);
                            }
                            return rc == 0 ? 0 : 1;
                        }
                    default:
                        {
                            host.IndexGlossary(translator, glossary, null);
                            var errors = host.CheckToken(addIn, Host.NewProject(".", "check", false), Host.Language(args[4]), args[5], args[6]);
                            foreach (string error in errors)
                                o.WriteLine("error: " + error);
                            o.WriteLine("check: {0} error(s)", errors.Count);
                            return 0;
                        }
                }
            }
            finally
            {
                translator.Destroy();
            }
        }
    }
}
