using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DotNetCoreSupport;
using DotNetCoreSupport.Common;
using Pass.BamlParser;
using Xunit;

namespace Pass.Tests
{
    /// <summary>
    /// BAML jobs as the .NET parser add-in runs them: parse a BAML resource into its localizable
    /// entries, write it back with translations, keep the parser cache.
    /// </summary>
    public class BamlTests
    {
        /// <summary>
        /// Writes BAML as the WPF compiler does: header, then records (type byte, 7-bit size for
        /// variable records, data).
        /// </summary>
        private class BamlBuilder
        {
            private readonly MemoryStream _stream = new MemoryStream();
            private readonly BinaryWriter _writer;

            public BamlBuilder(bool header = true)
            {
                _writer = new BinaryWriter(_stream);
                if (!header)
                    return;
                _writer.Write(12);
                _writer.Write(Encoding.Unicode.GetBytes("MSBAML"));
                for (int i = 0; i < 3; i++)
                    _writer.Write(0x600000);
            }

            public BamlBuilder Fixed(byte type, Action<BinaryWriter> data)
            {
                _writer.Write(type);
                data(_writer);
                return this;
            }

            public BamlBuilder Variable(byte type, Action<BinaryWriter> data)
            {
                var buffer = new MemoryStream();
                data(new BinaryWriter(buffer));
                int size = (int)buffer.Length + 1;
                _writer.Write(type);
                _writer.Write((byte)size);
                _writer.Write(buffer.ToArray());
                return this;
            }

            public BamlBuilder Raw(byte[] data)
            {
                _writer.Write(data);
                return this;
            }

            public BamlBuilder ElementStart(short typeId) => Fixed(3, w => { w.Write(typeId); w.Write((byte)0); });
            public BamlBuilder ElementEnd() => Fixed(4, w => { });
            public BamlBuilder Uid(string uid) => Variable(25, w => { w.Write(uid); w.Write((short)-2); });
            public BamlBuilder Property(short attributeId, string value) => Variable(5, w => { w.Write(attributeId); w.Write(value); });

            public byte[] ToArray()
            {
                _writer.Flush();
                return _stream.ToArray();
            }
        }

        private const short TextBlock = -638, Button = -55;
        private const short TitleAttribute = 1, TextBlockText = -110, Width = -57, ContentControlContent = -14;

        private static byte[] MainWindow(string title = "Main window", string text = "Hello")
        {
            return new BamlBuilder()
                .Fixed(1, w => { w.Write(false); w.Write(0); w.Write(false); })
                .Variable(28, w => { w.Write((short)1); w.Write("Sample.App, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"); })
                .Variable(29, w => { w.Write((short)1); w.Write((short)1); w.Write("Sample.App.MainWindow"); })
                .Variable(31, w => { w.Write(TitleAttribute); w.Write((short)1); w.Write((byte)0); w.Write("Title"); })
                .ElementStart(1).Uid("win").Property(TitleAttribute, title)
                    .ElementStart(TextBlock).Uid("txt").Property(TextBlockText, text).Property(Width, "120").ElementEnd()
                    .ElementStart(Button).Property(ContentControlContent, "Press").ElementEnd()
                .ElementEnd()
                .Fixed(2, w => { })
                .ToArray();
        }

        private const short ResourceDictionary = -524;

        /// <summary>
        /// A resource dictionary whose two values are deferred: the keys hold the position of
        /// their value relative to the end of the keys, the start record the size of all.
        /// </summary>
        private static byte[] Dictionary(string first, string second)
        {
            byte[] firstValue = new BamlBuilder(false).ElementStart(TextBlock).Uid("res1").Property(TextBlockText, first).ElementEnd().ToArray();
            byte[] secondValue = new BamlBuilder(false).ElementStart(TextBlock).Uid("res2").Property(TextBlockText, second).ElementEnd().ToArray();
            byte[] keys = new BamlBuilder(false)
                .Variable(38, w => { w.Write((short)1); w.Write(0); w.Write(true); w.Write(false); })
                .Variable(38, w => { w.Write((short)2); w.Write(firstValue.Length); w.Write(true); w.Write(false); })
                .ToArray();
            return new BamlBuilder()
                .Fixed(1, w => { w.Write(false); w.Write(0); w.Write(false); })
                .Variable(32, w => { w.Write((short)1); w.Write("greetingKey"); })
                .Variable(32, w => { w.Write((short)2); w.Write("farewellKey"); })
                .ElementStart(ResourceDictionary)
                    .Fixed(37, w => w.Write(keys.Length + firstValue.Length + secondValue.Length))
                    .Raw(keys).Raw(firstValue).Raw(secondValue)
                .ElementEnd()
                .Fixed(2, w => { })
                .ToArray();
        }

