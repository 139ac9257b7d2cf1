using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassHost;
using Xunit;

namespace DnDotNet.Tests
{
    public class DnDotNetTests
    {
        static readonly Host Host = LoadHost();
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        static Host LoadHost()
        {
            Host host = new Host();
            host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin"));
            return host;
        }

        LoadedAddIn Parser => Host.Find("DnDotNet");

        string Data(string name)
        {
            string path = Path.Combine(_dir, name);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name), path);
            return path;
        }

        string Resources(string name, params string[] pairs)
        {
            string path = Path.Combine(_dir, name);
            using (ResourceWriter writer = new ResourceWriter(path))
            {
                for (int i = 0; i < pairs.Length; i += 2)
                    writer.AddResource(pairs[i], pairs[i + 1]);
            }
            return path;
        }

        static string Text(CPAIToken token) => token.GetProperty(enmTokenProperties.tkpDefaultString) as string;
        static string Id(CPAIToken token) => token.GetProperty(enmTokenProperties.tkpTokenStringRef) as string;

        [Fact]
        public void Parse_Resx_ImportsStringTableWithComments()
        {
            Data("Strings.resx");
            Directory.SetCurrentDirectory(_dir);
            // A relative path, as a user gives it: the host hands the parser the full path.
            CPAICustomFile file = Host.Parse(Parser, "Strings.resx");

            CPAIResource table = file.Resources.Single();
            Assert.Equal("StringTable.NET", table.Type);
            Assert.Equal(new[] { "Hello", "Open" }, table.Tokens.Select(Id));
            Assert.Equal(new[] { "Hello {0}", "&Open" }, table.Tokens.Select(Text));
            Assert.Equal("greeting", table.Tokens[0].GetProperty(enmTokenProperties.Comment));
        }

        [Fact]
        public void Parse_Resources_ImportsStrings()
        {
            CPAICustomFile file = Host.Parse(Parser, Resources("Texts.resources", "Title", "Main window", "Quit", "E&xit"));

            Assert.Equal(new[] { "Main window", "E&xit" }, file.Resources.Single().Tokens.Select(Text).OrderByDescending(t => t.Length));
        }

        [Fact]
        public void Generate_Resx_WritesTranslations()
        {
            string target = Path.Combine(_dir, "de", "Strings.de.resx");
            Host.Generate(Parser, Data("Strings.resx"), target, 1031, new Dictionary<string, string> { { "Hello {0}", "Hallo {0}" }, { "&Open", "Ö&ffnen" } });

            using (ResXResourceReader reader = new ResXResourceReader(target))
            {
                Dictionary<string, object> values = reader.Cast<System.Collections.DictionaryEntry>().ToDictionary(e => (string)e.Key, e => e.Value);
                Assert.Equal("Hallo {0}", values["Hello"]);
                Assert.Equal("Ö&ffnen", values["Open"]);
            }
        }

        [Fact]
        public void Generate_Resx_KeepsAValueOfTheShortTypeFormWithAnAssemblyAlias()
        {
            // The short form Visual Studio writes is not resolved on reading: the value is written back as it was read.
            string source = Data("Strings.resx");
            File.WriteAllText(source, File.ReadAllText(source).Replace("</root>", "<assembly alias=\"System.Drawing\" name=\"System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a\" />"
                + "<data name=\"Where\" type=\"System.Drawing.Point, System.Drawing\"><value>12, 34</value></data></root>"));
            string target = Path.Combine(_dir, "de", "Strings.de.resx");
            Host.Generate(Parser, source, target, 1031, new Dictionary<string, string>());

            using (ResXResourceReader reader = new ResXResourceReader(target))
                Assert.Equal("{X=12,Y=34}", reader.Cast<System.Collections.DictionaryEntry>().Single(e => (string)e.Key == "Where").Value.ToString());
        }

        [Fact]
        public void Generate_FormResx_WritesTranslatedTextsAndKeepsTheLayout()
        {
            string target = Path.Combine(_dir, "de", "Form1.de.resx");
            Host.Generate(Parser, Data("Form1.resx"), target, 1031, new Dictionary<string, string> { { "&OK", "&Übernehmen" }, { "Settings", "Einstellungen" } });

            using (ResXResourceReader reader = new ResXResourceReader(target))
            {
                Dictionary<string, object> values = reader.Cast<System.Collections.DictionaryEntry>().ToDictionary(e => (string)e.Key, e => e.Value);
                Assert.Equal("&Übernehmen", values["button1.Text"]);
                Assert.Equal("Einstellungen", values["$this.Text"]);
                Assert.Equal(new System.Drawing.Size(75, 23), values["button1.Size"]);
            }
        }

        [Fact]
        public void Generate_Resources_WritesTranslationsThroughTheTargetBuilder()
        {
            string target = Path.Combine(_dir, "de", "Texts.de.resources");
            Host.Generate(Parser, Resources("Texts.resources", "Title", "Main window", "Quit", "E&xit"), target, 1031,
                new Dictionary<string, string> { { "Main window", "Hauptfenster" }, { "E&xit", "&Beenden" } });

            using (ResourceReader reader = new ResourceReader(target))
            {
                Dictionary<string, object> values = reader.Cast<System.Collections.DictionaryEntry>().ToDictionary(e => (string)e.Key, e => e.Value);
                Assert.Equal("Hauptfenster", values["Title"]);
                Assert.Equal("&Beenden", values["Quit"]);
            }
        }

        [Fact]
        public void Parse_Assembly_StopsAtThePresentationFrameworkLoad()
        {
            // 016's PrepareFramework loads PresentationFramework (WPF) for every assembly; Mono has none.
            string dll = Path.Combine(_dir, "DotNetSetup.dll");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin", "DotNetSetup.dll"), dll);

            HostException e = Assert.Throws<HostException>(() => Host.Parse(Parser, dll));
            Assert.Contains("PresentationFramework", e.Message);
        }

        [Fact]
        public void TargetPathRules_AndQueryTargetPath()
        {
            CPAICustomParserData data;
            List<string[]> rules = Host.TargetPathRules(Parser, out data);
            Assert.Equal(4, rules.Count);
            Assert.Equal("resx;resw;resources;dll;exe", data.FileExt);

            string result = null;
            Assert.Equal(0, Host.Component<Pass.AddIn.Framework.Parser>(Parser).QueryTargetPath(rules[2][2], _dir, Path.Combine(_dir, "Form1.en.resx"), 1036, ref result));
            Assert.Equal("Form1.fr-FR.resx", result);
            Assert.Equal(0, Host.Component<Pass.AddIn.Framework.Parser>(Parser).QueryTargetPath(rules[2][2], _dir, Path.Combine(_dir, "My.Form.resx"), 1031, ref result));
            Assert.Equal("My.Form.de-DE.resx", result);
        }

        [Fact]
        public void Tagging_RoundTrip()
        {
            string tagged = Host.Tag(Parser, "&Open&nbsp;file\tCtrl+O", enmTagReasons.InAScriptingContext, enmTagMode.fullcontextmode);
            Assert.NotEqual("&Open\u00A0file\tCtrl+O", tagged);
            Assert.Equal("&Open&nbsp;file\tCtrl+O", Host.Untag(Parser, tagged, enmTagReasons.InAScriptingContext, enmTagMode.fullcontextmode));
            // A shortcut alone is tagged with no tab before it and comes back without one.
            Assert.Equal("Ctrl+S", Host.Untag(Parser, Host.Tag(Parser, "Ctrl+S", enmTagReasons.InAScriptingContext, enmTagMode.fullcontextmode), enmTagReasons.InAScriptingContext, enmTagMode.fullcontextmode));
            // Outside a scripting context, full-context mode leaves the string as it is.
            Assert.Equal("a\tb", Host.Tag(Parser, "a\tb", enmTagReasons.TAGFORPREVIEW, enmTagMode.fullcontextmode));
        }
    
        [Fact]
        public void Check_StringTable_PlaceholdersAndMnemonics()
        {
            CPAIResource table = Host.Parse(Parser, Data("Strings.resx")).Resources.Single();
            table.Tokens[0].SetTargetProperty(enmTokenProperties.tkpDefaultString, "Hallo {1}");
            table.Tokens[1].SetTargetProperty(enmTokenProperties.tkpDefaultString, "Oeffnen");
            CPAITokenCheck checker = new CPAITokenCheck();
            checker.Options.Add(1048576);
            checker.Options.Add(16777218);

            Host.Component<TokenCheck>(Parser).BeginCheckTokens(table, checker);

            Assert.Equal(2, checker.StandardChecked.Count);
            Assert.Equal(new[] { "Hello", "Open" }, checker.Errors.Select(e => Id(e.Key)));
            Assert.Contains("placeholder", checker.Errors[0].Value, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void CheckTokens_TargetListOfAResx_FlagsTheLostPlaceholderAndMnemonic()
        {
            var errors = Host.CheckTokens(Parser, Data("Checks.resx"), 1031,
                new Dictionary<string, string> { { "Greeting", "Hallo" }, { "Open", "Oeffnen" }, { "Save", "&Speichern {0}" } });

            Assert.Equal(new[] { "Greeting", "Open" }, errors.Select(e => Id(e.Key)));
            Assert.Contains("formatstring", errors[0].Value);
            Assert.Contains("mnemonics", errors[1].Value);
        }

        [Fact]
        public void Check_OptionsOff_ReportsNothing()
        {
            CPAIResource table = Host.Parse(Parser, Data("Strings.resx")).Resources.Single();
            table.Tokens[0].SetTargetProperty(enmTokenProperties.tkpDefaultString, "Hallo {1}");
            CPAITokenCheck checker = new CPAITokenCheck();

            Host.Component<TokenCheck>(Parser).BeginCheckTokens(table, checker);

            Assert.Empty(checker.Errors);
        }

        [Fact]
        public void Editor_OnAParsedForm_StopsAtTheDesignSurfacesSetParent()
        {
            CPAICustomFile file = Host.Parse(Parser, Data("Form1.resx"));
            CPAIResource form = file.Resources.Single();
            Assert.Equal("Dialog.NET", form.Type);
            Assert.Equal(new[] { "Settings", "&OK" }, form.Tokens.Select(Text));

            // The panel becomes the editor's child, then 039's surface parents its view with user32 SetParent (Windows only).
            CPAIResourceEditor editor = null;
            Exception e = Assert.ThrowsAny<Exception>(() => Host.OpenEditor(Parser, form, PropSelectionType.PST_TRANSLATION, out editor));
            Assert.Contains("SetParent", e.Message);
        }

        [Fact]
        public void Report_WrittenPerParsedFile_WhenTheProjectEnablesIt()
        {
            string settings = Host.Project.GetResFile(Parser.PAIAddIn, "ProjectSettings.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(settings));
            File.WriteAllText(settings, "<ProjectSettings version=\"1\"><Logging><Option name=\"EnableDiagnosticReport\" value=\"true\" /></Logging></ProjectSettings>");
            try
            {
                string form = Data("Form1.resx");
                Host.Parse(Parser, form);

                string report = File.ReadAllText(form + ".log.htm");
                Assert.Contains("Root class type is", report);
                Assert.Contains("Winform ResourceReader Schemes", report);
            }
            finally
            {
                File.Delete(settings);
            }
        }

        [Fact]
        public void CustomProperties_PerControlProperty()
        {
            Host.Parse(Parser, Data("Form1.resx"));
            CPAIPropertyDefinitions definitions = new CPAIPropertyDefinitions();
            definitions.CustomProperties.SetProperty(1, typeof(System.Windows.Forms.Button).AssemblyQualifiedName);

            Host.Component<CustomProperties>(Parser).GetPropertyDefinitions(new object[] { "1", "2", "Text", "RightToLeft" }, definitions);

            Assert.Equal("Type", definitions.Prompts[0]);
            Assert.Equal((int)PropertyFlagsDefinitions.READONLY, definitions.Flags[0]);
            Assert.Equal((int)PropertyFlagsDefinitions.HIDDEN, definitions.Flags[1]);
            Assert.Equal("", definitions.Prompts[1]);
            Assert.Equal(PropertyTypeDefinitions.STRINGSTRINGTABLE, definitions.Types[2]);
            Assert.Equal(PropertyTypeDefinitions.COMBOBOX, definitions.Types[3]);
            Assert.Contains(definitions.Choices[3], c => c.Key == "Yes" && c.Value == (int)System.Windows.Forms.RightToLeft.Yes);
        }

        [Fact]
        public void Parse_SilverlightAssembly_GoesTo018_WhoseResolverNeedsTheSilverlightInstall()
        {
            string dll = Path.Combine(_dir, "SlApp.dll");
            Mono.Cecil.AssemblyDefinition ad = Mono.Cecil.AssemblyDefinition.CreateAssembly(new Mono.Cecil.AssemblyNameDefinition("SlApp", new Version(1, 0, 0, 0)), "SlApp.dll", Mono.Cecil.ModuleKind.Dll);
            ad.MainModule.AssemblyReferences.Add(new Mono.Cecil.AssemblyNameReference("System.Windows", new Version(2, 0, 5, 0)));
            ad.MainModule.Resources.Add(new Mono.Cecil.EmbeddedResource("SlApp.g.resources", Mono.Cecil.ManifestResourceAttributes.Public, File.ReadAllBytes(Resources("g.resources", "x", "y"))));
            ad.Write(dll);

            // 018's SilverlightAssemblyResolver reads the Silverlight folder from HKCR (CLSID of the runtime's server).
            HostException e = Assert.Throws<HostException>(() => Host.Parse(Parser, dll));
            Assert.Contains("SilverlightAssemblyResolver", e.Message);
        }

        [Fact]
        public void Check_Form_TranslationTooLongForTheButton()
        {
            CPAIResource form = Host.Parse(Parser, Data("Form1.resx")).Resources.Single();
            form.IsTargetList = true;
            form.Tokens[1].SetTargetProperty(enmTokenProperties.tkpDefaultString, "&OK - a translation far too long for a button of 75 pixels");
            CPAITokenCheck checker = new CPAITokenCheck();
            checker.Options.Add((int)enmCheckOptions.CKOP_CHECK_CONTROL_SIZE);

            Host.Component<TokenCheck>(Parser).BeginCheckTokens(form, checker);

            Assert.Equal(new[] { "button1" }, checker.Errors.Select(e => Id(e.Key)));
            Assert.Contains("Text too large to fit", checker.Errors[0].Value);

            // A text that fits goes on to the draw through gdi32/user32 (Windows only), which hands the form's HDC back.
            form.Tokens[1].SetTargetProperty(enmTokenProperties.tkpDefaultString, "&Ja");
            Assert.Throws<EntryPointNotFoundException>(() => Host.Component<TokenCheck>(Parser).BeginCheckTokens(form, checker));
        }
    }
}
