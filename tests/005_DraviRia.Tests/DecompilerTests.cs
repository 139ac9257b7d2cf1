using System;
using System.CodeDom.Compiler;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using DnDotNet.ReflectionHelper;
using DnDotNet.WFControlModel;
using DraviRia;
using DraviRia.Ast;
using Mono.Cecil;
using Pass.AddIn.Core;
using ReflectionHelper;
using Xunit;

namespace DraviRia.Tests
{
    public class DecompilerTests
    {
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        const string FormCode = @"
using System.Windows.Forms;
namespace Demo
{
    public class MainForm : Form
    {
        private Button okButton;
        private Label greeting;
        private void InitializeComponent()
        {
            this.okButton = new Button();
            this.greeting = new Label();
            this.SuspendLayout();
            this.okButton.Location = new System.Drawing.Point(10, 40);
            this.okButton.Name = ""okButton"";
            this.okButton.Text = ""OK"";
            this.greeting.Name = ""greeting"";
            this.greeting.Text = ""Hello"";
            this.Controls.Add(this.greeting);
            this.Controls.Add(this.okButton);
            this.Name = ""MainForm"";
            this.Text = ""Main window"";
            this.ResumeLayout(false);
        }
    }
}";

        public DecompilerTests()
        {
            GlobalParseData gp = GlobalParseData.Singleton();
            gp.AppTools = new CPAIApplicationTools();
            gp.CustomFile = new CPAICustomFile { Project = new CPAIProject() };
            gp.InitializeParserSettings(new CPAIAddIn { Name = "DnDotNet", DataFolder = _dir }, null);

            string resources = Path.Combine(_dir, "x.resources");
            IBaseResourceWriter writer = DotNetHelper.GetResourcesWriter(resources, false);
            writer.AddResource("x", "y");
            writer.Close();
            DotNetHelper.Reset(null);
            DotNetHelper.PrepareFrameworkForResource(resources);
        }

        MethodDefinition CompileForm()
        {
            CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll" }, Path.Combine(_dir, "Demo.dll"));
            using (CodeDomProvider provider = CodeDomProvider.CreateProvider("CSharp"))
            {
                CompilerResults results = provider.CompileAssemblyFromSource(options, FormCode);
                Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>().Select(e => e.ToString())));
            }
            ModuleDefinition module = ModuleDefinition.ReadModule(options.OutputAssembly);
            return module.GetType("Demo.MainForm").Methods.Single(m => m.Name == "InitializeComponent");
        }

        static string Text(WFControl control) => DotNetHelper.GetObjectToString(control.GetStringProperty("Text").Obj);

        [Fact]
        public void CompiledForm_DecompiledIntoItsControlsAndTexts()
        {
            Decompiler decompiler = new Decompiler(CompileForm());
            BlockStatement block = decompiler.Decompile();
            Assert.NotEmpty(block.Expressions);

            WFControlList controls = new WFControlList();
            controls.Add(new WFControl("$this", typeof(System.Windows.Forms.Form).AssemblyQualifiedName));
            ControlModelFromCodeVisitor visitor = new ControlModelFromCodeVisitor(controls, decompiler.MetadataTokenContainer, null, GlobalParseData.Singleton().CommonSettings);
            StringCollection errors = new StringCollection();
            visitor.Execute(errors, block);

            Assert.Empty(visitor.Errors);
            WFControl ok = controls.Lookup("okButton");
            Assert.NotNull(ok);
            Assert.Equal("OK", Text(ok));
            Assert.Equal("$this", ok.Parent);
            Assert.Equal("Hello", Text(controls.Lookup("greeting")));
            Assert.Equal("Main window", Text(controls.Lookup("$this")));
            Assert.Equal("{X=10,Y=40}", DotNetHelper.GetObjectToString(ok.GetSimpleProperty("Location").Obj));

            string code = new CSharpWriterVisitor(decompiler.MetadataTokenContainer).ToCSharp(block, "");
            Assert.Contains("okButton", code);
        }
    }
}
