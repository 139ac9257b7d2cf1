using System;
using System.IO;
using System.Linq;
using System.Xml;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassHost;
using Xunit;

namespace DnMetroXliffParser.Tests
{
    public class MetroXliffParserTests
    {
        static readonly Host Host = LoadHost();
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        static Host LoadHost()
        {
            Host host = new Host();
            host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin"));
            return host;
        }

        string Xliff(string name, string units, string toolId = "MAT")
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<xliff version=\"1.2\" xmlns=\"urn:oasis:names:tc:xliff:document:1.2\">"
                + "<file datatype=\"xml\" source-language=\"en-US\" target-language=\"de-DE\" original=\"App.resw\" tool-id=\"" + toolId + "\">"
                + "<header><tool tool-id=\"" + toolId + "\" tool-company=\"Microsoft\" tool-name=\"Toolkit\" /></header><body><group id=\"App\">" + units
                + "</group></body></file></xliff>");
            return path;
        }

        const string Units = "<trans-unit id=\"Hello\" translate=\"yes\"><source>Hello</source><target state=\"needs-translation\">Hello</target></trans-unit>"
            + "<trans-unit id=\"Bye\" translate=\"yes\"><source>Goodbye</source></trans-unit>";

        LoadedAddIn Parser => Host.Find("DnMetroXliffParser");

        [Fact]
        public void Parse_ImportsEachUnitAsStringWithItsState()
        {
            CPAICustomFile file = Host.Parse(Parser, Xliff("app.xlf", Units));

            Assert.Equal(new[] { "Hello", "Bye" }, file.Resources.Select(r => r.ID));
            CPAIToken hello = file.Resources[0].Tokens.Single();
            Assert.Equal("Hello", hello.GetProperty(enmTokenProperties.tkpTokenStringRef));
            Assert.Equal("Hello", hello.GetProperty(enmTokenProperties.tkpDefaultString));
            Assert.Equal("needs-translation", hello.GetProperty("state", PropSelectionType.PS_PROP_NONE));
            Assert.Equal("Goodbye", file.Resources[1].Tokens.Single().GetProperty(enmTokenProperties.tkpDefaultString));
        }

        [Fact]
        public void Generate_WritesTranslatedTargets()
        {
            string target = Path.Combine(_dir, "app_fr.xlf");
            Host.Generate(Parser, Xliff("app.xlf", Units), target, 1036, new System.Collections.Generic.Dictionary<string, string> { { "Hello", "Bonjour" }, { "Goodbye", "Au revoir" } });

            XmlDocument doc = new XmlDocument();
            doc.Load(target);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("x", "urn:oasis:names:tc:xliff:document:1.2");
            Assert.Equal("fr-FR", doc.SelectSingleNode("//x:file/@target-language", ns).Value);
            XmlElement hello = (XmlElement)doc.SelectSingleNode("//x:trans-unit[@id='Hello']/x:target", ns);
            Assert.Equal("Bonjour", hello.InnerText);
            Assert.Equal("translated", hello.GetAttribute("state"));
            Assert.Equal("Au revoir", doc.SelectSingleNode("//x:trans-unit[@id='Bye']/x:target", ns).InnerText);
        }

        [Fact]
        public void Parse_UnitWithoutSource_IsReportedAsError()
        {
            string path = Xliff("bad.xlf", "<trans-unit id=\"Lost\"><target>x</target></trans-unit>");

            HostException e = Assert.Throws<HostException>(() => Host.Parse(Parser, path));
            Assert.Contains("Missing Source element for translation unit Lost", e.Message);
        }

        [Fact]
        public void Check_AcceptsFilesByTheirTool_XlfToo()
        {
            Parser parser = Host.Component<Parser>(Parser);
            CPAICustomFile file = new CPAICustomFile();

            Assert.Equal(0x800400AA, parser.ParseFile(Xliff("a.xml", Units), enmParsingTypes.parCheckFile, file));
            Assert.Equal(0, parser.ParseFile(Xliff("b.xml", Units, "OtherTool"), enmParsingTypes.parCheckFile, file));
            File.WriteAllText(Path.Combine(_dir, "c.xml"), "not xml");
            Assert.Equal(1, parser.ParseFile(Path.Combine(_dir, "c.xml"), enmParsingTypes.parCheckFile, file));
            Assert.Equal(0x800400AA, parser.ParseFile(Xliff("d.xlf", Units), enmParsingTypes.parCheckFile, file));
            Assert.Equal(0, parser.ParseFile(Xliff("e.XLF", Units, "OtherTool"), enmParsingTypes.parCheckFile, file));
        }

        [Fact]
        public void QueryTargetPath_ReplacesOrAddsTheLanguageSuffix()
        {
            Parser parser = Host.Component<Parser>(Parser);
            string code = Host.AppTools.GetLangCode(1031, LanguageCodeTypes.locIsoWindows);
            string result = null;

            parser.QueryTargetPath("", "", "Resources_en.xlf", 1031, ref result);
            Assert.Equal("Resources_" + code, result);
            parser.QueryTargetPath("", "", "Resources.xlf", 1031, ref result);
            Assert.Equal("Resources_" + code, result);
            parser.QueryTargetPath("", "", "Resources_" + code + ".xlf", 1031, ref result);
            Assert.Equal("Resources_" + code, result);
            parser.QueryTargetPath("", "", "My_Strings.xlf", 1031, ref result);
            Assert.Equal("My_Strings_" + code, result);
        }
    }
}
