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

        const string LocalizedFormCode = @"
using System.Windows.Forms;
namespace Demo
{
    public class MainForm : Form
    {
        private Panel panel;
        private Button okButton;
        private Label greeting;
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.panel = new Panel();
            this.okButton = new Button();
            this.greeting = new Label();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            this.panel.Controls.AddRange(new Control[] { this.greeting, this.okButton });
            resources.ApplyResources(this.panel, ""panel"");
            this.panel.Name = ""panel"";
            resources.ApplyResources(this.okButton, ""okButton"");
            this.okButton.Name = ""okButton"";
            resources.ApplyResources(this.greeting, ""greeting"");
            this.greeting.Name = ""greeting"";
            resources.ApplyResources(this, ""$this"");
            this.Controls.Add(this.panel);
            this.Name = ""MainForm"";
            this.ResumeLayout(false);
        }
    }
}";

        MethodDefinition CompileForm(string code = FormCode)
        {
            CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll" }, Path.Combine(_dir, "Demo.dll"));
            using (CodeDomProvider provider = CodeDomProvider.CreateProvider("CSharp"))
            {
                CompilerResults results = provider.CompileAssemblyFromSource(options, code);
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
    
        [Fact]
        public void LocalizedForm_TextsComeFromItsResources()
        {
            string path = Path.Combine(_dir, "MainForm.resources");
            IBaseResourceWriter writer = DotNetHelper.GetResourcesWriter(path, false);
            writer.AddResource("okButton.Text", "OK");
            writer.AddResource("greeting.Text", "Hello");
            writer.AddResource("$this.Text", "Main window");
            writer.AddResource("unused.Text", "Left over");
            writer.Close();

            Decompiler decompiler = new Decompiler(CompileForm(LocalizedFormCode));
            BlockStatement block = decompiler.Decompile();
            // The array built for AddRange is one value: its element stores are folded into it.
            NewArrayExpression array = block.Expressions.OfType<MethodCallExpression>().SelectMany(c => c.Arguments).OfType<NewArrayExpression>().Single();
            Assert.Equal(2, array.Initializer.Count);

            WFControlList controls = new WFControlList();
            controls.Add(new WFControl("$this", typeof(System.Windows.Forms.Form).AssemblyQualifiedName));
            ControlModelFromCodeVisitor visitor;
            using (FileStream fs = File.OpenRead(path))
                visitor = new ControlModelFromCodeVisitor(controls, decompiler.MetadataTokenContainer, new ResourceReaderWriter.ResourcesReader(fs, DotNetCoreSupport.Common.DotNetVersion.Framework40), GlobalParseData.Singleton().CommonSettings);
            visitor.Execute(new StringCollection(), block);

            Assert.Empty(visitor.Errors);
            Assert.True(visitor.ApplyResourcesFound);
            Assert.Equal(DnDotNet.ReflectionHelper.ResourceReaderScheme.Framework2X, visitor.ResourceReaderScheme);
            Assert.Equal("OK", Text(controls.Lookup("okButton")));
            Assert.Equal("Hello", Text(controls.Lookup("greeting")));
            Assert.Equal("Main window", Text(controls.Lookup("$this")));
            Assert.Equal("panel", controls.Lookup("greeting").Parent);
            Assert.Equal((1, 2), (controls.Lookup("greeting").Order, controls.Lookup("okButton").Order));
            Assert.Equal("$this", controls.Lookup("panel").Parent);
            Assert.Equal("unused.Text", visitor.GetUnlinkedStrings().Single().ID);
        }

        [Fact]
        public void Comparison_IsOneValueForTheCallOrStoreThatTakesIt()
        {
            Decompiler decompiler = new Decompiler(CompileForm(FormCode.Replace("this.ResumeLayout(false);",
                "this.okButton.Visible = this.okButton.TabIndex == 0; bool first = this.greeting.TabIndex == 1; this.greeting.Visible = first; this.ResumeLayout(false);")));
            BlockStatement block = decompiler.Decompile();

            MethodCallExpression visible = block.Expressions.OfType<MethodCallExpression>().Single(c => c.Arguments.FirstOrDefault() is BinaryOperationExpression);
            Assert.Equal("okButton", ((FieldReferenceExpression)visible.TargetObject).Name);
            Assert.Equal("ceq", ((BinaryOperationExpression)visible.Arguments[0]).Instruction);
            Assert.IsType<BinaryOperationExpression>(block.Expressions.OfType<AssignExpression>().Single(a => a.Target is LocalVariableExpression).Value);
        }

        [Fact]
        public void CodeDataContainer_KeepsTreeAndTokensThroughSerialization()
        {
            Decompiler decompiler = new Decompiler(CompileForm());
            BlockStatement block = decompiler.Decompile();
            string code = new CSharpWriterVisitor(decompiler.MetadataTokenContainer).ToCSharp(block, "");

            CodeDataContainer back = new CodeDataContainer(new CodeDataContainer(block, decompiler.MetadataTokenContainer).Serialize());
            Assert.Equal(code, new CSharpWriterVisitor(back.MetadataTokenContainer).ToCSharp(back.Block, ""));
        }
    }
}
