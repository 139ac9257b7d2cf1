using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PassHost;
using Xunit;

namespace DnGloExport.Tests
{
    public class GloExportTests
    {
        static readonly Host Host = LoadHost();

        static Host LoadHost()
        {
            Host host = new Host();
            host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin"));
            return host;
        }

        [Fact]
        public void Export_WritesCheckedStringsAsUnicodeGlossary()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string source = Path.Combine(dir, "app.xlf");
            File.WriteAllText(source, "<xliff version=\"1.2\" xmlns=\"urn:oasis:names:tc:xliff:document:1.2\"><file source-language=\"en-US\" tool-id=\"MAT\"><header><tool tool-id=\"MAT\" tool-company=\"Microsoft\"/></header><body>"
                + "<trans-unit id=\"A\"><source>Open\tfile</source></trans-unit>"
                + "<trans-unit id=\"B\"><source>Close</source></trans-unit>"
                + "<trans-unit id=\"C\"><source>Not translated</source></trans-unit></body></file></xliff>");
            string glo = Path.Combine(dir, "out.glo");

            int rc = Host.Export(Host.Find("DnGloExport"), glo, Host.Find("DnMetroXliffParser"), source, 1036,
                new Dictionary<string, string> { { "A", "Ouvrir\nfichier" }, { "B", "Fermer" } });

            Assert.Equal(0, rc);
            byte[] bytes = File.ReadAllBytes(glo);
            Assert.Equal(new byte[] { 0xFF, 0xFE }, new[] { bytes[0], bytes[1] });
            Assert.Equal("9 1\t12 1\r\nOpen\\tfile\tOuvrir\\nfichier\r\nClose\tFermer\r\n", Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2));
        }
    }
}
