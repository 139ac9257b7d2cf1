using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassHost;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace AlvoTec.Tests
{
    public class AlvoTecTests : IDisposable
    {
        static readonly XNamespace X = "urn:oasis:names:tc:xliff:document:1.2";
        static readonly XNamespace S = "http://sdl.com/FileTypes/SdlXliff/1.0";
        static readonly string Here = Path.GetDirectoryName(new Uri(typeof(AlvoTecTests).Assembly.CodeBase).LocalPath);
        static readonly Host Host = LoadHost();

        static Host LoadHost()
        {
            Host host = new Host { DataFolder = Path.Combine(Path.GetTempPath(), "alvotec-host-" + Guid.NewGuid().ToString("N")) };
            host.Load(Path.Combine(Here, "..", "..", "..", "bin"));
            return host;
        }

        readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "alvotec-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly LoadedAddIn AddIn = Host.Refused.Single(a => a.Name == "AlvoTec");
        readonly ExportImport Component;
        readonly CPAIProject Project = new CPAIProject();

        public AlvoTecTests()
        {
            AddIn.PAIAddIn.DataFolder = Directory.CreateDirectory(Path.Combine(Dir, "addin")).FullName;
            Component = Host.Component<ExportImport>(AddIn);
            Project.SetProperty(ProjectProperties.eLPUName, "Demo");
            Project.SetProperty(ProjectProperties.eProjectName, "Demo");
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }

        // A string as the host holds it: number, source, translation (null = none) and its states.
        static CPAIToken Token(int num, string source, string target, bool locked = false, bool pretranslated = false, int percent = 0, string note = "")
        {
            var t = new CPAIToken();
            t.SetProperty(enmTokenProperties.TokenNum, num);
            t.SetProperty(enmTokenProperties.tpItemID, num.ToString());
            t.SetProperty(enmTokenProperties.TokenStrIdx, 0);
            t.SetProperty(enmTokenProperties.tpsTargetInstanceIdx, 0);
            t.SetProperty(enmTokenProperties.TokenPosition, num);
            t.SetProperty(enmTokenProperties.TokenRefElem, "IDS_" + num);
            t.SetProperty(enmTokenProperties.TokenStr, source);
            t.SetProperty(enmTokenProperties.TokenShortRun, source);
            if (target != null)
                t.SetTargetProperty(enmTokenProperties.TokenShortRun, target);
            t.SetProperty(enmTokenProperties.tpTRText, target ?? source);
            t.SetProperty(enmTokenProperties.TokenIsLocked, locked ? 1 : 0);
            t.SetProperty(enmTokenProperties.tpLocked, locked ? 1 : 0);
            t.SetProperty(enmTokenProperties.TokenIsTranslated, target != null ? 1 : 0);
            t.SetProperty(enmTokenProperties.TokenIsPreTranslated, pretranslated ? 1 : 0);
            t.SetProperty(enmTokenProperties.TokenMatchPercent, percent);
            t.SetProperty(enmTokenProperties.TokenTransComment, "");
            t.SetProperty(enmTokenProperties.TokenComment, note);
            t.SetProperty(enmTokenProperties.TokenTranslationOrigin, "TM");
            t.SetProperty(enmTokenProperties.TokenTranslationOriginType, "");
            return t;
        }

        CPAIStringList List(int id, int lang2, params CPAIToken[] tokens)
        {
            var res = new CPAIResource(null, "STRINGTABLE", "1", 1033);
            foreach (string p in new[] { "ResCfgProtected", "ResIsHidden", "ResIsFromOtherVersion" })
                res.SetProperty((enmDefaultResourceProperties)Enum.Parse(typeof(enmDefaultResourceProperties), p), "0");
            res.SetProperty(enmDefaultResourceProperties.ResNum, 0);
            res.Tokens.AddRange(tokens);
            var list = new CPAIStringList(1033, lang2, tokens.ToList()) { FileOptions = new CPAIFileOptions { Project = Project } };
            list.GetListInfo().ID = id;
            list.SetProperty(StringListProperties.eSLIST_FILENAME, @"c:\src\app.rc");
            list.FileOptions.SetFileProperty(CustFileProperty.eFP_SourceFile, "app.rc");
            list.Resources.Add(res);
            return list;
        }

        int Export(string file, params CPAIStringList[] lists)
        {
            ExportWriterEx writer = Component.GetExportWriterEx();
            writer.Open(file);
            int rc = 0;
            foreach (var list in lists)
                rc |= writer.Write(file, list, new CPAIExportOptions());
            rc |= writer.Close(file);
            writer.Destroy();
            return rc;
        }

        static XElement Unit(XDocument doc, string id) => doc.Descendants(X + "trans-unit").Single(u => (string)u.Attribute("id") == id);
        static string Target(XElement unit) => unit.Element(X + "target").Value;

        [Fact]
        public void EditionCheckKeepsTheAddInFromLoading()
        {
            Assert.DoesNotContain(Host.AddIns, a => a.Name == "AlvoTec");
            Assert.Equal("SDLXLIFF Export/Import", AddIn.Init.Ident);
            Assert.Contains(Host.AppTools.Log, e => e.Value == "Add-in AlvoTec not loaded (Initialize returned 0x80040078)");
        }

        [Fact]
        public void ExportWritesSourceTargetAndStatusPerString()
        {
            string file = Path.Combine(Dir, "app_de.sdlxliff");
            Assert.Equal(0, Export(file, List(5, 1031, Token(12, "Open", "Öffnen"), Token(13, "Close", null, locked: true, note: "menu"),
                Token(14, "Save", "Speichern", pretranslated: true, percent: 85))));

            XDocument doc = XDocument.Load(file);
            XElement xfile = doc.Root.Element(X + "file");
            Assert.Equal("en-US", (string)xfile.Attribute("source-language"));
            Assert.Equal("de-DE", (string)xfile.Attribute("target-language"));
            Dictionary<string, string> info = xfile.Element(X + "header").Element(S + "file-info").Elements(S + "value").ToDictionary(v => (string)v.Attribute("key"), v => v.Value);
            Assert.Equal("5", info["passoloListID"]);
            Assert.Equal("1", info["passoloExportVer"]);
            Assert.Equal(@"Demo\Demo", info["passoloLPU"]);
            Assert.Equal("app.rc (de-DE)", info["passoloTitle"]);

            XElement open = Unit(doc, "5_12");
            Assert.Equal("Open", open.Element(X + "seg-source").Value);
            Assert.Equal("Öffnen", Target(open));
            Assert.Equal("ApprovedTranslation", (string)open.Descendants(S + "seg").Single().Attribute("conf"));
            XElement close = Unit(doc, "5_13");
            Assert.Equal("Close", Target(close));
            Assert.Equal("true", (string)close.Descendants(S + "seg").Single().Attribute("locked"));
            Assert.Contains("C: menu", close.Descendants(S + "cmt").Select(c => (string)c.Attribute("text")));
            XElement save = Unit(doc, "5_14").Descendants(S + "seg").Single();
            Assert.Equal("Draft", (string)save.Attribute("conf"));
            Assert.Equal("85", (string)save.Attribute("percent"));
        }

        [Fact]
        public void ImportTranslatesStatesAndLocksFromTheFile()
        {
            string file = Path.Combine(Dir, "app_de.sdlxliff");
            Export(file, List(5, 1031, Token(12, "Open", null), Token(13, "Close", null), Token(14, "Save", null, locked: true)));
            XDocument doc = XDocument.Load(file, LoadOptions.PreserveWhitespace);
            foreach (var (id, text) in new[] { ("5_12", "Öffnen"), ("5_13", "Schließen"), ("5_14", "Sichern") })
                Unit(doc, id).Element(X + "target").Element(X + "mrk").Value = text;
            Unit(doc, "5_12").Descendants(S + "seg").Single().SetAttributeValue("conf", "Translated");
            Unit(doc, "5_13").Add(new XElement(S + "cmts", new XElement(S + "cmt", new XAttribute("text", "T: check length"), new XAttribute("author", ""), new XAttribute("severity", "Low"))));
            doc.Save(file, SaveOptions.DisableFormatting);

            CPAIToken open = Token(12, "Open", null), close = Token(13, "Close", null), save = Token(14, "Save", null, locked: true);
            var import = new CPAIImport();
            import.Lists.Add(List(5, 1031, open, close, save));
            Assert.Equal(0, Component.Import(file, import));

            Assert.Equal("Öffnen", open.GetProperty(enmTokenProperties.tkpDefaultString, PropSelectionType.PROP_TARGET));
            Assert.Equal(1, open.GetProperty(enmTokenProperties.tpQTPreTranslate));
            Assert.Equal("Schließen", close.GetProperty(enmTokenProperties.tkpDefaultString, PropSelectionType.PROP_TARGET));
            Assert.Equal("check length", close.GetProperty(enmTokenProperties.tpCommentText));
            // locked strings stay as they are unless the settings allow updating them
            Assert.Equal("Save", save.GetProperty(enmTokenProperties.tkpDefaultString, PropSelectionType.PROP_TARGET));
        }

        [Fact]
        public void ImportSkipsListsNotInTheProjectOrSelectionAndRefusesOtherVersions()
        {
            string file = Path.Combine(Dir, "app_de.sdlxliff");
            Export(file, List(5, 1031, Token(12, "Open", "Öffnen")));
            CPAIToken open = Token(12, "Open", null);
            var import = new CPAIImport();
            import.Lists.Add(List(6, 1031, open));
            Assert.Equal(0, Component.Import(file, import));
            Assert.Contains(Host.AppTools.Log, e => e.Value == "string list 00000005 cannot be imported");
            import.Lists.Add(List(5, 1031, open));
            Assert.Equal(0, Component.Import(file + "\n6", import));
            Assert.Equal("Open", open.GetProperty(enmTokenProperties.tkpDefaultString, PropSelectionType.PROP_TARGET));

            string foreign = Path.Combine(Dir, "foreign.sdlxliff");
            File.WriteAllText(foreign, File.ReadAllText(file).Replace("passoloExportVer\">1<", "passoloExportVer\">2<"));
            Assert.Equal(unchecked((int)0x8004012C), Component.Import(foreign, import));
            Assert.Contains(Host.AppTools.Log, e => e.Value == "invalid SDLXLIFF file: incorrect version");
        }

        [Fact]
        public void ListsWrittenToOneFileAreMergedAndMustShareLanguages()
        {
            string file = Path.Combine(Dir, "all_de.sdlxliff");
            Assert.Equal(0, Export(file, List(5, 1031, Token(12, "Open", null)), List(6, 1031, Token(20, "Help", null))));
            XDocument doc = XDocument.Load(file);
            Assert.Equal(new[] { "5", "6" }, doc.Descendants(S + "file-info").Elements(S + "value").Where(v => (string)v.Attribute("key") == "passoloListID").Select(v => v.Value));
            Assert.Equal(new[] { "all_de.sdlxliff" }, Directory.GetFiles(Dir).Select(Path.GetFileName));

            Assert.Equal(1, Export(Path.Combine(Dir, "mixed.sdlxliff"), List(5, 1031, Token(12, "Open", null)), List(6, 1036, Token(20, "Help", null))));
        }

        [Fact]
        public void GroupShareAutomationDataFiltersTheStringsAndTheServerToolReadsTheFile()
        {
            Project.SetProperty("GARLETOR_GroupShare_AutoData", "project_name=Demo\nfiltered_strings=1");
            string file = Path.Combine(Dir, "app_de.sdlxliff");
            Export(file, List(7, 1031, Token(12, "Open", "Öffnen"), Token(13, "Close", null)));

            XDocument doc = XDocument.Load(file);
            Assert.Equal(new[] { "7_13" }, doc.Descendants(X + "trans-unit").Select(u => (string)u.Attribute("id")));
            Type tool = Assembly.LoadFrom(Path.Combine(Here, "..", "..", "..", "bin", "DnGroupShareExportTool.dll")).GetType("DnGroupShareExportTool.GroupShareExportTool");
            dynamic info = tool.GetMethod("GetExportedFilesInfo").Invoke(null, new object[] { new List<CPAIExportTargetFile> { new CPAIExportTargetFile { Path = file } } });
            Assert.Equal("en-US", (string)info.SrcLang);
            Assert.Equal("de-DE", (string)info.TrgLang[0]);
            object instance = Activator.CreateInstance(tool, true);
            Assert.Equal("7", tool.GetMethod("GetExportedFileListIDs", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(instance, new object[] { file }));
        }

        [Fact]
        public void SetupSavesTheChosenFilterAndImportOptions()
        {
            int rc = -1;
            Exception layout = null;
            var thread = new Thread(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "SetupForm");
                    if (form == null)
                        return;
                    timer.Stop();
                    layout = Record.Exception(() => Layout.Check(form));
                    ((ComboBox)form.Controls.Find("CBFilterTranslation", false)[0]).SelectedIndex = 2;
                    ((CheckBox)form.Controls.Find("CKUpdLocked", false)[0]).Checked = true;
                    form.BeginInvoke((Action)(() => ((Button)form.Controls.Find("okButton", false)[0]).PerformClick()));
                };
                timer.Start();
                rc = Host.Setup(AddIn);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(20000));

            Assert.Null(layout);
            Assert.Equal(0, rc);
            XDocument settings = XDocument.Load(Path.Combine(AddIn.PAIAddIn.DataFolder, "XLIFFSettings.xml"));
            Func<string, string> option = name => (string)settings.Root.Elements("Option").Single(o => (string)o.Attribute("name") == name).Attribute("value");
            Assert.Equal("2", option("FilterTranslated"));
            Assert.Equal("1", option("UpdateLockedStrings"));
            Assert.Equal("1", option("Exp100MatchAsConfirmed"));
        }
    }
}
