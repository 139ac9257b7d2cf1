using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassHost;
using Xunit;

namespace BelviVel.Tests
{
    /// <summary>The Android parser add-in as PassHost loads it. The .apk test needs what java-setup.sh provides
    /// (Java registered, bin/apktool.jar) and Debian's apktool, aapt and JDK tools.</summary>
    public class BelviVelTests
    {
        static readonly Host Host = LoadHost();
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        static Host LoadHost()
        {
            Host host = new Host { DataFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) };
            host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin"));
            return host;
        }

        public BelviVelTests()
        {
            // A fresh project for each test: no stored settings.
            Host.Project.Folder = _dir;
        }

        LoadedAddIn AddIn => Host.Find("BelviVel");

        const string Strings = @"<?xml version=""1.0"" encoding=""utf-8""?>
<resources>
    <!-- Title of the app -->
    <string name=""app_name"">Hello</string>
    <string name=""quote"">Don\'t \""panic\""</string>
    <string name=""build"" translatable=""false"">42</string>
    <string-array name=""planets"">
        <item>Mercury</item>
        <item>Venus</item>
    </string-array>
    <plurals name=""songs"">
        <item quantity=""one"">%d song</item>
        <item quantity=""other"">%d songs</item>
    </plurals>
</resources>
";

        string Write(string name, string text)
        {
            string path = Path.Combine(_dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text, new UTF8Encoding(false));
            return path;
        }

        static string Id(CPAIToken token) => (string)token.GetProperty(enmTokenProperties.tkpTokenStringRef);
        static string Text(CPAIToken token) => (string)token.GetProperty(enmTokenProperties.tkpDefaultString);

