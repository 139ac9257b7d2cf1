using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using DnDotNet.ReflectionHelper;
using DotNetCoreSupport.Common;
using Mono.Cecil;
using Pass.AddIn.Core;
using ReflectionHelper;
using Xunit;

namespace ReflectionHelper.Tests
{
    [Collection("DotNetHelper")]
    public class ReflectionHelperTests
    {
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public ReflectionHelperTests()
        {
            GlobalParseData gp = GlobalParseData.Singleton();
            gp.AppTools = new CPAIApplicationTools();
            gp.CustomFile = new CPAICustomFile { Project = new CPAIProject() };
        }

        /// <summary>An assembly written with Cecil that references the given assemblies.</summary>
        string Assembly(string name, string runtime, params string[] references)
        {
            AssemblyDefinition asm = AssemblyDefinition.CreateAssembly(new AssemblyNameDefinition(name, new Version(1, 0)), name, ModuleKind.Dll);
            asm.MainModule.RuntimeVersion = runtime;
            foreach (string reference in references)
                asm.MainModule.AssemblyReferences.Add(AssemblyNameReference.Parse(reference));
            string path = Path.Combine(_dir, name + ".dll");
            asm.Write(path);
            return path;
        }

        static FrameworkVersion Detect(string path) => FrameworkDependencies.GetFrameworkDependency(new FrameworkVersionStore(AssemblyDefinition.ReadAssembly(path)));

        [Fact]
        public void FrameworkOfAssembly_DetectedFromItsReferences()
        {
            FrameworkVersion classic = Detect(typeof(ReflectionHelperTests).Assembly.Location);
            Assert.Equal(DotNetVersion.Framework40, classic.Version);
            Assert.False(classic.IsCore);
            Assert.True(classic.DllsAvailable);

            FrameworkVersion core = Detect(Assembly("CoreApp", "v4.0.30319",
                "System.Runtime, Version=8.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
                "mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"));
            Assert.Equal(DotNetVersion.NET80, core.Version);
            Assert.True(core.IsCore);

            // netstandard 2.0 alone counts as the classic framework when the runtime is v4.
            FrameworkVersion standard = Detect(Assembly("StdLib", "v4.0.30319", "netstandard, Version=2.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51"));
            Assert.Equal(DotNetVersion.Framework40, standard.Version);
        }

        [Fact]
        public void FrameworkVersion_SavedWithTheSourceFileAndReadBack()
        {
            CPAICustomFile file = new CPAICustomFile();
            FrameworkVersionStore.SaveToSourceProperties(file, new FrameworkVersion { Version = DotNetVersion.NET60, IsCore = true, VersionText = "6.0.0.0" });

            FrameworkVersionStore store = new FrameworkVersionStore(null, new CPAIResource(file, "", "", 0));
            Assert.Equal(DotNetVersion.NET60, store.Framework.Version);
            Assert.True(store.Framework.IsCore);
            Assert.False(store.Framework.DllsAvailable);
        }

        [Fact]
        public void PrepareFrameworkForResource_ReadsTheReaderTypeAndBridgesTypes()
        {
            string path = Path.Combine(_dir, "Strings.resources");
            IBaseResourceWriter writer = DotNetHelper.GetResourcesWriter(path, true);
            writer.AddResource("Title", "Main");
            writer.AddResource("Origin", new System.Drawing.Point(1, 2));
            writer.AddResourceButSkipDuplicates("title", "ignored");
            writer.Close();

            DotNetHelper.Reset(null);
            FrameworkVersion fw = DotNetHelper.PrepareFrameworkForResource(path);
            Assert.Equal(DotNetVersion.Framework40, fw.Version);
            Assert.False(DotNetHelper.IsCore);

            IDotNetType button = DotNetHelper.GetDotNetTypeFullyQualified(typeof(System.Windows.Forms.Button).AssemblyQualifiedName);
            Assert.Equal("System.Windows.Forms.Button", button.GetFullName());
            DotNetHelper.DoneFramework();

            using (ResourceReader reader = new ResourceReader(path))
            {
                Hashtable entries = new Hashtable();
                foreach (DictionaryEntry e in reader)
                    entries.Add(e.Key, e.Value);
                Assert.Equal(2, entries.Count);
                Assert.Equal("Main", entries["Title"]);
                Assert.Equal(new System.Drawing.Point(1, 2), entries["Origin"]);
            }

            File.WriteAllText(path, "not a resources file");
            Assert.Throws<InvalidDataException>(() => DotNetHelper.PrepareFrameworkForResource(path));
        }

