using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassHost;
using Xunit;

namespace PeldeZo.Tests
{
    public class PeldeZoTests
    {
        static readonly Host Host = LoadHost();
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        static Host LoadHost()
        {
            Host host = new Host { DataFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) };
            host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin"));
            return host;
        }

        public PeldeZoTests()
        {
            // A fresh project for each test: no stored settings.
            Host.Project.Folder = _dir;
        }

        LoadedAddIn AddIn => Host.Find("PeldeZo");

        string Write(string name, string text, Encoding encoding = null)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, text, encoding ?? new UTF8Encoding(false));
            return path;
        }

        static string Id(CPAIToken token) => (string)token.GetProperty(enmTokenProperties.tkpTokenStringRef);
        static string Text(CPAIToken token) => (string)token.GetProperty(enmTokenProperties.tkpDefaultString);

        static Dictionary<string, CPAIToken> Tokens(CPAICustomFile file) =>
            file.Resources.SelectMany(r => r.Tokens).ToDictionary(Id);

        /// <summary>Acts on the next modal dialog once it shows.</summary>
        static void OnDialog(Action<Form> act)
        {
            EventHandler idle = null;
            idle = (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
                if (form == null) return;
                Application.Idle -= idle;
                act(form);
            };
            Application.Idle += idle;
        }

        const string Json = "{\n  // greeting\n  \"hello\": \"Hello\",\n  \"menu\": {\n    \"open\": \"Open file\",\n    \"items\": [\"One\", \"Two\"]\n  }\n}\n";

        [Fact]
        public void Parse_Json_EachValueIsAStringUnderItsKeyPath()
        {
            CPAICustomFile file = Host.Parse(AddIn, Write("app.json", Json));

            Assert.Equal(new[] { "strings", "menu\\strings", "menu\\items\\strings" }, file.Resources.Select(r => r.ID));
            Assert.Equal(new[] { "hello", "open", "items.1", "items.2" }, file.Resources.SelectMany(r => r.Tokens).Select(Id));
            CPAIToken hello = Tokens(file)["hello"];
            Assert.Equal("Hello", Text(hello));
            Assert.Equal(" greeting", hello.GetProperty(enmTokenProperties.Comment));
        }

        [Fact]
        public void Generate_Json_WritesTranslationsInTheSourceEncoding()
        {
            string source = Write("app.json", Json, Encoding.Unicode);
            string target = Path.Combine(_dir, "de-DE", "app.json");

            Host.Generate(AddIn, source, target, 1031, new Dictionary<string, string> { { "hello", "Hallo" }, { "Open file", "Datei öffnen" } });

            byte[] bytes = File.ReadAllBytes(target);
            Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes.Take(2));
            string text = Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2);
            Assert.Contains("\"hello\": \"Hallo\"", text);
            Assert.Contains("\"open\": \"Datei öffnen\"", text);
            Assert.Contains("\"Two\"", text);
        }

        const string Resjson = "{\n    // window strings\n    \"greeting\" : \"Hello \\\"you\\\"\",\n    \"_greeting.comment\" : \"Shown at start\",\n"
            + "    \"files\" : \"{'one': '{0} file', 'other': '{0} files'}\",\n    \"path\": \"a/b\"\n}\n";

        [Fact]
        public void Parse_Resjson_CommentsBecomeNotesAndPluralsOneStringPerForm()
        {
            Dictionary<string, CPAIToken> tokens = Tokens(Host.Parse(AddIn, Write("app.resjson", Resjson)));

            Assert.Equal(new[] { "greeting", "files.zero", "files.one", "files.two", "files.few", "files.many", "files.other", "path" }, tokens.Keys);
            Assert.Equal("Hello \"you\"", Text(tokens["greeting"]));
            Assert.Equal("Shown at start", tokens["greeting"].GetProperty(enmTokenProperties.Comment));
            Assert.Equal("{0} files", Text(tokens["files.other"]));
            Assert.Equal("", Text(tokens["files.few"]));
        }

        [Fact]
        public void Generate_Resjson_SplicesTranslationsIntoTheSourceLayout()
        {
            string target = Path.Combine(_dir, "de", "app.resjson");

            Host.Generate(AddIn, Write("app.resjson", Resjson), target, 1031, new Dictionary<string, string>
                { { "greeting", "Hallo \"du\"" }, { "files.one", "{0} Datei" }, { "files.other", "{0} Dateien" } });

            Assert.Equal(Resjson.Replace("Hello \\\"you\\\"", "Hallo \\\"du\\\"")
                .Replace("{'one': '{0} file', 'other': '{0} files'}", "{'one': '{0} Datei','other': '{0} Dateien'}"),
                File.ReadAllText(target).Replace("\r\n", "\n"));
        }

        const string Arb = "{\n  \"@@locale\": \"en\",\n  \"title\": \"My app\",\n  \"@title\": {\n    \"description\": \"The title\"\n  },\n"
            + "  \"count\": \"{'= 1': 'One item', 'other': '{n} items'}\"\n}\n";

        [Fact]
        public void Generate_Arb_WritesTheTargetLanguagesPluralFormsAndLocale()
        {
            string source = Write("app.arb", Arb);
            Dictionary<string, CPAIToken> tokens = Tokens(Host.Parse(AddIn, source));
            Assert.Equal("One item", Text(tokens["count.one"]));
            Assert.Equal("The title", tokens["title"].GetProperty(enmTokenProperties.Comment));
            string target = Path.Combine(_dir, "ru", "app.arb");

            Host.Generate(AddIn, source, target, 1049, new Dictionary<string, string>
                { { "title", "Приложение" }, { "count.one", "{n} элемент" }, { "count.few", "{n} элемента" }, { "count.many", "{n} элементов" }, { "count.other", "{n} элемента" } });

            Assert.Equal(Arb.Replace("\"en\"", "\"ru_RU\"").Replace("My app", "Приложение").Replace("{'= 1': 'One item', 'other': '{n} items'}",
                "{'one': '{n} элемент','few': '{n} элемента','many': '{n} элементов','other': '{n} элемента'}"),
                File.ReadAllText(target).Replace("\r\n", "\n"));
        }

        [Fact]
        public void Generate_Arb_KeepsTheLinesAroundTheObject()
        {
            string arb = "// Generated file\n" + Arb + "// end\n";
            string target = Path.Combine(_dir, "de", "app.arb");

            Host.Generate(AddIn, Write("app.arb", arb), target, 1031, new Dictionary<string, string> { { "title", "Titel" } });

            Assert.Equal(arb.Replace("\"en\"", "\"de_DE\"").Replace("My app", "Titel").Replace("'= 1': 'One item', ", "'one': 'One item',"),
                File.ReadAllText(target).Replace("\r\n", "\n"));
        }

        [Fact]
        public void Parse_InvalidOrUnknownFiles_AreReported()
        {
            HostException e = Assert.Throws<HostException>(() => Host.Parse(AddIn, Write("bad.json", "{ \"a\": \"x\" \"b\": }")));
            Assert.Contains("0x80040136", e.Message);
            Assert.Contains("has not been parsed because of errors", e.Message);
            Assert.Contains(Host.AppTools.Log, l => l.Key == ATLogType.Error && l.Value.Contains("The JSON file is invalid"));

            e = Assert.Throws<HostException>(() => Host.Parse(AddIn, Write("bad.resjson", "{ \"a\": \"x\" ")));
            Assert.Contains("0x80040136", e.Message);
            Assert.Throws<HostException>(() => Host.Parse(AddIn, Write("empty.arb", "  \n")));

            e = Assert.Throws<HostException>(() => Host.Parse(AddIn, Write("app.txt", Json)));
            Assert.Contains("0x800400AC", e.Message);
        }

        [Fact]
        public void Setup_SavesTheProjectSettingsThatParsingReads()
        {
            OnDialog(form =>
            {
                Assert.Equal("Settings of project PassHost", form.Controls["lblSelectedProject"].Text);
                ((CheckBox)form.Controls["cbResjsonComments"]).Checked = true;
                ((CheckBox)form.Controls["cbDiscardComments"]).Checked = true;
                ((Button)form.Controls["btnOk"]).PerformClick();
            });

            Assert.Equal(0, Host.Setup(AddIn));

            string settings = File.ReadAllText(Path.Combine(_dir, "PeldeZo", "ProjectSettings.xml"));
            Assert.Contains("<RESJSONComments>true</RESJSONComments>", settings);
            Assert.Contains("<DiscardComments>true</DiscardComments>", settings);
            Dictionary<string, CPAIToken> tokens = Tokens(Host.Parse(AddIn, Write("c.json", "{ \"hello\": \"Hello\", \"_hello.comment\": \"Greeting\" }")));
            Assert.Equal(new[] { "hello" }, tokens.Keys);
            Assert.Equal("Greeting", tokens["hello"].GetProperty(enmTokenProperties.Comment));
            string target = Path.Combine(_dir, "de", "app.resjson");
            Host.Generate(AddIn, Write("app.resjson", Resjson), target, 1031, new Dictionary<string, string> { { "greeting", "Hallo" } });
            string text = File.ReadAllText(target);
            Assert.DoesNotContain("window strings", text);
            Assert.DoesNotContain("_greeting.comment", text);
            Assert.Contains("\"greeting\": \"Hallo\"", text);
        }

        [Fact]
        public void FileOptions_DropUntranslatedEntriesAndMetadata()
        {
            OnDialog(form =>
            {
                ((CheckBox)form.Controls["cbWriteOnlyTranslated"]).Checked = true;
                ((CheckBox)form.Controls["cbDiscardMetadata"]).Checked = true;
                ((Button)form.Controls["btnOk"]).PerformClick();
            });
            string json = Write("app.json", Json);
            Assert.Equal(0, Host.EditFileOptions(AddIn, json, 1));
            CPAIFileOptions options = PassHost.Host.ReadFileOptions(json)[0];
            Assert.Equal(1, options.GetProperty("WriteOnlyTranslated"));
            Assert.Equal(0, options.GetProperty("ActivateSegmentation"));
            string target = Path.Combine(_dir, "de", "app.json");

            Host.Generate(AddIn, json, target, 1031, new Dictionary<string, string> { { "hello", "Hallo" } });

            Assert.Equal("{\n  \"hello\": \"Hallo\"\n}\n", File.ReadAllText(target).Replace("\r\n", "\n"));
            string arbSource = Write("app.arb", Arb);
            File.Copy(json + ".options", arbSource + ".options");
            target = Path.Combine(_dir, "de", "app.arb");
            Host.Generate(AddIn, arbSource, target, 1031, new Dictionary<string, string> { { "title", "Titel" } });
            string arb = File.ReadAllText(target);
            Assert.DoesNotContain("@title", arb);
            Assert.Contains("\"title\": \"Titel\"", arb);
        }

        [Fact]
        public void TargetPathRules_OnePerFileTypeInALanguageFolder()
        {
            CPAICustomParserData data;
            List<string[]> rules = Host.TargetPathRules(AddIn, out data);

            Assert.Equal("json;resjson;arb", data.FileExt);
            Assert.Equal(new[] { "<SrcDir>\\|\\<LangRgnCode>|\\<SrcTitle>.json", "<SrcDir>\\|\\<LangRgnCode>|\\<SrcTitle>.resjson",
                "<SrcDir>\\|\\<LangRgnCode>|\\<SrcTitle>.arb" }, rules.Select(r => r[2]));
            Assert.All(rules, r => Assert.False(string.IsNullOrEmpty(r[0])));
            Assert.Equal(Path.Combine(_dir, "de-DE", "app.json"), Host.TargetPath(AddIn, Write("app.json", Json), 1031));
            Assert.Equal(Path.Combine(_dir, "de-DE", "app.arb"), Host.TargetPath(AddIn, Write("app.arb", Arb), 1031));
        }

        [Fact]
        public void Properties_ArbDescriptionShownUnderItsPromptPositionsHiddenAndPlacedInTheSourceDisplay()
        {
            CPAIResource resource = Host.Parse(AddIn, Write("app.arb", Arb)).Resources.Single();
            CPAIToken title = resource.Tokens.Single(t => Id(t) == "title");

            List<Tuple<string, object, bool>> shown = Host.ShownProperties(AddIn, title);
            var display = Host.ResourceDisplays(AddIn, resource).Single();

            Assert.Equal(new[] { Tuple.Create("description", (object)"The title", true) }, shown);
            Assert.Equal(Arb, File.ReadAllText(display.Item3));
            int line = -1, col = -1, len = -1;
            display.Item2.GetTokenTextPosition(title, ref line, ref col, ref len);
            Assert.Equal("\"My app\"", Arb.Split('\n')[line].Substring(col, len + 2));
        }
    }
}
