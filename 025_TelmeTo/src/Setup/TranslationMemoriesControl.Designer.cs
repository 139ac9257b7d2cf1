using System;
using System.Windows.Forms;
using Pass.AddIn.Core;
using WSWebServices;

namespace TelmeTo.Setup
{
	partial class TranslationMemoriesControl
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TranslationMemoriesControl));
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.btnAdd = new System.Windows.Forms.ToolStripDropDownButton();
			this.btnAddTM = new System.Windows.Forms.ToolStripMenuItem();
			this.btnAddTD = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.btnSettings = new System.Windows.Forms.ToolStripButton();
			this.btnServers = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.btnMoveDown = new System.Windows.Forms.ToolStripButton();
			this.btnMoveUp = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.btnRemove = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.btnImport = new System.Windows.Forms.ToolStripButton();
			this.btnExport = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabTM = new System.Windows.Forms.TabPage();
			this.listTM = new ControlListView();
			this.tmcolName = new System.Windows.Forms.ColumnHeader();
			this.tmcolEnabled = new System.Windows.Forms.ColumnHeader();
			this.tmcolPreTrans = new System.Windows.Forms.ColumnHeader();
			this.tmcolFuzzy = new System.Windows.Forms.ColumnHeader();
			this.tmcolPenalty = new System.Windows.Forms.ColumnHeader();
			this.tmcolConcordance = new System.Windows.Forms.ColumnHeader();
			this.tmcolUpdate = new System.Windows.Forms.ColumnHeader();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.tabTD = new System.Windows.Forms.TabPage();
			this.listTD = new ControlListView();
			this.tdcolName = new System.Windows.Forms.ColumnHeader();
			this.tdcolEnabled = new System.Windows.Forms.ColumnHeader();
			this.tdcolTerminology = new System.Windows.Forms.ColumnHeader();
			this.tdcolUpdate = new System.Windows.Forms.ColumnHeader();
			this.toolStrip1.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabTM.SuspendLayout();
			this.tabTD.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.btnAdd,
				this.toolStripSeparator2,
				this.btnSettings,
				this.btnServers,
				this.toolStripSeparator3,
				this.btnMoveDown,
				this.btnMoveUp,
				this.toolStripSeparator4,
				this.btnRemove,
				this.toolStripSeparator5,
				this.btnImport,
				this.btnExport,
				this.toolStripSeparator1});
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Name = "toolStrip1";
			// 
			// btnAdd
			// 
			this.btnAdd.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.btnAddTM,
				this.btnAddTD});
			this.btnAdd.Image = global::TelmeTo.Properties.Resources.add2;
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Name = "btnAdd";
			// 
			// btnAddTM
			// 
			this.btnAddTM.Image = global::TelmeTo.Properties.Resources.book_blue;
			this.btnAddTM.Name = "btnAddTM";
			resources.ApplyResources(this.btnAddTM, "btnAddTM");
			this.btnAddTM.Click += new System.EventHandler(this.btnAddTM_Click);
			// 
			// btnAddTD
			// 
			this.btnAddTD.Image = global::TelmeTo.Properties.Resources.cube_green;
			this.btnAddTD.Name = "btnAddTD";
			resources.ApplyResources(this.btnAddTD, "btnAddTD");
			this.btnAddTD.Click += new System.EventHandler(this.btnAddTD_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// btnSettings
			// 
			this.btnSettings.Image = global::TelmeTo.Properties.Resources.edit;
			resources.ApplyResources(this.btnSettings, "btnSettings");
			this.btnSettings.Name = "btnSettings";
			this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
			// 
			// btnServers
			// 
			this.btnServers.Image = global::TelmeTo.Properties.Resources.server_edit;
			resources.ApplyResources(this.btnServers, "btnServers");
			this.btnServers.Name = "btnServers";
			this.btnServers.Click += new System.EventHandler(this.btnServers_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// btnMoveDown
			// 
			this.btnMoveDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnMoveDown.Image = global::TelmeTo.Properties.Resources.arrow_down_blue;
			resources.ApplyResources(this.btnMoveDown, "btnMoveDown");
			this.btnMoveDown.Name = "btnMoveDown";
			this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
			// 
			// btnMoveUp
			// 
			this.btnMoveUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnMoveUp.Image = global::TelmeTo.Properties.Resources.arrow_up_blue;
			resources.ApplyResources(this.btnMoveUp, "btnMoveUp");
			this.btnMoveUp.Name = "btnMoveUp";
			this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// btnRemove
			// 
			this.btnRemove.Image = global::TelmeTo.Properties.Resources.delete2;
			resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			// 
			// btnImport
			// 
			resources.ApplyResources(this.btnImport, "btnImport");
			this.btnImport.Name = "btnImport";
			// 
			// btnExport
			// 
			resources.ApplyResources(this.btnExport, "btnExport");
			this.btnExport.Name = "btnExport";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// tabControl
			// 
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Controls.Add(this.tabTM);
			this.tabControl.Controls.Add(this.tabTD);
			this.tabControl.ImageList = this.imageList;
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// tabTM
			// 
			this.tabTM.Controls.Add(this.listTM);
			resources.ApplyResources(this.tabTM, "tabTM");
			this.tabTM.Name = "tabTM";
			this.tabTM.UseVisualStyleBackColor = true;
			// 
			// listTM
			// 
			this.listTM.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.tmcolName,
				this.tmcolEnabled,
				this.tmcolPreTrans,
				this.tmcolFuzzy,
				this.tmcolPenalty,
				this.tmcolConcordance,
				this.tmcolUpdate});
			resources.ApplyResources(this.listTM, "listTM");
			this.listTM.FullRowSelect = true;
			this.listTM.GridLines = true;
			this.listTM.Name = "listTM";
			this.listTM.OwnerDraw = true;
			this.listTM.SmallImageList = this.imageList;
			this.listTM.UseCompatibleStateImageBehavior = false;
			this.listTM.View = System.Windows.Forms.View.Details;
			this.listTM.GetCellData += new ControlListView.GetCellDataHandler(this.listTM_GetCellData);
			this.listTM.SetCellData += new ControlListView.SetCellDataHandler(this.listTM_SetCellData);
			this.listTM.GetCellState += new ControlListView.GetCellStateHandler(this.listTM_GetCellState);
			this.listTM.SelectedIndexChanged += new System.EventHandler(this.listTM_SelectedIndexChanged);
			// 
			// tmcolName
			// 
			resources.ApplyResources(this.tmcolName, "tmcolName");
			// 
			// tmcolEnabled
			// 
			resources.ApplyResources(this.tmcolEnabled, "tmcolEnabled");
			// 
			// tmcolPreTrans
			// 
			resources.ApplyResources(this.tmcolPreTrans, "tmcolPreTrans");
			// 
			// tmcolFuzzy
			// 
			resources.ApplyResources(this.tmcolFuzzy, "tmcolFuzzy");
			// 
			// tmcolPenalty
			// 
			resources.ApplyResources(this.tmcolPenalty, "tmcolPenalty");
			// 
			// tmcolConcordance
			// 
			resources.ApplyResources(this.tmcolConcordance, "tmcolConcordance");
			// 
			// tmcolUpdate
			// 
			resources.ApplyResources(this.tmcolUpdate, "tmcolUpdate");
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this.imageList, "imageList");
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// tabTD
			// 
			this.tabTD.Controls.Add(this.listTD);
			resources.ApplyResources(this.tabTD, "tabTD");
			this.tabTD.Name = "tabTD";
			this.tabTD.UseVisualStyleBackColor = true;
			// 
			// listTD
			// 
			this.listTD.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.tdcolName,
				this.tdcolEnabled,
				this.tdcolTerminology,
				this.tdcolUpdate});
			resources.ApplyResources(this.listTD, "listTD");
			this.listTD.FullRowSelect = true;
			this.listTD.GridLines = true;
			this.listTD.Name = "listTD";
			this.listTD.OwnerDraw = true;
			this.listTD.SmallImageList = this.imageList;
			this.listTD.UseCompatibleStateImageBehavior = false;
			this.listTD.View = System.Windows.Forms.View.Details;
			this.listTD.GetCellData += new ControlListView.GetCellDataHandler(this.listTD_GetCellData);
			this.listTD.SetCellData += new ControlListView.SetCellDataHandler(this.listTD_SetCellData);
			this.listTD.GetCellState += new ControlListView.GetCellStateHandler(this.listTD_GetCellState);
			this.listTD.SelectedIndexChanged += new System.EventHandler(this.listTD_SelectedIndexChanged);
			// 
			// tdcolName
			// 
			resources.ApplyResources(this.tdcolName, "tdcolName");
			// 
			// tdcolEnabled
			// 
			resources.ApplyResources(this.tdcolEnabled, "tdcolEnabled");
			// 
			// tdcolTerminology
			// 
			resources.ApplyResources(this.tdcolTerminology, "tdcolTerminology");
			// 
			// tdcolUpdate
			// 
			resources.ApplyResources(this.tdcolUpdate, "tdcolUpdate");
			// 
			// TranslationMemoriesControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.toolStrip1);
			this.Name = "TranslationMemoriesControl";
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.tabTM.ResumeLayout(false);
			this.tabTD.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton btnSettings;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripButton btnMoveDown;
		private System.Windows.Forms.ToolStripButton btnMoveUp;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripButton btnRemove;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripButton btnImport;
		private System.Windows.Forms.ToolStripButton btnExport;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton btnServers;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabTM;
		private System.Windows.Forms.TabPage tabTD;
		private System.Windows.Forms.ToolStripDropDownButton btnAdd;
		private System.Windows.Forms.ToolStripMenuItem btnAddTM;
		private System.Windows.Forms.ToolStripMenuItem btnAddTD;
		private ControlListView listTD;
		private System.Windows.Forms.ColumnHeader tdcolName;
		private System.Windows.Forms.ColumnHeader tdcolEnabled;
		private ControlListView listTM;
		private System.Windows.Forms.ColumnHeader tmcolName;
		private System.Windows.Forms.ColumnHeader tmcolEnabled;
		private System.Windows.Forms.ColumnHeader tmcolPreTrans;
		private System.Windows.Forms.ColumnHeader tmcolFuzzy;
		private System.Windows.Forms.ColumnHeader tmcolPenalty;
		private System.Windows.Forms.ColumnHeader tmcolConcordance;
		private System.Windows.Forms.ColumnHeader tmcolUpdate;
		private System.Windows.Forms.ColumnHeader tdcolTerminology;
		private System.Windows.Forms.ColumnHeader tdcolUpdate;
		private System.Windows.Forms.ImageList imageList;
	}
}
