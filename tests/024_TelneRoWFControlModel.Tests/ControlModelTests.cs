using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DnDotNet.ReflectionHelper;
using DnDotNet.WFControlModel;
using Pass.AddIn.Core;
using ReflectionHelper;
using Xunit;

namespace WFControlModel.Tests
{
    class ListingVisitor : ICMVisitor
    {
        public List<string> Seen = new List<string>();
        public void VisitWFControl(WFControl wfc)
        {
            Seen.Add("control " + wfc.ResName);
            foreach (IWFProperty p in wfc.TranslatableStrings) p.Accept(this);
            foreach (IWFProperty p in wfc.SimpleProperties) p.Accept(this);
            foreach (IWFProperty p in wfc.ComplexProperties) p.Accept(this);
        }
        public void VisitWFSimpleProperty(WFSimpleProperty wfs) => Seen.Add("simple " + wfs.ID);
        public void VisitWFComplexProperty(WFComplexProperty wfc) => Seen.Add("complex " + wfc.ID);
        public void VisitWFBinaryProperty(WFBinaryProperty wfb) => Seen.Add("binary " + wfb.ID);
        public void VisitUnlinkedStringsList(WFPropertyList wpl) { }
        public void PostParseStep() { }
    }

    public class ControlModelTests
    {
        static readonly string ButtonType = typeof(Button).AssemblyQualifiedName;

        public ControlModelTests()
        {
            GlobalParseData gp = GlobalParseData.Singleton();
            gp.AppTools = new CPAIApplicationTools();
            gp.CustomFile = new CPAICustomFile { Project = new CPAIProject() };
            gp.InitializeParserSettings(new CPAIAddIn { Name = "DnDotNet", DataFolder = Path.GetTempPath() }, null);
        }

        [Fact]
        public void Model_SortsResourceEntriesOfAControl()
        {
            WFControl button = new WFControl("button1", ButtonType);
            button.AddResourceProperty("Text", "System.String", "OK");
            button.AddResourceProperty("Location", typeof(Point).AssemblyQualifiedName, new Point(10, 20));
            button.AddResourceProperty("Name", "System.String", "okButton");
            button.AddResourceProperty("Image", typeof(Bitmap).AssemblyQualifiedName, new Bitmap(2, 2));

            Assert.Equal("okButton", button.ResName);
            Assert.Equal("OK", button.GetStringProperty("Text").Obj);
            Assert.Equal(new Point(10, 20), button.GetSimpleProperty("Location").Obj);
            Assert.IsType<WFBinaryProperty>(button.GetSimpleProperty("Image"));
            Assert.Null(button.GetResourceProperty("Name"));

            WFControlList controls = new WFControlList();
            controls.Add(new WFControl("$this", typeof(Form).AssemblyQualifiedName));
            controls.Add(button);
            ListingVisitor visitor = new ListingVisitor();
            foreach (WFControl c in controls)
                c.Accept(visitor);
            Assert.Equal(new[] { "control $this", "control okButton", "simple Text", "simple Location", "binary Image" }, visitor.Seen);
            Assert.Same(button, controls.Lookup("button1"));
        }

        [Fact]
        public void SetData_FlagsOnlyRealChanges()
        {
            WFSimpleProperty text = new WFSimpleProperty("Text", "System.String", "OK");
            text.SetData("Cancel");
            Assert.True(text.changedFlag);
            Assert.Equal("Cancel", text.Obj);
            text.SetData("Cancel");
            Assert.False(text.changedFlag);
        }

        [Fact]
        public void ProbeAddControl_RecordsMissingAssemblies()
        {
            string resources = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".resources");
            IBaseResourceWriter writer = DotNetHelper.GetResourcesWriter(resources, false);
            writer.AddResource("x", "y");
            writer.Close();
            DotNetHelper.Reset(null);
            DotNetHelper.PrepareFrameworkForResource(resources);

            WFControlList controls = new WFControlList();
            Assert.True(controls.ProbeAddControl(new WFControl("button1", ButtonType)));
            WFControl missing = new WFControl("gauge1", "Nowhere.Gauge, Nowhere.Controls, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            Assert.False(controls.ProbeAddControl(missing));
            Assert.Equal(ResolvingFlags.UnresovledDependecy, missing.ResolveState);
            Assert.True(controls.ContainsKey("gauge1"));
            DotNetHelper.DoneFramework();
        }
    }
}
