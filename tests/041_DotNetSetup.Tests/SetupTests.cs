using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DotNetSetup;
using Pass.AddIn.Core;
using Xunit;

namespace DotNetSetup.Tests
{
    public class SetupTests
    {
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        CPAIAddIn AddIn() => new CPAIAddIn { Name = "DnDotNet", DataFolder = Path.Combine(_dir, "data") };

        CPAIProject Project(string name, int id)
        {
            CPAIProject project = new CPAIProject { Name = name, Folder = Path.Combine(_dir, name) };
            project.SetProperty(ProjectProperties.PP_PROJECT_ID, id);
            return project;
        }

        static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        [Fact]
        public void SetupDialog_OkSavesProjectAndCommonSettings()
        {
            CPAIAddIn addin = AddIn();
            CPAIProject project = Project("Demo", 7);
            CPAIApplicationTools tools = new CPAIApplicationTools();
            tools.Projects.Add(project);
            tools.CurProject = project;

            using (SetupForm form = new SetupForm(tools, addin))
            {
                form.Show();
                Application.DoEvents();
                TreeView tree = Find<TreeView>(form, "treeMain");
                Assert.Equal(new[] { "Common", "Demo" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // The current project's first page (parser options) is shown.
                Assert.Equal("Parser Options", tree.SelectedNode.Text);
                Find<CheckBox>(form, "chkBitmaps").Checked = true;

                tree.SelectedNode = tree.Nodes[1].Nodes.Cast<TreeNode>().Single(n => n.Text == "Issue Handling");
                Layout.Check(form);
                Find<ComboBox>(form, "cmbMissingBaseForm").SelectedIndex = 2;

                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                Find<ListView>(form, "listExternalPaths").Items.Add("/opt/refs");

                Find<Button>(form, "btnOK").PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            ProjectSettings saved = new ProjectSettings();
            Assert.True(saved.Load(addin, project));
            Assert.True(saved.IsExtractBitmaps);
            Assert.Equal(ProjectSettings.IssueAction.Error, saved.IssueMissingBaseForm);
            Assert.Equal(ProjectSettings.IssueAction.Ignore, saved.IssueMissingControl);

            CommonSettings common = new CommonSettings();
            Assert.True(common.Load(addin));
            Assert.Equal(new[] { "/opt/refs" }, common.ExternalReferencesPaths);
        }

        [Fact]
        public void PropertyDialog_ShowsItsCaptions()
        {
            using (ExtendedPropertyDialog dialog = new ExtendedPropertyDialog("Text", "Label", true))
            {
                dialog.Show();
                Application.DoEvents();
                Layout.Check(dialog);
            }
        }

        [Fact]
        public void SetupDialog_CancelWritesNothing()
        {
            CPAIAddIn addin = AddIn();
            CPAIProject project = Project("Demo", 1);
            CPAIApplicationTools tools = new CPAIApplicationTools();
            tools.Projects.Add(project);
            tools.CurProject = project;

            using (SetupForm form = new SetupForm(tools, addin))
            {
                form.Show();
                Application.DoEvents();
                Find<CheckBox>(form, "chkBitmaps").Checked = true;
                form.Close();
            }

            Assert.False(File.Exists(project.GetResFile(addin, "ProjectSettings.xml")));
        }

        [Fact]
        public void ProjectSettings_RoundTripKeepsListsAndIssueActions()
        {
            CPAIAddIn addin = AddIn();
            CPAIProject project = Project("P", 1);
            ProjectSettings ps = new ProjectSettings();
            ps.CustomProperties.Add(new CustomProperty("Caption", "MyLib.Control", false));
            ps.ExcludedProperties.Add(new ExcludedProperty { Property = "Tag", Controltype = "*" });
            ps.BamlProperties.Add("Header");
            ps.IssueMissingContainerControl = ProjectSettings.IssueAction.DisableVisualEditing;
            ps.IssueMissingControl = ProjectSettings.IssueAction.Error;
            ps.Isusefilepath = true;
            ps.Signingfilepath = "key.snk";
            Assert.True(ps.Save(addin, project));

            ProjectSettings back = new ProjectSettings();
            Assert.True(back.Load(addin, project));
            CustomProperty cp = back.CustomProperties.Single();
            Assert.Equal(("Caption", "MyLib.Control", false), (cp.Property, cp.Controltype, cp.Localizable));
            Assert.Equal("Tag", back.ExcludedProperties.Single().Property);
            Assert.Equal(new[] { "Header" }, back.BamlProperties);
            // An empty excluded list written by this version stays empty (no defaults added).
            Assert.Empty(back.ExcludedBamlProperties);
            Assert.Equal(ProjectSettings.IssueAction.DisableVisualEditing, back.IssueMissingContainerControl);
            Assert.Equal(ProjectSettings.IssueAction.AbortParsingAssembly, back.IssueMissingControl);
            Assert.True(back.Isusefilepath);
            Assert.False(back.Isusedirpath);
            Assert.Equal("key.snk", back.Signingfilepath);
        }

        [Fact]
        public void ProjectSettings_OldFileGetsBamlDefaultsAndAutomationIdPair()
        {
            CPAIAddIn addin = AddIn();
            CPAIProject project = Project("Old", 1);
            string path = project.GetResFile(addin, "ProjectSettings.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            File.WriteAllText(path, "<ProjectSettings><ParserOptions><Option name=\"AutoSize\" value=\"false\"/></ParserOptions></ProjectSettings>");
            ProjectSettings ps = new ProjectSettings();
            Assert.True(ps.Load(addin, project));
            Assert.False(ps.IsEnabledAutoSize);
            Assert.True(ps.IsEnabledHideResource);
            Assert.Equal(new[] { "AutomationId", "AutomationProperties.AutomationId", "Command", "Style" }, ps.ExcludedBamlProperties);

            File.WriteAllText(path, "<ProjectSettings><ExcludedBamlProperties><Property Name=\"AutomationId\"/></ExcludedBamlProperties>"
                + "<IssueHandling><Option name=\"MissingControl\" value=\"bogus\"/></IssueHandling></ProjectSettings>");
            ps = new ProjectSettings();
            Assert.True(ps.Load(addin, project));
            Assert.Equal(new[] { "AutomationId", "AutomationProperties.AutomationId" }, ps.ExcludedBamlProperties);
            Assert.Equal(ProjectSettings.IssueAction.Unknown, ps.IssueMissingControl);
        }
    }
}
