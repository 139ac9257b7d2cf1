using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassHost;
using Xunit;

namespace BriteTia.Tests
{
    public class HelpProjectTests
    {
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        static Host Host => HtmlParserTests.Host;
        static LoadedAddIn AddIn => HtmlParserTests.AddIn;

        const string Toc = "<HTML><BODY><UL><LI> <OBJECT type=\"text/sitemap\">\n<param name=\"Name\" value=\"Getting &amp; started\">\n"
            + "<param name=\"Local\" value=\"page.htm\">\n</OBJECT></UL></BODY></HTML>\n";

        string Project(string files)
        {
            File.WriteAllText(Path.Combine(_dir, "help.hhp"), "[OPTIONS]\r\nCompiled file=help.chm\r\nContents file=toc.hhc\r\nIndex file=index.hhk\r\n"
                + "Title=My Help\r\n\r\n[WINDOWS]\r\nmain=\"Main Window\",\"toc.hhc\",\"index.hhk\",\"page.htm\",\"page.htm\",,,,,0x2520,,0x387e,,,,,,,0\r\n\r\n"
                + "[FILES]\r\npage.htm\r\n" + files);
            File.WriteAllText(Path.Combine(_dir, "toc.hhc"), Toc);
            File.WriteAllText(Path.Combine(_dir, "index.hhk"), Toc.Replace("\"Name\" value=\"Getting &amp; started\"", "\"Keyword\" value=\"start\""));
            File.WriteAllText(Path.Combine(_dir, "page.htm"), "<html><head><title>Start</title></head><body><p>Welcome to <b>help</b>.</p></body></html>");
            File.WriteAllText(Path.Combine(_dir, "terms.glo"), "NAME=Glossary\nterm one\n");
            File.WriteAllText(Path.Combine(_dir, "ui.lng"), "[Buttons]\nOK=Okay\n");
            File.WriteAllText(Path.Combine(_dir, "words.phr"), "a phrase\n");
            File.WriteAllText(Path.Combine(_dir, "words.ign"), "<?xml version=\"1.0\"?><ignorewordlist><word>ignored</word></ignorewordlist>");
            File.WriteAllText(Path.Combine(_dir, "words.stp"), "the\n");
            return Path.Combine(_dir, "help.hhp");
        }

        static readonly Dictionary<string, string> German = new Dictionary<string, string>
        {
            { "My Help", "Meine Hilfe" }, { "Main Window", "Hauptfenster" }, { "Getting & started", "Erste Schritte & mehr" },
            { "start", "Beginn" }, { "Start", "Anfang" }, { "Welcome to <b>help</b>.", "Willkommen in der <b>Hilfe</b>." },
            { "Glossary", "Glossar" }, { "term one", "Begriff eins" }, { "Okay", "OK" },
            { "a phrase", "eine Phrase" }, { "ignored", "ignoriert" }, { "the", "der" }
        };

        static string[] Strings(CPAICustomFile file, string id)
        {
            return file.Resources.Single(r => r.ID == id).Tokens.Select(t => (string)t.GetProperty(enmTokenProperties.tkpDefaultString)).ToArray();
        }

        [Fact]
        public void Scan_Hhp_ImportsProjectContentsIndexPagesAndWordLists()
        {
            CPAICustomFile file = Host.Scan(AddIn, Project("terms.glo\r\nui.lng\r\n"));

            Assert.Equal(new[] { "help.hhp", "toc.hhc", "index.hhk", "page.htm", "terms.glo", "ui.lng" }, file.Resources.Select(r => r.ID));
            Assert.Equal(new[] { "My Help", "Main Window" }, Strings(file, "help.hhp"));
            Assert.Equal(new[] { "Getting & started" }, Strings(file, "toc.hhc"));
            Assert.Equal(new[] { "start" }, Strings(file, "index.hhk"));
            Assert.Equal(new[] { "Start", "Welcome to <b>help</b>." }, Strings(file, "page.htm"));
            Assert.Equal(new[] { "Glossary", "term one" }, Strings(file, "terms.glo"));
            Assert.Equal(new[] { "Okay" }, Strings(file, "ui.lng"));
        }

        [Fact]
        public void Scan_Hhp_PicksUpPagesAndImagesATopicLinksTo()
        {
            string source = Project("");
            File.WriteAllText(Path.Combine(_dir, "page.htm"), "<html><body><a href=\"sub/more.htm\">more</a><img src=\"pic.png\"></body></html>");
            Directory.CreateDirectory(Path.Combine(_dir, "sub"));
            File.WriteAllText(Path.Combine(_dir, "sub", "more.htm"), "<html><body><p>Details</p></body></html>");
            File.WriteAllBytes(Path.Combine(_dir, "pic.png"), new byte[] { 0x89, 0x50 });

            CPAICustomFile file = Host.Scan(AddIn, source);

            Assert.Equal(new[] { "Details" }, Strings(file, Path.Combine("sub", "more.htm")));
            Assert.Contains(file.Resources, r => r.ID == "pic.png");
        }

        [Fact]
        public void Generate_Hhp_WritesTranslatedProjectAndItsFiles()
        {
            string target = Path.Combine(_dir, "de", "help.hhp");
            Host.Generate(AddIn, Project("terms.glo\r\nui.lng\r\n"), target, 1031, German);

            string de = Path.Combine(_dir, "de");
            string hhp = File.ReadAllText(target);
            Assert.Contains("Title=Meine Hilfe", hhp);
            Assert.Contains("main=\"Hauptfenster\",\"toc.hhc\"", hhp);
            Assert.Contains("value=\"Erste Schritte &amp; mehr\"", File.ReadAllText(Path.Combine(de, "toc.hhc")));
            Assert.Contains("value=\"Beginn\"", File.ReadAllText(Path.Combine(de, "index.hhk")));
            Assert.Contains("<title>Anfang</title></head><body><p>Willkommen in der <b>Hilfe</b>.</p>", File.ReadAllText(Path.Combine(de, "page.htm")));
            Assert.Equal(new[] { "NAME=Glossar", "Begriff eins" }, File.ReadAllLines(Path.Combine(de, "terms.glo")));
            Assert.Equal(new[] { "[Buttons]", "OK=OK" }, File.ReadAllLines(Path.Combine(de, "ui.lng")));
        }

