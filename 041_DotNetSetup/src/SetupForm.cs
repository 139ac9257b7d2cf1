/*
 * Settings dialog with a tree holding one common node and one node per open project, each with
 * page nodes, plus a panel that shows the page of the selected node. SetupForm_Load loads the
 * common settings and a ProjectSettings for each project before building their nodes, because
 * AddPageNodeToTree looks each project's settings up in the dictionary. Leaving a page, by
 * selecting another node or pressing OK, first collects its data, and a rejected page blocks the
 * move or the close. OK saves only settings marked modified; Cancel saves nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Pass.AddIn.Core;
using PassLib;

namespace DotNetSetup
{
    public class SetupForm : PlForm
    {
        private CPAIApplicationTools _ApplicationTools;
        private CPAIAddIn _Addin;
        private CommonSettings _CommonSettings;
        /// <summary>
        /// Filled in SetupForm_Load with one entry per enumerated project, then read by
        /// AddPageNodeToTree and btnOK_Click.
        /// </summary>
        private Dictionary<CPAIProject, ProjectSettings> _ProjectSettings;
        private ImageList _ImageList;

        private IContainer components;
        private TreeView treeMain;
        private Panel panelData;
        private Button btnOK;
        private Button btnCancel;

        public SetupForm(CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            InitializeComponent();
            _ApplicationTools = apptools;
            _Addin = addin;

            // Images are keyed by name: common and project here, and page icons added later under
            // the page's display text.
            _ImageList = new ImageList();
            /// use 32 bit to make the icon image look sharper
            _ImageList.ColorDepth = ColorDepth.Depth32Bit;
            /// add images of specific size which will end up in almost fuzzy image
            _ImageList.Images.Add("common", new Icon(Properties.Resources.iconCommon, new System.Drawing.Size(16, 16)));
            _ImageList.Images.Add("project", new Icon(Properties.Resources.iconProject, new System.Drawing.Size(16, 16)));
            treeMain.ImageList = _ImageList;
        }

        private void SetupForm_Load(object sender, EventArgs e)
        {
            TreeNode active = null;
            // With no current project curId stays 0, so a project page is preselected only when a
            // project's id is 0; otherwise the common page chosen below stays active.
            int curId = 0;
            CPAIProject curProject = _ApplicationTools.GetCurProject();
            if (curProject != null)
                curId = (int)curProject.GetProperty(ProjectProperties.PP_PROJECT_ID);

            Font normalFont = new Font(treeMain.Font, FontStyle.Regular);

            _CommonSettings = new CommonSettings();
            _CommonSettings.Load(_Addin);

            _ProjectSettings = new Dictionary<CPAIProject, ProjectSettings>();

            TreeNode node = treeMain.Nodes.Add(DotNetSetup.Properties.Resources.strCommon);
            node.Tag = null;
            node.ImageIndex = node.SelectedImageIndex = _ImageList.Images.IndexOfKey("common");
            active = AddPageNodeToTree(node, SetupPageType.GlobalExternalReferences);
            foreach (TreeNode n in node.Nodes)
                n.NodeFont = normalFont;
            node.Expand();

            // Projects are fetched by index until EnumProjects returns null, up to 99 projects.
            for (int i = 0; i < 99; ++i)
            {
                CPAIProject project = _ApplicationTools.EnumProjects(i);

                if (project == null)
                    break;

                // load project settings (per-project file)
                ProjectSettings ps = new ProjectSettings();
                ps.Load(_Addin, project);
                // Must be stored before the AddPageNodeToTree calls below, which index this
                // dictionary with the node's project.
                _ProjectSettings[project] = ps;

                string p = project.GetProperty(ProjectProperties.PP_NAME) as string;
                node = treeMain.Nodes.Add(p);
                node.Tag = project;
                node.ImageIndex = node.SelectedImageIndex = _ImageList.Images.IndexOfKey("project");
                node.NodeFont = new Font(treeMain.Font, FontStyle.Bold);

                // fill the nodes with pages
                AddPageNodeToTree(node, SetupPageType.ParserOptions);
                AddPageNodeToTree(node, SetupPageType.ProjectExternalReferences);
                AddPageNodeToTree(node, SetupPageType.CustomProperties);
                AddPageNodeToTree(node, SetupPageType.ExcludedProperties);
                AddPageNodeToTree(node, SetupPageType.BamlProperties);
                AddPageNodeToTree(node, SetupPageType.ExcludedBamlProperties);
                AddPageNodeToTree(node, SetupPageType.Signing);
                AddPageNodeToTree(node, SetupPageType.IssueHandling);
                AddPageNodeToTree(node, SetupPageType.Logging);
                foreach (TreeNode n in node.Nodes)
                    n.NodeFont = normalFont;

                // node.Nodes[0] is the ParserOptions page added first above, so the current
                // project opens on its parser options.
                if ((int)project.GetProperty(ProjectProperties.PP_PROJECT_ID) == curId)
                    active = node.Nodes[0];

                node.Expand();
            }

            if (active != null)
                treeMain.SelectedNode = active;

        }

        /// <summary>
        /// A null Tag on the parent marks the common node; the new node's Tag becomes a
        /// SetupPageTag that treeMain_AfterSelect later turns into a page.
        /// </summary>
        private TreeNode AddPageNodeToTree(TreeNode parentNode, SetupPageType type)
        {
            CPAIProject project = parentNode.Tag as CPAIProject;

            // create page data
            SetupPageTag sp = new SetupPageTag(type, project);
            // assign common or project settings according to node's project
            if (project == null)
                sp.CommonSettings = _CommonSettings;
            else
                sp.ProjectSettings = _ProjectSettings[project];

            // create page's node
            TreeNode node = parentNode.Nodes.Add(sp.ToString());
            // Icons are cached under the page's text: the first page of each kind scales its icon
            // to 16 by 16 and later pages reuse it. When GetIcon returns null the node keeps the
            // tree's default image.
            int imgIndex = _ImageList.Images.IndexOfKey(sp.ToString());
            /// imgIndex is -1 if not found
            if(imgIndex <0)
            {
                /// scale the icon and add it to the image list
                Icon scaledIcon = sp.GetIcon();
                if (scaledIcon != null) 
                    scaledIcon = new System.Drawing.Icon(scaledIcon, new System.Drawing.Size(16, 16));

                if (scaledIcon != null)
                {
                    _ImageList.Images.Add(sp.ToString(), scaledIcon);
                    imgIndex = _ImageList.Images.IndexOfKey(sp.ToString());
                }
            }
            /// only when we have a valid index set it as the icon
            if (imgIndex >=0)
            {
                node.ImageIndex = imgIndex;
                node.SelectedImageIndex = imgIndex;
            }

            node.Tag = sp;

            return node;
        }

        /// <summary>
        /// Returns false only when the shown page's GetData rejects its input; an empty panel
        /// counts as success. Every successful call invokes SetModified on the page, whether or not
        /// anything was changed.
        /// </summary>
        private bool GetCurrentPageData()
        {
            if (panelData.Controls.Count > 1)
                throw new Exception("The data panel in .Net parser setup contains more than one controls.");

            SetupPageBase page = null;
            if (panelData.Controls.Count == 1)
                page = panelData.Controls[0] as SetupPageBase;

            if (page != null && !page.GetData())
                return false;

            if (page != null)
                page.SetModified();

            return true;
        }

        private void treeMain_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Cancelling keeps the user on the page whose data failed.
            if (!GetCurrentPageData())
                e.Cancel = true;
        }

        /// <summary>
        /// Common and project header nodes carry null or a CPAIProject in Tag, so the cast fails
        /// and the panel is left empty.
        /// </summary>
        private void treeMain_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SetupPageBase curPage = null;
            SetupPageTag tag = e.Node.Tag as SetupPageTag;

            if (tag != null)
                curPage = tag.GetSetupPage();

            if (panelData.Controls.Count > 1)
                throw new Exception("The data panel in .Net parser setup contains more than one controls.");

            if (panelData.Controls.Count > 0)
                panelData.Controls.Clear();

            if (curPage != null)
                panelData.Controls.Add(curPage);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!GetCurrentPageData())
            {
                // None keeps the modal dialog open so the rejected page can be corrected.
                DialogResult = DialogResult.None;
                return;
            }

            if (_CommonSettings.Modified)
                _CommonSettings.Save(_Addin);

            foreach (KeyValuePair<CPAIProject, ProjectSettings> ps in _ProjectSettings)
            {
                CPAIProject project = ps.Key;
                ProjectSettings pcs = ps.Value;

                if (pcs.Modified)
                    pcs.Save(_Addin, project);
            }

            // btnOK has no DialogResult of its own, so setting it here is what closes the dialog.
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SetupForm));
            this.treeMain = new TreeView();
            this.panelData = new Panel();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // treeMain
            // 
            resources.ApplyResources(this.treeMain, "treeMain");
            this.treeMain.Name = "treeMain";
            this.treeMain.BeforeSelect += new TreeViewCancelEventHandler(this.treeMain_BeforeSelect);
            this.treeMain.AfterSelect += new TreeViewEventHandler(this.treeMain_AfterSelect);
            // 
            // panelData
            // 
            resources.ApplyResources(this.panelData, "panelData");
            this.panelData.Name = "panelData";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // SetupForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.panelData);
            this.Controls.Add(this.treeMain);
            this.Name = "SetupForm";
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.SetupForm_Load);
            this.ResumeLayout(false);
        }
    }

}
