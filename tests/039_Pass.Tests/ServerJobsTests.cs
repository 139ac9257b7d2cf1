using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DotNetCoreSupport;
using DotNetCoreSupport.Common;
using Xunit;

namespace Pass.Tests
{
    /// <summary>
    /// Jobs of the .NET support server as the host calls them: resources, values, defaults.
    /// </summary>
    public class ServerJobsTests
    {
        private readonly IDotNetCoreSupportServerX _server = new DotNetCoreSupportServer8();

        private Dictionary<string, object> Deserialize(byte[] data)
        {
            DotNetCoreSupportResultObjects result = _server.DeserializeResource(data);
            Assert.Null(result.Error.Message);
            string[] keys = result.SplitValue();
            Assert.Equal(keys.Length, result.Vec.Length);
            var values = new Dictionary<string, object>();
            for (int i = 0; i < keys.Length; i++)
                values[keys[i]] = result.Vec[i] == null ? null : DotNetType.GetObject(result.Vec[i]);
            return values;
        }

        [Fact]
        public void DeserializeResource_ReadsKeysAndValues()
        {
            var stream = new MemoryStream();
            var writer = new System.Resources.ResourceWriter(stream);
            writer.AddResource("title", "Main window");
            writer.AddResource("count", 42);
            writer.AddResource("raw", new byte[] { 1, 2, 3 });
            writer.Generate();

            Dictionary<string, object> values = Deserialize(stream.ToArray());

            Assert.Equal("Main window", values["title"]);
            Assert.Equal(42, values["count"]);
            Assert.Equal(new byte[] { 1, 2, 3 }, values["raw"]);
        }

        [Fact]
        public void DeserializeResource_NoResourceData_ReportsError()
        {
            DotNetCoreSupportResultObjects result = _server.DeserializeResource(new byte[] { 1, 2, 3, 4 });

            Assert.NotNull(result.Error.Message);
            Assert.Empty(result.Vec);
        }

        [Fact]
        public void ResourceWriter_WritesValuesTheReaderReadsBack()
        {
            string file = Path.GetTempFileName();
            var png = new MemoryStream();
            new Bitmap(2, 3).Save(png, System.Drawing.Imaging.ImageFormat.Png);

            IDotNetCoreResourceWriter writer = _server.GetResourceWriter(file);
            writer.AddResource("text", "Hello");
            writer.AddResource("bytes", new byte[] { 9, 8 });
            writer.AddResource("size", _server.AllocObject(new Size(10, 20)));
            writer.AddResource("stream", _server.AllocObject(new MemoryStream(new byte[] { 4, 5, 6 })));
            writer.AddResourceData("picture", typeof(Bitmap).AssemblyQualifiedName, png.ToArray());
            writer.Close();

            Dictionary<string, object> values = Deserialize(File.ReadAllBytes(file));
            File.Delete(file);

            Assert.Equal("Hello", values["text"]);
            Assert.Equal(new byte[] { 9, 8 }, values["bytes"]);
            Assert.Equal(new Size(10, 20), values["size"]);
            var stream = Assert.IsAssignableFrom<Stream>(values["stream"]);
            Assert.Equal(3, stream.Length);
            Assert.Equal(new Size(2, 3), Assert.IsType<Bitmap>(values["picture"]).Size);
        }

        [Fact]
        public void ResourceWriter_StringsOnly_FrameworkReaderReadsIt()
        {
            string file = Path.GetTempFileName();
            IDotNetCoreResourceWriter writer = _server.GetResourceWriter(file);
            writer.AddResource("a", "first");
            writer.AddResource("b", "second");
            writer.Close();

            var read = new Dictionary<string, object>();
            using (var reader = new System.Resources.ResourceReader(file))
            {
                foreach (DictionaryEntry entry in reader)
                    read[(string)entry.Key] = entry.Value;
            }
            File.Delete(file);

            Assert.Equal("first", read["a"]);
            Assert.Equal("second", read["b"]);
        }

        private object RoundTrip(object value, string id, bool localizable, DotNetObjectValue.EType expected)
        {
            DotNetObjectValue native = _server.AllocObject(value).GetObjectValue(id, localizable);
            Assert.Equal(expected, native.ObjType);
            DotNetCoreSupportResult created = _server.CreateObject(native);
            return DotNetType.GetObject(created.Data);
        }

        [Fact]
        public void ObjectValues_MarshalToNativeAndBack()
        {
            Assert.Equal("Hello", RoundTrip("Hello", "Text", true, DotNetObjectValue.EType.Text));
            Assert.Equal(new Size(5, 6), RoundTrip(new Size(5, 6), "Size", true, DotNetObjectValue.EType.Size));
            Assert.Equal(new Point(7, 8), RoundTrip(new Point(7, 8), "Location", true, DotNetObjectValue.EType.Location));
            Assert.Equal((int)DockStyle.Fill, RoundTrip(DockStyle.Fill, "Dock", true, DotNetObjectValue.EType.Enum));
            Assert.Equal(Color.Red, RoundTrip(Color.Red, "ForeColor", true, DotNetObjectValue.EType.Invariant));
            Assert.Equal(true, RoundTrip(true, "Visible", false, DotNetObjectValue.EType.Boolean));

            // fonts go to the host as LOGFONT data (12pt = 16px at 96 DPI); Mono's Font.FromLogFont
            // cannot take them back
            DotNetObjectValue font = _server.AllocObject(new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold)).GetObjectValue("Font", true);
            Assert.Equal(DotNetObjectValue.EType.Font, font.ObjType);
            var logFont = new LOGFONT(font.Data);
            Assert.Equal(-16, logFont.lfHeight);
            Assert.Equal(700, logFont.lfWeight);
        }

        [Fact]
        public void CreateObjectInvariant_ConvertsWithInvariantCulture()
        {
            DotNetCoreSupportResult result = _server.CreateObjectInvariant(typeof(SizeF).AssemblyQualifiedName, "1.5, 2.5");

            Assert.Equal(new SizeF(1.5f, 2.5f), DotNetType.GetObject(result.Data));
        }

        public class Widget
        {
            [DefaultValue(DockStyle.Top)]
            public DockStyle Dock { get; set; }

            [DefaultValue("none")]
            public string Caption { get; set; }

            public string Tag { get; set; }
        }

        [Fact]
        public void DefaultPropertyValue_EnumComesAsItsType()
        {
            DotNetCoreSupportResultString result = _server.GetDefaultPropertyValue(typeof(Widget).AssemblyQualifiedName, "Dock");

            Assert.Equal(DockStyle.Top, DotNetType.GetObject(result.Result.Data));
            Assert.Equal(typeof(DockStyle).AssemblyQualifiedName, result.Value);
        }

        [Fact]
        public void DefaultPropertyValue_PlainAndMissing()
        {
            DotNetCoreSupportResultString caption = _server.GetDefaultPropertyValue(typeof(Widget).AssemblyQualifiedName, "Caption");
            DotNetCoreSupportResultString tag = _server.GetDefaultPropertyValue(typeof(Widget).AssemblyQualifiedName, "Tag");

            Assert.Equal("none", DotNetType.GetObject(caption.Result.Data));
            Assert.Equal(typeof(string).AssemblyQualifiedName, caption.Value);
            Assert.Null(tag.Result.Data);
            Assert.NotNull(tag.Result.Error.Message);
        }
    }
}
