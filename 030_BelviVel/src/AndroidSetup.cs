using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BelviVel
{
	/// <summary>
	///  Add-in setup dialog class
	/// </summary>
	public class AndroidSetup : PassLib.PlForm
	{
		/// <summary>
		/// Reference to the application tools
		/// </summary>
		private CPAIApplicationTools _ApplicationTools;

		/// <summary>
		/// Reference to the add-in
		/// </summary>
		private CPAIAddIn _Addin;

		/// <summary>
		/// A dictionary to store every project´s settings
		/// </summary>
		private Dictionary<CPAIProject, ProjectSettings> _ProjectSettings;

		/// <summary>
		/// The image list
		/// </summary>
		private ImageList _ImageList;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Panel panelData;
		private System.Windows.Forms.TreeView treeMain;
		private System.Windows.Forms.Label labelNoProject;

		/// <summary>
		/// initialize tree display
		/// </summary>
		/// <param name="apptools">
		/// Reference to the application tools
		/// </param>
		/// <param name="addin">
		/// Reference to the add-in
		/// </param>
		public AndroidSetup(CPAIApplicationTools apptools, CPAIAddIn addin)
		{
			InitializeComponent();
			_ApplicationTools = apptools;
			_Addin = addin;
			// instanciate image list
			_ImageList = new ImageList();
			_ImageList.ColorDepth = ColorDepth.Depth32Bit;
			_ImageList.Images.Add("project", new Icon(Icons.project, new Size(16, 16)));
			treeMain.ImageList = _ImageList;
			// find current project
			TreeNode selectedProject = null;
			// Stays 0 when no project is current.
			int curProjId = 0;
			CPAIProject curProj = _ApplicationTools.GetCurProject();
			if (curProj != null)
				curProjId = (int)curProj.GetProperty(ProjectProperties.ProjectId);
			// build tree
			Font normalFont = new Font(treeMain.Font, FontStyle.Regular);
			_ProjectSettings = new Dictionary<CPAIProject, ProjectSettings>();
			// Projects are enumerated until EnumProjects returns null, and at most 99 are listed.
			for (int i = 0; i < 99; i++)
			{
				// enum projects
				CPAIProject curProject = apptools.EnumProjects(i);
				if (curProject == null)
					break;
				// read project settings
				ProjectSettings settings = new ProjectSettings();
				// Settings must be in the dictionary before AddPageNodeToTree runs, because it
				// looks them up by project.
				settings.Load(addin, curProject);
				_ProjectSettings[curProject] = settings;
				// create node for prject
				String key = curProject.GetProperty(ProjectProperties.ProjectFileName) as String;
				TreeNode projectNode = treeMain.Nodes.Add(key);
				projectNode.Tag = curProject;
				projectNode.NodeFont = new Font(treeMain.Font, FontStyle.Bold);
				projectNode.ImageIndex = projectNode.SelectedImageIndex = _ImageList.Images.IndexOfKey("project");
				// add pages
				AddPageNodeToTree(projectNode, SetupPageType.Signing);
				foreach (TreeNode node in projectNode.Nodes)
					node.NodeFont = normalFont;
				// check if this project is current project
				if ((int)curProject.GetProperty(ProjectProperties.ProjectId) == curProjId)
					selectedProject = projectNode.Nodes[0];
				// Expand this project
				projectNode.Expand();
			}
			// Is any project loaded, If so, then select this project's first page
			if (selectedProject != null)
			{
				// Setting SelectedNode raises BeforeSelect and AfterSelect, which put the page
				// into the data panel.
				treeMain.SelectedNode = selectedProject;
				labelNoProject.Visible = false;
			}
			else
			{
				// This shows whenever no listed project matched the current one, even if other
				// projects were added.
				labelNoProject.Visible = true;
			}
		}

		/// <summary>
		/// Add page node to tree
		/// </summary>
		/// <param name="parentNode">The project node</param>
		/// <param name="type">The page type</param>
		private TreeNode AddPageNodeToTree(TreeNode parentNode, SetupPageType type)
		{
			CPAIProject project = parentNode.Tag as CPAIProject;
			SetupPageTag setupPageTag = new SetupPageTag(type, project);
			if (project == null)
			{
				// The parent node's Tag holds no project, so no page is added.
				return null;
			}
			setupPageTag.ProjectSettings = _ProjectSettings[project];
			TreeNode pageNode = parentNode.Nodes.Add(setupPageTag.ToString());
			// The page caption is both the node text and the image key, so each page type's icon
			// goes into the list only once.
			int iconIndex = _ImageList.Images.IndexOfKey(setupPageTag.ToString());
			if (iconIndex < 0)
			{
				// create page icon
				Icon image = setupPageTag.GetIcon();
				if (image != null)
					image = new Icon(image, new Size(16, 16));
				if (image != null)
				{
					_ImageList.Images.Add(setupPageTag.ToString(), image);
					iconIndex = _ImageList.Images.IndexOfKey(setupPageTag.ToString());
				}
			}
			if (iconIndex >= 0)
			{
				pageNode.ImageIndex = iconIndex;
				pageNode.SelectedImageIndex = iconIndex;
			}
			// set pageNode's tag
			pageNode.Tag = setupPageTag;
			return pageNode;
		}

		/// <summary>
		/// Get Current Page's data.
		/// </summary>
		/// <returns>
		/// true if successful
		/// </returns>
		private bool GetCurrentPageData()
		{
			// The panel holds at most one page; more than one breaks that rule.
			if (panelData.Controls.Count > 1)
			{
				throw new System.Exception("The data panel in Android parser setup contains more than one controls.");
			}
			// if there is one page and it's displaying, get page's data
			SetupPageBase setupPage = null;
			if (panelData.Controls.Count == 1)
				setupPage = panelData.Controls[0] as SetupPageBase;
			if ((setupPage != null) && (!setupPage.GetData()))
				return false;
			// When no page is shown, there is nothing to read, so this counts as success.
			return true;
		}

		/// <summary>
		/// Before select event of the main tree
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void treeMain_BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			// get page's data
			if (!GetCurrentPageData())
			{
				// The selection stays on the current page so input that failed to read back is not
				// lost.
				e.Cancel = true;
				return;
			}
		}

		/// <summary>
		/// After select the other page
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void treeMain_AfterSelect(object sender, TreeViewEventArgs e)
		{
			SetupPageBase setupPage = null;
			// set page's data to be editted
			SetupPageTag setupPageTag = e.Node.Tag as SetupPageTag;
			if (setupPageTag != null)
			{
				setupPage = setupPageTag.GetSetupPage();
			}
			if (panelData.Controls.Count > 1)
			{
				throw new System.Exception("The data panel in .Net parser setup contains more than one controls.");
			}
			// remove old page
			if (panelData.Controls.Count > 0)
			{
				// Clear removes the page without disposing it. The page stays cached in its tag,
				// so selecting it again shows the same instance with its edits.
				panelData.Controls.Clear();
			}
			// add new page
			if (setupPage != null)
			{
				panelData.Controls.Add(setupPage);
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// get data from current page
			if (!GetCurrentPageData())
			{
				// btnOK has no DialogResult of its own, so None keeps the dialog open on bad
				// input.
				this.DialogResult = DialogResult.None;
				return;
			}
			// save all project settings if modified
			foreach (KeyValuePair<CPAIProject, ProjectSettings> pSetting in _ProjectSettings)
			{
				CPAIProject curProject = pSetting.Key;
				ProjectSettings settings = pSetting.Value;
				// Only settings marked modified are written back.
				if (settings.Modified)
					settings.Save(_Addin, curProject);
			}
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AndroidSetup));
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.panelData = new System.Windows.Forms.Panel();
			this.treeMain = new System.Windows.Forms.TreeView();
			this.labelNoProject = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// panelData
			// 
			resources.ApplyResources(this.panelData, "panelData");
			this.panelData.Name = "panelData";
			// 
			// treeMain
			// 
			resources.ApplyResources(this.treeMain, "treeMain");
			this.treeMain.Name = "treeMain";
			this.treeMain.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeMain_BeforeSelect);
			this.treeMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeMain_AfterSelect);
			// 
			// labelNoProject
			// 
			resources.ApplyResources(this.labelNoProject, "labelNoProject");
			this.labelNoProject.Name = "labelNoProject";
			// 
			// AndroidSetup
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labelNoProject);
			this.Controls.Add(this.panelData);
			this.Controls.Add(this.treeMain);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Name = "AndroidSetup";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}

	/// <summary>
	/// Tree-node tag for one page of one project; it creates the page on first use and then reuses
	/// it.
	/// </summary>
	internal class SetupPageTag
	{
		private SetupPageType Type { get; set; }

		private CPAIProject Project { get; set; }

		private SetupPageBase Page { get; set; }

		/// <summary>
		/// Must be set before the first GetSetupPage call, because the page is built from it.
		/// </summary>
		public ProjectSettings ProjectSettings { get; set; }

		internal SetupPageTag(SetupPageType type, CPAIProject project)
		{
			this.Type = type;
			this.Project = project;
			this.Page = null;
			this.ProjectSettings = null;
		}

		public override string ToString()
		{
			if (this.Type == SetupPageType.Signing)
				return Resources.strSigning;
			else
				return "???";
		}
		/// <summary>
		/// Get the icon
		/// </summary>
		/// <returns>The page icon</returns>
		public Icon GetIcon()
		{
			if (this.Type == SetupPageType.Signing)
				return Icons.signing;
			else
				return Icons.android;
		}
		/// <summary>
		/// Get the setup page, creating it on first use
		/// </summary>
		/// <returns>The setup page</returns>
		internal SetupPageBase GetSetupPage()
		{
			// if the page is already loaded, return
			if (this.Page != null)
				return this.Page;
			// generate the page
			if (this.Type == SetupPageType.Signing)
				this.Page = new SetupPageApkSigning(this.ProjectSettings);
			// set page's data
			if (this.Page != null)
			{
				// SetData runs only when the page is created, so showing the page again keeps the
				// user's edits.
				this.Page.Dock = System.Windows.Forms.DockStyle.Fill;
				this.Page.Caption = this.ToString();
				Icon image = this.GetIcon();
				if (image != null)
					image = new Icon(image, new Size(32, 32));
				if (image != null)
					this.Page.Image = image.ToBitmap();
				// display data
				this.Page.SetData();
			}
			// return
			return this.Page;
		}
	}
}