        private class AssemblyName : IAssemblyNameReference
        {
            public AssemblyName(string fullName) { FullName = fullName; }
            public string FullName { get; }
        }

        /// <summary>
        /// The host's side: assembly names, messages and localizability, as the .NET parser add-in
        /// hands them in.
        /// </summary>
        private class Manager : IBamlManager, IDotNetAssemblyManager
        {
            public IBamlParserApp CreateParserApp(string fileName, bool isCore) => null;
            public IAssemblyNameReference GetDefaultAssembly(DefaultAssemblyID id) => new AssemblyName(id.ToString());
            public IDotNetAssemblyManager GetDotNetAssemblyManager => this;
            public IAssemblyNameReference ParseAssemblyNameReference(string assemblyName) => new AssemblyName(assemblyName);
            public string GetAppString(string resId) => resId;
            public ILocalizabilityResolverEx CreateLocalizabilityResolver(string fileName) => new Resolver();
            public IDotNetXAssemblyLoader GetLoader => null;
            public IDotNetErrors GetMessages => null;
            public string Convert64AssemblyTo32(string fileName) => fileName;
            public IDotNetAssembly FindAssembly(string fullName) => null;
        }

        /// <summary>
        /// Title, Text and Content are localizable texts, Width a localizable value.
        /// </summary>
        private class Resolver : ILocalizabilityResolverEx
        {
            public bool IsLocalizable { get; private set; }
            public bool IsTextual { get; private set; }

            public void InitializeRequest(IBamlElement parent, IBamlProperty property)
            {
                string name = property.PropertyDeclarationName;
                IsLocalizable = name == "Title" || name == "Text" || name == "Content" || name == "Width";
                IsTextual = name != "Width";
            }

            public bool DerivesFrom(IAssemblyNameReference assembly, string type, string baseType) => false;

            public ElementRootType GetElementRootType(IBamlElement rootElement) =>
                rootElement.GetTypeDeclaration.Name == "MainWindow" ? ElementRootType.Window : ElementRootType.Unknown;
        }

        private static IBamlProcessing CreateProcessing()
        {
            IBamlParserApp app = new DotNetCoreSupportServer8().CreateBamlApp();
            app.InitBamlApp("Sample.App.dll", new Manager());
            return app.CreateBamlProcessing("Sample.App.dll", new Resolver());
        }

        private static IDotNetStream Stream(byte[] data) => new DotNetCoreSupportServer8().CreateDotNetStream(data);

        private static Dictionary<string, IResourceElement> Entries(IResourceTree tree)
        {
            var entries = new Dictionary<string, IResourceElement>();
            IResourceElement element;
            for (int i = 0; (element = tree.GetElement(i)) != null; i++)
                entries[element.DisplayId] = element;
            return entries;
        }

        private static byte[] ReadAll(IDotNetStream stream)
        {
            var data = new byte[stream.Length];
            stream.SetPosition(0);
            stream.Read(ref data, 0, data.Length);
            return data;
        }

        [Fact]
        public void ParseBamlTree_ListsLocalizableEntriesByUid()
        {
            ParseResultInfo result = CreateProcessing().ParseBamlTree(Stream(MainWindow()), "mainwindow.baml");

            Dictionary<string, IResourceElement> entries = Entries(result.ResourceTree);
            Assert.Equal(new[] { "win.Title", "txt.Text" }, entries.Keys);
            Assert.Equal("Main window", entries["win.Title"].TextValue);
            Assert.Equal("Hello", entries["txt.Text"].TextValue);
            IBamlProperty width = entries["txt.Text"].GetProperty(0);
            Assert.Equal("Width", width.PropertyDeclarationName);
            Assert.Equal("FrameworkElement", width.GetPropertyDeclaration.GetTypeDeclaration.Name);
            Assert.Equal("120", width.ValueToString());
            Assert.Equal(ElementRootType.Window, result.RootType);
            Assert.True(result.MissingUID);
            Assert.Equal("Button", result.MissingUIDType);
        }