        [Fact]
        public void Generate_Hhp_WordListsEmbeddedByFileHandlingOption_AreTranslated()
        {
            string source = Project("words.phr\r\nwords.ign\r\nwords.stp\r\n");
            string target = Path.Combine(_dir, "de", "help.hhp");
            // The option the source options store: word lists embedded (mode 0).
            CPAIFileOptions[] options = PassHost.Host.ReadFileOptions(source);
            options[0].SetProperty("FileHandling", "*.phr;*.ign;*.stp=0\n");
            PassHost.Host.WriteFileOptions(source, options);

            Host.Generate(AddIn, source, target, 1031, German);

            string de = Path.Combine(_dir, "de");
            Assert.Equal(new[] { "eine Phrase" }, File.ReadAllLines(Path.Combine(de, "words.phr")));
            Assert.Contains("<word>ignoriert</word>", File.ReadAllText(Path.Combine(de, "words.ign")));
            Assert.Equal(new[] { "der" }, File.ReadAllLines(Path.Combine(de, "words.stp")));
        }

        [Fact]
        public void Generate_Hhp_XmlListsAndLanguageFilesWithAComment_AreCopiedToTheTarget()
        {
            string source = Project("terms.glo\r\nwords.ign\r\nui.lng\r\n");
            CPAIFileOptions[] options = PassHost.Host.ReadFileOptions(source);
            options[0].SetProperty("FileHandling", "*.ign=0\n");
            PassHost.Host.WriteFileOptions(source, options);
            string[] names = { "terms.glo", "words.ign", "ui.lng" };
            string[] lists = { "<?xml version=\"1.0\"?>\n<!-- terms -->\n<glossary><glossentry><glossterm>term one</glossterm></glossentry></glossary>",
                "<?xml version=\"1.0\"?>\n<!-- words -->\n<ignorewordlist><word>ignored</word></ignorewordlist>",
                "<?xml version=\"1.0\"?>\n<!-- buttons -->\n<configuration><section name=\"Buttons\"><add name=\"OK\" value=\"Okay\"/></section></configuration>" };
            for (int i = 0; i < names.Length; i++)
                File.WriteAllText(Path.Combine(_dir, names[i]), lists[i]);

            Host.Generate(AddIn, source, Path.Combine(_dir, "de", "help.hhp"), 1031, German);

            Assert.Equal(lists, names.Select(n => File.ReadAllText(Path.Combine(_dir, "de", n))));
        }

        [Fact]
        public void Generate_Hhp_LanguageXmlSectionWithAComment_IsTranslated()
        {
            string source = Project("ui.lng\r\n");
            File.WriteAllText(Path.Combine(_dir, "ui.lng"), "<?xml version=\"1.0\"?><configuration><section name=\"Buttons\">"
                + "<!-- the OK button --><add name=\"OK\" value=\"Okay\"/></section></configuration>");

            Host.Generate(AddIn, source, Path.Combine(_dir, "de", "help.hhp"), 1031, German);

            Assert.Contains("<add name=\"OK\" value=\"OK\" />", File.ReadAllText(Path.Combine(_dir, "de", "ui.lng")));
        }

        [Fact]
        public void Generate_Hhp_GlossaryEntryWithoutDefinition_LeavesTheOtherEntriesTranslated()
        {
            string source = Project("terms.glo\r\n");
            File.WriteAllText(Path.Combine(_dir, "terms.glo"), "<?xml version=\"1.0\"?><glossary><glossentry><glossterm>Glossary</glossterm><glossdef/></glossentry>"
                + "<glossentry><glossterm>term one</glossterm></glossentry></glossary>");

            Host.Generate(AddIn, source, Path.Combine(_dir, "de", "help.hhp"), 1031, German);

            System.Xml.XmlDocument target = new System.Xml.XmlDocument();
            target.Load(Path.Combine(_dir, "de", "terms.glo"));
            Assert.Equal(new[] { "Glossar", "", "Begriff eins" }, target.SelectNodes("//glossterm|//glossdef").Cast<System.Xml.XmlNode>().Select(n => n.InnerText));
        }

        [Fact]
        public void Generate_Hhp_Again_CopiesAnUnreadGlossaryOverTheLastTarget()
        {
            string source = Project("terms.glo\r\n");
            string glo = "<?xml version=\"1.0\"?><!-- terms --><glossary><glossentry><glossterm>term one</glossterm></glossentry></glossary>";
            File.WriteAllText(Path.Combine(_dir, "terms.glo"), glo);
            string target = Path.Combine(_dir, "de", "help.hhp");

            Host.Generate(AddIn, source, target, 1031, German);
            Host.Generate(AddIn, source, target, 1031, German);

            Assert.Equal(glo, File.ReadAllText(Path.Combine(_dir, "de", "terms.glo")));
        }

        [Fact]
        public void Generate_Hhp_TargetInSourceFolder_IsRefused()
        {
            string source = Project("");

            HostException e = Assert.Throws<HostException>(() => Host.Generate(AddIn, source, Path.Combine(_dir, "copy.hhp"), 1031, German));
            Assert.Contains("not unique", e.Message);
        }
    }
}
