using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BriteTia.Tests
{
    public class HtmlParserTests
    {
        internal static readonly Host Host = LoadHost();
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        static Host LoadHost()
        {
            Host host = new Host();
            host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin"));
            return host;
        }

        internal static LoadedAddIn AddIn => Host.Find("BriteTia");

        static readonly Encoding Cp1252 = Encoding.GetEncoding(1252), Cp1251 = Encoding.GetEncoding(1251);

        const string Page = "<html lang=\"en-US\">\n<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\">\n"
            + "<title>Hello page</title>\n</head>\n<body>\n<p>Click <a href=\"next.htm\" title=\"Next page\">here</a> to go on &amp; on.</p>\n"
            + "<?php if ($a->b > 1) echo \"<p>no</p>\"; ?>\n<% Response.Write(\"x\") %>\n<script>var s = \"Hi\";</script>\n</body>\n</html>\n";

        string Write(string name, string text, Encoding encoding)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, text, encoding);
            return path;
        }

        /// <summary>The file the host hands the parser to write a German target (for options the host commands don't set).</summary>
        static List<string> Strings(CPAICustomFile file, string type)
        {
            return file.Resources.Where(r => r.Type == type).SelectMany(r => r.Tokens)
                .Select(t => (string)t.GetProperty(enmTokenProperties.tkpDefaultString)).ToList();
        }

        [Fact]
        public void Parse_Html_ImportsTextWithInlineTags_AndScriptAsSubResource()
        {
            CPAICustomFile file = Host.Parse(AddIn, Write("page.htm", Page, Cp1252));

            Assert.Equal(new[] { "Hello page", "Click <a href=\"next.htm\" title=\"Next page\">here</a> to go on &amp; on." }, Strings(file, "Html.Document"));
            CPAIResource script = file.Resources.Single(r => r.Type == "JavaScript");
            Assert.Equal("var s = \"Hi\";</script>", Encoding.UTF8.GetString(script.Data.GetMem().Skip(3).ToArray()));
        }

        [Fact]
        public void Parse_Html_NbspOnlyTextIsNoString_AndEachLineBreakIsOneSpace()
        {
            CPAICustomFile file = Host.Parse(AddIn, Write("page.htm", "<html><body>\n<p>&nbsp;&nbsp;</p>\n<p>Step \n1\nof 2</p>\n</body></html>\n", Cp1252));

            Assert.Equal(new[] { "Step 1 of 2" }, Strings(file, "Html.Document"));
        }

        [Fact]
        public void Parse_UnquotedMetaCharset_ReadInThatEncoding()
        {
            CPAICustomFile file = Host.Parse(AddIn, Write("utf.htm", "<html><head><meta charset=utf-8></head><body><p>Café</p></body></html>", new UTF8Encoding(false)));

            Assert.Equal(new[] { "Café" }, Strings(file, "Html.Document"));
        }

        [Fact]
        public void Generate_Html_WritesTranslationsAndKeepsPhpAndAspBlocks()
        {
            string source = Write("page.htm", Page, Cp1252);
            string target = Path.Combine(_dir, "de", "page.htm");
            Host.Generate(AddIn, source, target, 1031, new Dictionary<string, string>
            {
                { "Hello page", "Hallo Seite" },
                { "Click <a href=\"next.htm\" title=\"Next page\">here</a> to go on &amp; on.", "Klicke <a href=\"next.htm\" title=\"Nächste\">hier</a> &amp; weiter." }
            });

            string html = File.ReadAllText(target, Cp1252);
            Assert.Contains("<html lang=\"de-DE\">", html);
            Assert.Contains("<title>Hallo Seite</title>", html);
            Assert.Contains("<p>Klicke <a href=\"next.htm\" title=\"Nächste\">hier</a> &amp; weiter.</p>", html);
            Assert.Contains("<?php if ($a->b > 1) echo \"<p>no</p>\"; ?>\n<% Response.Write(\"x\") %>\n<script>var s = \"Hi\";</script>", html);
        }

        [Fact]
        public void Generate_MetaCharsetSource_ReadInItsCodePage_TargetInTargetCodePageWithEntitiesForTheRest()
        {
            string source = Write("ru.htm", "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1251\"></head>"
                + "<body><p>Привет</p></body></html>", Cp1251);
            Assert.Equal(new[] { "Привет" }, Strings(Host.Parse(AddIn, source), "Html.Document"));

            string target = Path.Combine(_dir, "de", "ru.htm");
            Host.Generate(AddIn, source, target, 1031, new Dictionary<string, string> { { "Привет", "Grüße П" } });

            string html = File.ReadAllText(target, Cp1252);
            Assert.Contains("charset=windows-1252", html.ToLowerInvariant());
            Assert.Contains("<p>Grüße &#1055;</p>", html);
        }

        [Fact]
        public void Generate_UnquotedMetaCharset_NamesTheTargetCodePage()
        {
            string source = Write("ru.htm", "<html><head><meta charset=windows-1251></head><body><p>Привет</p></body></html>", Cp1251);
            string target = Path.Combine(_dir, "de", "ru.htm");
            Host.Generate(AddIn, source, target, 1031, new Dictionary<string, string> { { "Привет", "Grüße" } });

            Assert.Contains("<meta charset=windows-1252>", File.ReadAllText(target, Cp1252).ToLowerInvariant());
        }

        [Fact]
        public void Generate_Utf8BomSource_StaysUtf8()
        {
            string source = Write("utf.htm", "<html><body><p>Café</p></body></html>", new UTF8Encoding(true));
            string target = Path.Combine(_dir, "ru", "utf.htm");
            Host.Generate(AddIn, source, target, 1049, new Dictionary<string, string> { { "Café", "Кафе" } });

            byte[] bytes = File.ReadAllBytes(target);
            Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, bytes.Take(3));
            Assert.Contains("<p>Кафе</p>", Encoding.UTF8.GetString(bytes));
        }

        [Fact]
        public void Generate_Utf8Source_TargetOptionCodePage_EntitiesForTheRest()
        {
            string source = Write("utf.htm", "<html><body><p>Café</p></body></html>", new UTF8Encoding(true));
            string target = Path.Combine(_dir, "de", "utf.htm");
            CPAIFileOptions[] options = PassHost.Host.ReadFileOptions(source);
            options[1].SetProperty("HTMLOptions", "Encoding=windows-1252\n");
            PassHost.Host.WriteFileOptions(source, options);

            Host.Generate(AddIn, source, target, 1031, new Dictionary<string, string> { { "Café", "Grüße П" } });

            Assert.Contains("<p>Grüße &#1055;</p>", File.ReadAllText(target, Cp1252));
        }

        [Fact]
        public void Generate_WithMetaDataOption_TranslatesNamedMetaContent()
        {
            string source = Write("meta.htm", "<html><head><meta name=\"description\" content=\"A page\" />\n"
                + "<meta http-equiv=\"Content-Type\" content=\"text/html\" /></head><body><p>Text</p></body></html>", Cp1252);
            string target = Path.Combine(_dir, "de", "meta.htm");
            CPAIFileOptions[] options = PassHost.Host.ReadFileOptions(source);
            options[0].SetProperty("ExtractMetaData", 1);
            PassHost.Host.WriteFileOptions(source, options);

            CPAICustomFile file = Host.Generate(AddIn, source, target, 1031, new Dictionary<string, string> { { "A page", "Eine Seite" }, { "Text", "Text" } });

            Assert.Equal(new[] { "A page" }, file.Resources.Single(r => r.Type == "Html.MetaData").Tokens.Select(t => t.GetProperty(enmTokenProperties.tkpDefaultString, PropSelectionType.PROP_ORIGINAL)));
            string html = File.ReadAllText(target, Cp1252);
            Assert.Contains("<meta name=\"description\" content=\"Eine Seite\" />", html);
            Assert.Contains("<meta http-equiv=\"Content-Type\" content=\"text/html\" />", html);
        }

        [Fact]
        public void Generate_ContentLanguageMetaWithContentFirst_GetsTargetLanguage()
        {
            string source = Write("lang.htm", "<html><head><meta content=\"en\" http-equiv=\"content-language\"></head><body><p>Text</p></body></html>", Cp1252);
            string target = Path.Combine(_dir, "de", "lang.htm");

            Host.Generate(AddIn, source, target, 1031, new Dictionary<string, string> { { "Text", "Text" } });

            Assert.Contains("<meta content=\"de\" http-equiv=\"content-language\">", File.ReadAllText(target, Cp1252));
        }

        [Fact]
        public void Generate_TargetIsSource_IsRefused()
        {
            string source = Write("page.htm", Page, Cp1252);

            HostException e = Assert.Throws<HostException>(() => Host.Generate(AddIn, source, source, 1031, new Dictionary<string, string>()));
            Assert.Contains("target files are not unique", e.Message);
        }

        [Fact]
        public void Edit_Page_BuildsThePreviewDocumentFromTheStringList()
        {
            CPAIResource page = Host.Parse(AddIn, Write("page.htm", Page, Cp1252)).Resources.First(r => r.Type == "Html.Document");
            string[] before = Directory.GetFiles(Path.GetTempPath());
            CPAIResourceEditor editor;
            IPAINetCustomEditor view = Host.OpenEditor(AddIn, page, PropSelectionType.PST_TRANSLATION, out editor);

            // The document the IE control would show (it does not render under Mono) is written next to the temp files.
            string preview = Directory.GetFiles(Path.GetTempPath()).Except(before).Single();
            Assert.Contains("<p><div segmentID=1>Click <a href=\"next.htm\"", File.ReadAllText(preview));
            view.Destroy();
            Assert.False(File.Exists(preview));
        }

        [Fact]
        public void Resource_HtmlData_StringsScannedTranslatedPageWritten_PngRefused()
        {
            string data = Write("page.bin", "<html><head><title>Hello page</title></head><body><p>Click <b>here</b>.</p></body></html>", Cp1252);
            Assert.Equal(new[] { "Hello page", "Click <b>here</b>." }, Host.ScanResource(AddIn, "HTML", data, null, 0, null).Tokens
                .Select(t => (string)t.GetProperty(enmTokenProperties.tkpDefaultString)));

            string target = Path.Combine(_dir, "page_de.bin");
            Host.ScanResource(AddIn, 23, data, target, 1031, new Dictionary<string, string> { { "Hello page", "Hallo Seite" }, { "Click <b>here</b>.", "Klicke <b>hier</b>." } });
            Assert.Equal("<html><head><title>Hallo Seite</title></head><body><p>Klicke <b>hier</b>.</p></body></html>", File.ReadAllText(target, Cp1252));

            string png = Path.Combine(_dir, "pic.png");
            File.WriteAllBytes(png, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            HostException e = Assert.Throws<HostException>(() => Host.ScanResource(AddIn, "HTML", png, null, 0, null));
            Assert.Contains("0x800400A0", e.Message);
        }

        [Fact]
        public void Parse_HtmExtensionWithoutHtml_IsNotDetected()
        {
            HostException e = Assert.Throws<HostException>(() => Host.Parse(AddIn, Write("plain.htm", "just text", Cp1252)));
            Assert.Contains("0x800400AC", e.Message);
        }
    }
}