        [Fact]
        public void TranslateBamlTree_Untranslated_WritesTheRecordsBackUnchanged()
        {
            byte[] original = MainWindow();
            IBamlProcessing processing = CreateProcessing();
            ParseResultInfo parsed = processing.ParseBamlTree(Stream(original), "mainwindow.baml");

            IBamlResultInfo result = processing.TranslateBamlTree(Stream(original), parsed.ParseTree, parsed.ResourceTree);

            Assert.Equal(original, ReadAll(result.Stream));
            Assert.Null(result.GetMessage(0));
        }

        [Fact]
        public void TranslateBamlTree_PutsTranslatedTextsAndValuesInTheRecords()
        {
            IBamlProcessing processing = CreateProcessing();
            ParseResultInfo parsed = processing.ParseBamlTree(Stream(MainWindow()), "mainwindow.baml");
            Dictionary<string, IResourceElement> entries = Entries(parsed.ResourceTree);
            entries["win.Title"].SetText("Hauptfenster der Anwendung");
            entries["txt.Text"].SetText("Hallo");
            entries["txt.Text"].GetProperty(0).SetValue("150");

            IBamlResultInfo result = processing.TranslateBamlTree(Stream(MainWindow()), parsed.ParseTree, parsed.ResourceTree);

            Assert.Equal(MainWindow("Hauptfenster der Anwendung", "Hallo").Length, ReadAll(result.Stream).Length);
            Dictionary<string, IResourceElement> translated = Entries(processing.ParseBamlTree(result.Stream, "mainwindow.baml").ResourceTree);
            Assert.Equal("Hauptfenster der Anwendung", translated["win.Title"].TextValue);
            Assert.Equal("Hallo", translated["txt.Text"].TextValue);
            Assert.Equal("150", translated["txt.Text"].GetProperty(0).ValueToString());
        }

        [Fact]
        public void TranslateBamlTree_LongerTextInDictionary_MovesTheDeferredValuePositions()
        {
            IBamlProcessing processing = CreateProcessing();
            ParseResultInfo parsed = processing.ParseBamlTree(Stream(Dictionary("Hi", "Bye")), "resources.baml");
            Entries(parsed.ResourceTree)["res1.Text"].SetText("Hello and welcome");

            IBamlResultInfo result = processing.TranslateBamlTree(Stream(Dictionary("Hi", "Bye")), parsed.ParseTree, parsed.ResourceTree);

            Assert.Equal(Dictionary("Hello and welcome", "Bye"), ReadAll(result.Stream));
        }

        [Fact]
        public void ParseBamlTree_RejectsStreamsThatAreNoBaml()
        {
            byte[] xaml = Encoding.UTF8.GetBytes("<Window xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"/>");

            Assert.Throws<NotSupportedException>(() => CreateProcessing().ParseBamlTree(Stream(xaml), "window.baml"));
        }

        [Fact]
        public void ParseBamlTree_UnknownRecordType_Throws()
        {
            byte[] data = new BamlBuilder().Fixed(1, w => { w.Write(false); w.Write(0); w.Write(false); }).Fixed(200, w => { }).ToArray();

            Assert.Throws<BamlParseException>(() => CreateProcessing().ParseBamlTree(Stream(data), "broken.baml"));
        }

        [Fact]
        public void ParserCache_FileWrittenAsTheAddInWritesIt_IsReadAndDeleted()
        {
            byte[] baml = MainWindow();
            var root = new BamlElement { TypeDeclaration = new TypeDeclaration("MainWindow", "Sample.App", null) { IsCustomType = true } };
            var cache = new ParserCache();
            cache.AddResource(Stream(new byte[] { 7, 7 }), SupportedFormats.Baml, new BamlElement(), "app.baml", true);
            cache.AddResource(Stream(baml), SupportedFormats.BAML, root, "mainwindow.baml", false);
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, cache.ToBinary());

            IBamlParserApp app = new DotNetCoreSupportServer8().CreateBamlApp();
            app.InitBamlApp("Sample.App.dll", new Manager());
            app.SetParserCache(file);

            Assert.False(File.Exists(file));
            ParserCache read = Pass.BamlParser.App.BamlHelper.Cache;
            Assert.Equal(new[] { "app.baml", "mainwindow.baml" }, read.ResourceNames);
            Assert.True(read.HasApplicationResources);
            Assert.Equal(baml, ReadAll(read.CoreData[1]));
        }
    }
}
