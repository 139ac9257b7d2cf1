using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using PassHost;
using Xunit;

namespace Pass.AddIn.Framework.Tests
{
    public class AddInLoadingTests
    {
        static string Bin => Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin"));

        static void Config(string root, string folder, string text)
        {
            string dir = Directory.CreateDirectory(Path.Combine(root, folder)).FullName;
            File.WriteAllText(Path.Combine(dir, "a.paiconfig"), text);
        }

        [Fact]
        public void Load_TakesEnabledValidAddInsOnly_AndKnowsWhatTheyImplement()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string assembly = Path.Combine(Bin, "DnGloExport.dll");
            string good = "<addin class=\"DnGloExport.AddInComponent\" assembly=\"" + assembly + "\"><exportimport class=\"DnGloExport.ExportImportComponent\"/></addin>";
            Config(root, "good", good);
            Config(root, "backup$", good);
            Config(root, "off", good.Replace("<addin ", "<addin enabled=\"false\" "));
            Config(root, "missing", good.Replace("DnGloExport.ExportImportComponent", "DnGloExport.Nothing"));
            Config(root, "broken", "<addin");

            Host host = new Host();
            host.Load(root);

            LoadedAddIn addIn = Assert.Single(host.AddIns);
            Assert.Equal("Glossary Export", addIn.Init.Ident);
            Assert.Equal(2, host.AppTools.Log.Count(l => l.Key == ATLogType.AInternalDebug && l.Value.StartsWith("Error while detecting")));
            Assert.True(host.Implements(addIn, "Initialize"));
            Assert.False(host.Implements(addIn, "Setup"));
            Assert.Equal(new[] { "ExportImport" }, host.ComponentNames(addIn));
            Assert.Same(host.Component<ExportImport>(addIn), host.Component<ExportImport>(addIn));
        }

        [Fact]
        public void ConvertLcidToCultureInfo_MapsChineseNeutralIds()
        {
            CPAIApplicationTools tools = new CPAIApplicationTools();

            Assert.Equal("zh-Hans", CultureInfoLcidConversion.ConvertLcidToCultureInfo(tools, 4).Name);
            Assert.Equal("zh-Hant", CultureInfoLcidConversion.ConvertLcidToCultureInfo(tools, 31748, "zh-TW").Name);
            Assert.Equal("de-DE", CultureInfoLcidConversion.ConvertLcidToCultureInfo(tools, 1031).Name);
        }
    }
}
