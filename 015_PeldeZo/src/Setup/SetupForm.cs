/*
 * Lets the user edit comment settings for each open project. The constructor builds one
 * ProjectSettings per project and a tree node tagged with that project, both keyed by the same
 * project object in _settingsDict. Selecting a node loads that project's settings into the two
 * checkboxes. Leaving a node by mouse or keyboard, or pressing OK, copies the checkboxes back into
 * the dictionary entry. Nothing reaches the projects until SaveProjectSettings is called.
 */
using PassLib;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PeldeZo.Setup
{
    internal partial class SetupForm : PlForm
    {
        private Pass.AddIn.Core.CPAIAddIn _addin;
        /// <summary>
        /// Holds the working copy of each project's settings between tree selections; keys are the
        /// same objects stored in the node tags.
        /// </summary>
        private Dictionary<Pass.AddIn.Core.CPAIProject, ProjectSettings> _settingsDict;

        internal SetupForm(Pass.AddIn.Core.CPAIApplicationTools appTools, Pass.AddIn.Core.CPAIAddIn addin)
        {
            InitializeComponent();
            _addin = addin;

            // Load the opened projects:

            _settingsDict = new Dictionary<Pass.AddIn.Core.CPAIProject, ProjectSettings>();
            int i = 0;
            Pass.AddIn.Core.CPAIProject project;
            treeMain.ImageList = new ImageList();
            treeMain.ImageList.ColorDepth = ColorDepth.Depth32Bit;
            treeMain.ImageList.Images.Add("project", new System.Drawing.Icon(SetupResources.projectIcon, new System.Drawing.Size(16,16)));
            // EnumProjects is queried with index 0, 1, 2, ... until it returns null, so with three
            // open projects it is called four times.
            while ((project = appTools.EnumProjects(i++)) != null)
            {
                ProjectSettings settings = new ProjectSettings(addin, project);
                string name = project.GetProperty(Pass.AddIn.Core.ProjectProperties.PR_PRJNAME) as string;
                TreeNode node = treeMain.Nodes.Add(name);
                node.Tag = project;
                node.ImageIndex = node.SelectedImageIndex = treeMain.ImageList.Images.IndexOfKey("project");

                // Add throws if the same project object is returned twice.
                _settingsDict.Add(project, settings);
            }

            // Check if there is at least one opened project and then select that project:
            
            if (treeMain.Nodes.Count > 0)
            {
                // This programmatic selection raises AfterSelect, which loads the first project's
                // settings; BeforeSelect sees neither a mouse nor a keyboard action, so the
                // default checkbox values are not saved.
                treeMain.SelectedNode = treeMain.Nodes[0]; // Load the settings of the 1st opened project
            }
        }

        private void LoadSelectedSettings()
        {
            Pass.AddIn.Core.CPAIProject project = treeMain.SelectedNode.Tag as Pass.AddIn.Core.CPAIProject;
            if (project == null)
            {
                return;
            }

            string name = project.GetProperty(Pass.AddIn.Core.ProjectProperties.PR_PRJNAME) as string ?? string.Empty;
            lblSelectedProject.Text = string.Format(SetupResources.strSelectedProject, name);
            lblSelectedProject.Visible = true;

            ProjectSettings settings = _settingsDict[project];
            cbDiscardComments.Checked = settings.IsDiscardComments;
            cbResjsonComments.Checked = settings.UseResjsonComments;            
        }

        private void SaveSelectedSettings()
        {
            if (treeMain.SelectedNode == null)
            {
                return;
            }

            Pass.AddIn.Core.CPAIProject project = treeMain.SelectedNode.Tag as Pass.AddIn.Core.CPAIProject;
            if (project == null)
            {
                return;
            }
            ProjectSettings settings = _settingsDict[project];
            settings.IsDiscardComments = cbDiscardComments.Checked;
            settings.UseResjsonComments = cbResjsonComments.Checked;
        }

        public void SaveProjectSettings()
        {
            // Every project is written, including ones the user never selected, which get back the
            // values their ProjectSettings was built with.
            foreach (Pass.AddIn.Core.CPAIProject project in _settingsDict.Keys)
            {
                _settingsDict[project].SaveToProject(_addin, project);
            }           
        }

        private void treeMain_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            //Store the settings for the currently selected project when the user selects another via mouse click or keyboard:

            if (e.Action == TreeViewAction.ByMouse || e.Action == TreeViewAction.ByKeyboard)
            {
                // Saves the checkboxes into the project being left, before AfterSelect replaces
                // them with the next project's values.
                SaveSelectedSettings();
            }
        }

        private void treeMain_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Load the settings for the currently selected project:
            LoadSelectedSettings();
        }
               
        private void btnOk_Click(object sender, EventArgs e)
        {
            // The node still selected at OK is never left, so its edits are captured only here.
            SaveSelectedSettings();
        }
    }
}