        [Fact]
        public void ParserSettings_ProjectListsShapeTheParsedProperties()
        {
            CPAIAddIn addin = new CPAIAddIn { Name = "DnDotNet", DataFolder = Path.Combine(_dir, "data") };
            CPAIProject project = new CPAIProject { Name = "P", Folder = Path.Combine(_dir, "P") };
            DotNetSetup.ProjectSettings ps = new DotNetSetup.ProjectSettings();
            ps.CustomProperties.Add(new DotNetSetup.CustomProperty("Caption", "MyLib.Gauge", true));
            ps.ExcludedProperties.Add(new DotNetSetup.ExcludedProperty { Property = "ToolTipText", Controltype = "*" });
            ps.ExcludedProperties.Add(new DotNetSetup.ExcludedProperty { Property = "Text", Controltype = "MyLib.Gauge" });
            ps.Save(addin, project);

            GlobalParseData gp = GlobalParseData.Singleton();
            gp.InitializeParserSettings(addin, project);

            Assert.True(gp.ParseProps.Contains("Text", "System.Windows.Forms.Button, System.Windows.Forms"));
            Assert.True(gp.ParseProps.Contains("Caption", "MyLib.Gauge, MyLib, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
            Assert.False(gp.ParseProps.Contains("Caption", "System.Windows.Forms.Button, System.Windows.Forms"));
            Assert.False(gp.ParseProps.Contains("ToolTipText", "System.Windows.Forms.Button, System.Windows.Forms"));
            // Not localizable defaults are known but handled as values.
            Assert.False(gp.ParseProps.TreatAsComplexProperty("Margin", "System.Windows.Forms.Button, System.Windows.Forms"));
            Assert.True(gp.ParseExclusionProps.Contains("Text", "MyLib.Gauge, MyLib, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
            Assert.False(gp.ParseExclusionProps.Contains("Text", "System.Windows.Forms.Button, System.Windows.Forms"));
        }

        [Fact]
        public void ParseInfos_ReportListsMissingReferencesPerResource()
        {
            DnDotNet.ProblemReport.ParseInfoCollector infos = new DnDotNet.ProblemReport.ParseInfoCollector();
            infos.NewResource("MainForm");
            infos.SetResourceReaderScheme(ResourceReaderScheme.Framework2X);
            infos.AddMissingReference("Nowhere.Gauge, Nowhere.Controls, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", ResolvingFlags.Unresolved);
            infos.AddExceptionLogEntry("Type not found", "gauge1", "TypeProbe");

            Assert.Equal(new[] { "Nowhere.Gauge, Nowhere.Controls, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" }, infos.GetMissingTypes());
            Assert.Equal(new[] { "Nowhere.Controls, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" }, infos.GetMissingAssemblies());

            string path = Path.Combine(_dir, "report.html");
            DnDotNet.ReportStreamWriter report = new DnDotNet.ReportStreamWriter(path, false);
            infos.GenerateReport("MainForm", report);
            infos.GenerateReport("OtherForm", report);
            // A collapsible section inside another: each header toggles its own block.
            report.WriteCollapsableSectionStart("Outer");
            report.WriteCollapsableSectionStart("Inner");
            report.WriteCollapsableSectionEnd();
            report.WriteCollapsableSectionEnd();
            report.Close();

            string html = File.ReadAllText(path);
            Assert.StartsWith("<html>", html);
            Assert.Contains("Resource Reader Scheme: Framework2X", html);
            Assert.Contains("Nowhere.Gauge (Unresolved)", html);
            Assert.Contains("gauge1", html);
            Assert.Contains("openClose('a1')\" style=\"cursor:hand; cursor:pointer\"><b><u>Outer", html);
            Assert.Contains("openClose('a2')\" style=\"cursor:hand; cursor:pointer\"><b><u>    Inner", html);
        }

        [Fact]
        public void BinaryResources_HandedToTheHostAsTheSettingsAllow()
        {
            GlobalParseData gp = GlobalParseData.Singleton();
            CPAICustomFile file = new CPAICustomFile { Project = new CPAIProject() };
            gp.CustomFile = file;
            byte[] png = { 0x89, 0x50, 0x4E, 0x47 };

            gp.ProjectSettings.IsExtractBitmaps = false;
            gp.ProjectSettings.IsExtractBinaries = true;
            Assert.Same(png, BinaryResourceHelper.BinaryResourceToFromPassolo("logo.png", png, enmParsingTypes.PARSING_TYPE_SCAN_FILE));
            Assert.Empty(file.Resources);

            BinaryResourceHelper.BinaryResourceToFromPassolo("data.bin", new byte[] { 1, 2 }, enmParsingTypes.PARSING_TYPE_SCAN_FILE);
            gp.ProjectSettings.IsExtractBitmaps = true;
            BinaryResourceHelper.BinaryResourceToFromPassolo("logo.png", png, enmParsingTypes.PARSING_TYPE_SCAN_FILE);

            Assert.Equal(new[] { "data.bin", "logo.png" }, file.Resources.Select(r => r.ID));
            Assert.Equal("Png", file.Resources[1].Type);
            Assert.Equal(png, file.Resources[1].Data.GetMem());
        }
    }
}