        static string Run(string program, string arguments, string folder)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = folder
            };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, program + " " + arguments + ": " + error);
                return output;
            }
        }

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

        static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        [Fact]
        public void Parse_StringsXml_StringsArrayItemsAndPluralFormsAreStrings()
        {
            CPAICustomFile file = Host.Parse(AddIn, Write("res/values/strings.xml", Strings));

            CPAIResource resource = file.Resources.Single();
            Assert.Equal("Strings", resource.ID);
            Assert.Equal(new[] { "app_name", "quote", "build", "planets", "planets", "songs.zero", "songs.one", "songs.two", "songs.few", "songs.many", "songs.other" },
                resource.Tokens.Select(Id));
            Assert.Equal(new[] { "Hello", "Don't \"panic\"", "42", "Mercury", "Venus", "", "%d song", "", "", "", "%d songs" }, resource.Tokens.Select(Text));
            Assert.Equal(" Title of the app ", resource.Tokens[0].GetProperty(enmTokenProperties.UserComment));
            Assert.Equal((int)enmTrueFalse.EnmFalse, resource.Tokens[2].GetProperty(enmTokenProperties.Translatable));
            Assert.Equal(4, resource.Tokens[0].GetProperty("Line"));
        }

        [Theory]
        [InlineData("res/values/strings.xml", "de-DE", "res/values-de-rDE/strings.xml")]
        [InlineData("texts/strings.xml", "fr-FR", "texts/values-fr-rFR/strings.xml")]
        public void TargetPath_IsTheLanguageFolderBesideValues(string source, string language, string target)
        {
            string path = Host.TargetPath(AddIn, Write(source, Strings), Host.Language(language));

            Assert.Equal(Path.Combine(_dir, target), path);
        }

        [Fact]
        public void Generate_StringsXml_WritesTranslationsEscapedIntoTheLanguageFolder()
        {
            string source = Write("res/values/strings.xml", Strings);
            string target = Host.TargetPath(AddIn, source, 1031);

            Host.Generate(AddIn, source, target, 1031, new Dictionary<string, string>
            {
                { "app_name", "L'appli" }, { "quote", "Keine \"Panik\"" }, { "build", "43" }, { "Mercury", "Merkur" }, { "songs.one", "%d Lied" }, { "songs.other", "%d Lieder" }
            });

            XElement root = XElement.Load(Path.Combine(_dir, "res", "values-de-rDE", "strings.xml"));
            Dictionary<string, string> strings = root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
            Assert.Equal("L\\'appli", strings["app_name"]);
            Assert.Equal("Keine \\\"Panik\\\"", strings["quote"]);
            Assert.Equal("42", strings["build"]);
            Assert.Equal(new[] { "Merkur", "Venus" }, root.Element("string-array").Elements("item").Select(e => e.Value));
            Assert.Equal(new[] { "%d Lied", "%d Lieder" }, root.Element("plurals").Elements("item").Select(e => e.Value));
        }

        [Fact]
        public void Generate_Plurals_TargetGetsEachFormOfItsLanguage()
        {
            string source = Write("res/values/strings.xml", Strings);

            Host.Generate(AddIn, source, Path.Combine(_dir, "pl.xml"), Host.Language("pl-PL"), new Dictionary<string, string>
            {
                { "songs.one", "%d piosenka" }, { "songs.few", "%d piosenki" }, { "songs.many", "%d piosenek" }, { "songs.other", "%d utworu" }
            });

            Dictionary<string, string> forms = XElement.Load(Path.Combine(_dir, "pl.xml")).Element("plurals").Elements("item")
                .ToDictionary(e => (string)e.Attribute("quantity"), e => e.Value);
            Assert.Equal(new Dictionary<string, string> { { "one", "%d piosenka" }, { "few", "%d piosenki" }, { "many", "%d piosenek" }, { "other", "%d utworu" } }, forms);
        }

        [Theory]
        [InlineData("<resources><string name=\"a\">A</resources>")]
        [InlineData("<strings><string name=\"a\">A</string></strings>")]
        public void Parse_BadStringsXml_IsReportedAsFailedFileCheck(string xml)
        {
            int logged = Host.AppTools.Log.Count;

            HostException e = Assert.Throws<HostException>(() => Host.Parse(AddIn, Write("values/strings.xml", xml)));

            Assert.Contains("0x80040136", e.Message);
            Assert.Contains(Host.AppTools.Log.Skip(logged), l => l.Key == ATLogType.Error);
        }

        [Fact]
        public void ResourceDisplay_ShowsTheSourceFileWithEachStringsPlace()
        {
            string source = Write("res/values/strings.xml", Strings);
            CPAIResource resource = Host.Parse(AddIn, source).Resources.Single();
            ResourceDisplays displays = Host.Component<ResourceDisplays>(AddIn);
            List<CPAIResourceDisplay> list = new List<CPAIResourceDisplay>();

            displays.GetResourceDisplays(resource, ref list);
            IPAINetStandardResourceInfo info = displays.GetStandardResourceInfo(resource, list.Single().ID);

            string path = null;
            bool temporary = false;
            Assert.Equal(0, info.GetData(ref path, ref temporary));
            Assert.True(temporary);
            Assert.Equal(Strings, File.ReadAllText(path));
            int line = 0, col = 0, len = 0;
            info.GetTokenTextPosition(resource.Tokens[1], ref line, ref col, ref len);
            Assert.Equal("<string name=\"quote\">Don\\'t \\\"panic\\\"</string>", Strings.Split('\n')[line - 1].Substring(col - 1, len));
            CPAIPropertyDefinitions definitions = new CPAIPropertyDefinitions();
            Host.Component<CustomProperties>(AddIn).GetPropertyDefinitions(new object[] { "Line", "StringListFile" }, definitions);
            Assert.Equal(new[] { 2, 1 }, definitions.Flags.Values);
        }

        [Fact]
        public void Tag_MarkupBecomesHostTagsAndUntagGivesItBack()
        {
            const string text = "Hello <b>World</b>, <br/>!";

            string tagged = Host.Tag(AddIn, text, enmTagReasons.TAGFORREVIEW, enmTagMode.NetRCDLDesigner);

            Assert.Equal("Hello \u0002s0101nb>\u0004x:=<b>\u0003World\u0002e0101n<b\u0004x:=</b>\u0003, \u0002p0000n<br>\u0004x:=<br/>\u0003!", tagged);
            Assert.Equal(text, Host.Untag(AddIn, tagged, enmTagReasons.TAGFORREVIEW, enmTagMode.NetRCDLDesigner));
            Assert.Equal("a < b", Host.Tag(AddIn, "a < b", enmTagReasons.TAGFORREVIEW, enmTagMode.NetRCDLDesigner));
            const string escaped = "Tom &amp; <b>Jerry</b> <i>&lt;3</i>";
            Assert.Equal(escaped, Host.Untag(AddIn, Host.Tag(AddIn, escaped, enmTagReasons.TAGFORREVIEW, enmTagMode.NetRCDLDesigner), enmTagReasons.TAGFORREVIEW, enmTagMode.NetRCDLDesigner));
        }

        [Fact]
        public void Setup_SigningPage_SavesTheProjectSettingsAndReadsThemBack()
        {
            OnDialog(form =>
            {
                Find<CheckBox>(form, "m_signApk").Checked = true;
                Find<TextBox>(form, "m_jdkPath").Text = "/opt/jdk/bin";
                Find<TextBox>(form, "m_keystorePath").Text = "/keys/release.p12";
                Find<TextBox>(form, "m_keystorePass").Text = "secret1";
                Find<TextBox>(form, "m_keyAlias").Text = "release";
                Find<Button>(form, "btnOK").PerformClick();
            });
            Assert.Equal(0, Host.Setup(AddIn));

            XElement signing = XElement.Load(Path.Combine(_dir, "BelviVel", "ProjectSettings.xml")).Element("Signing");
            Assert.Equal("release", signing.Elements("Property").Single(p => (string)p.Attribute("name") == "KeyAlias").Attribute("value").Value);
            string[] read = null;
            OnDialog(form =>
            {
                read = new[] { "m_jdkPath", "m_keystorePath", "m_keystorePass", "m_keyAlias" }.Select(n => Find<TextBox>(form, n).Text).ToArray();
                read = read.Concat(new[] { Find<CheckBox>(form, "m_signApk").Checked.ToString() }).ToArray();
                Find<Button>(form, "btnCancel").PerformClick();
            });
            Assert.Equal(0, Host.Setup(AddIn));
            Assert.Equal(new[] { "/opt/jdk/bin", "/keys/release.p12", "secret1", "release", "True" }, read);
        }

        [Fact]
        public void Apk_ParseThenGenerate_RebuildsTheTranslatedPackageWithItsOptionsAndSignsIt()
        {
            // A small package made for the test (its name is unique: unpacked folders are kept by name).
            string name = "app" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Write("src/AndroidManifest.xml", "<manifest xmlns:android=\"http://schemas.android.com/apk/res/android\" package=\"org.example.hello\">"
                + "<application android:label=\"@string/app_name\"/></manifest>");
            Write("src/res/values/strings.xml", "<resources>\n<string name=\"app_name\">Hello</string>\n<string name=\"greeting\">Good morning</string>\n</resources>\n");
            string apk = Path.Combine(_dir, name + ".apk");
            Run("aapt", "package -f -M src/AndroidManifest.xml -S src/res -I /usr/share/android-framework-res/framework-res.apk -F " + apk, _dir);
            // Signing as the setup page describes: a keystore made by keytool, the JDK folder holding jarsigner.exe.
            Run("keytool", "-genkeypair -keystore ks.p12 -storetype PKCS12 -storepass secret1 -keypass secret1 -alias test -keyalg RSA -dname CN=Test -validity 10", _dir);
            Directory.CreateDirectory(Path.Combine(_dir, "jdk"));
            Run("ln", "-s /usr/bin/jarsigner jdk/jarsigner.exe", _dir);
            Write("BelviVel/ProjectSettings.xml", "<ProjectSettings><Signing><Property name=\"SignApk\" value=\"true\" />"
                + "<Property name=\"JDKPath\" location=\"" + Path.Combine(_dir, "jdk") + "\" /><Property name=\"KeystorePath\" location=\"" + Path.Combine(_dir, "ks.p12") + "\" />"
                + "<Property name=\"KeystorePassword\" value=\"secret1\" /><Property name=\"KeyAlias\" value=\"test\" /></Signing></ProjectSettings>");

            CPAICustomFile file = Host.Parse(AddIn, apk);
            Assert.Equal(new[] { "app_name", "greeting" }, file.Resources.SelectMany(r => r.Tokens).Select(Id));

            // The package's target options: rebuilt with aapt2.
            OnDialog(form =>
            {
                Find<CheckBox>(form, "m_useAapt2").Checked = true;
                Find<Button>(form, "btnOK").PerformClick();
            });
            Assert.Equal(0, Host.EditFileOptions(AddIn, apk, 2));
            int logged = Host.AppTools.Log.Count;
            string target = Path.Combine(_dir, "de", name + ".apk");
            Host.Generate(AddIn, apk, target, 1031, new Dictionary<string, string> { { "greeting", "Guten Morgen" } });
            Host.ProjectEvent(PassoloEvent.media_targetGenerated);

            // apktool's warning names the aapt it builds with.
            Assert.Contains(Host.AppTools.Log.Skip(logged), l => l.Value.Contains("aapt2"));
            string resources = Run("aapt", "dump --values resources " + target, _dir);
            Assert.Contains("\"Guten Morgen\"", resources);
            Assert.Contains("\"Good morning\"", resources);
            using (ZipArchive zip = ZipFile.OpenRead(target))
                Assert.Contains(zip.Entries, e => e.FullName == "META-INF/TEST.SF");
        }
    }
}
