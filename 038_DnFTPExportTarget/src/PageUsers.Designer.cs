namespace DnFTPExportTarget
{
  partial class PageUsers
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageUsers));
      this.lstUsers = new System.Windows.Forms.ListBox();
      this.panelData = new System.Windows.Forms.Panel();
      this.cmbStartupFile = new System.Windows.Forms.ComboBox();
      this.cmbConnections = new System.Windows.Forms.ComboBox();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.btnRemoveLang = new System.Windows.Forms.LinkLabel();
      this.btnAddLang = new System.Windows.Forms.LinkLabel();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.txtEMail = new System.Windows.Forms.TextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.txtName = new System.Windows.Forms.TextBox();
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.btnNew = new System.Windows.Forms.ToolStripButton();
      this.btnCopy = new System.Windows.Forms.ToolStripButton();
      this.btnMoveDown = new System.Windows.Forms.ToolStripButton();
      this.btnMoveUp = new System.Windows.Forms.ToolStripButton();
      this.btnRemove = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.btnExport = new System.Windows.Forms.ToolStripButton();
      this.btnImport = new System.Windows.Forms.ToolStripButton();
      this.lstLanguages = new QuarovioLanguageListBox();
      this.panelData.SuspendLayout();
      this.toolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // lstUsers
      // 
      resources.ApplyResources(this.lstUsers, "lstUsers");
      this.lstUsers.FormattingEnabled = true;
      this.lstUsers.Name = "lstUsers";
      this.lstUsers.SelectedIndexChanged += new System.EventHandler(this.lstUsers_SelectedIndexChanged);
      // 
      // panelData
      // 
      resources.ApplyResources(this.panelData, "panelData");
      this.panelData.Controls.Add(this.cmbStartupFile);
      this.panelData.Controls.Add(this.cmbConnections);
      this.panelData.Controls.Add(this.label4);
      this.panelData.Controls.Add(this.label3);
      this.panelData.Controls.Add(this.lstLanguages);
      this.panelData.Controls.Add(this.btnRemoveLang);
      this.panelData.Controls.Add(this.btnAddLang);
      this.panelData.Controls.Add(this.label2);
      this.panelData.Controls.Add(this.label1);
      this.panelData.Controls.Add(this.txtEMail);
      this.panelData.Controls.Add(this.label5);
      this.panelData.Controls.Add(this.txtName);
      this.panelData.Name = "panelData";
      // 
      // cmbStartupFile
      // 
      resources.ApplyResources(this.cmbStartupFile, "cmbStartupFile");
      this.cmbStartupFile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbStartupFile.FormattingEnabled = true;
      this.cmbStartupFile.Items.AddRange(new object[] {
            resources.GetString("cmbStartupFile.Items"),
            resources.GetString("cmbStartupFile.Items1"),
            resources.GetString("cmbStartupFile.Items2")});
      this.cmbStartupFile.Name = "cmbStartupFile";
      // 
      // cmbConnections
      // 
      resources.ApplyResources(this.cmbConnections, "cmbConnections");
      this.cmbConnections.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbConnections.FormattingEnabled = true;
      this.cmbConnections.Name = "cmbConnections";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // btnRemoveLang
      // 
      resources.ApplyResources(this.btnRemoveLang, "btnRemoveLang");
      this.btnRemoveLang.Name = "btnRemoveLang";
      this.btnRemoveLang.TabStop = true;
      this.btnRemoveLang.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.btnRemoveLang_LinkClicked);
      // 
      // btnAddLang
      // 
      resources.ApplyResources(this.btnAddLang, "btnAddLang");
      this.btnAddLang.Name = "btnAddLang";
      this.btnAddLang.TabStop = true;
      this.btnAddLang.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.btnAddLang_LinkClicked);
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // txtEMail
      // 
      resources.ApplyResources(this.txtEMail, "txtEMail");
      this.txtEMail.Name = "txtEMail";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // txtName
      // 
      resources.ApplyResources(this.txtName, "txtName");
      this.txtName.Name = "txtName";
      this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
      // 
      // toolStrip
      // 
      this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnNew,
            this.btnCopy,
            this.btnMoveDown,
            this.btnMoveUp,
            this.btnRemove,
            this.toolStripSeparator1,
            this.btnExport,
            this.btnImport});
      resources.ApplyResources(this.toolStrip, "toolStrip");
      this.toolStrip.Name = "toolStrip";
      // 
      // btnNew
      // 
      this.btnNew.Image = global::DnFTPExportTarget.Properties.Resources.document_plain_new;
      resources.ApplyResources(this.btnNew, "btnNew");
      this.btnNew.Name = "btnNew";
      this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
      // 
      // btnCopy
      // 
      this.btnCopy.Image = global::DnFTPExportTarget.Properties.Resources.copy;
      resources.ApplyResources(this.btnCopy, "btnCopy");
      this.btnCopy.Name = "btnCopy";
      this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
      // 
      // btnMoveDown
      // 
      this.btnMoveDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnMoveDown.Image = global::DnFTPExportTarget.Properties.Resources.arrow_down_blue;
      resources.ApplyResources(this.btnMoveDown, "btnMoveDown");
      this.btnMoveDown.Name = "btnMoveDown";
      this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
      // 
      // btnMoveUp
      // 
      this.btnMoveUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnMoveUp.Image = global::DnFTPExportTarget.Properties.Resources.arrow_up_blue;
      resources.ApplyResources(this.btnMoveUp, "btnMoveUp");
      this.btnMoveUp.Name = "btnMoveUp";
      this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
      // 
      // btnRemove
      // 
      this.btnRemove.Image = global::DnFTPExportTarget.Properties.Resources.document_delete;
      resources.ApplyResources(this.btnRemove, "btnRemove");
      this.btnRemove.Name = "btnRemove";
      this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // btnExport
      // 
      this.btnExport.Image = global::DnFTPExportTarget.Properties.Resources.export1;
      resources.ApplyResources(this.btnExport, "btnExport");
      this.btnExport.Name = "btnExport";
      this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
      // 
      // btnImport
      // 
      this.btnImport.Image = global::DnFTPExportTarget.Properties.Resources.import2;
      resources.ApplyResources(this.btnImport, "btnImport");
      this.btnImport.Name = "btnImport";
      this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
      // 
      // lstLanguages
      // 
      resources.ApplyResources(this.lstLanguages, "lstLanguages");
      this.lstLanguages.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.lstLanguages.FormattingEnabled = true;
      this.lstLanguages.Name = "lstLanguages";
      this.lstLanguages.Sorted = true;
      this.lstLanguages.SelectedIndexChanged += new System.EventHandler(this.lstLanguages_SelectedIndexChanged);
      // 
      // PageUsers
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.toolStrip);
      this.Controls.Add(this.panelData);
      this.Controls.Add(this.lstUsers);
      this.Name = "PageUsers";
      this.VisibleChanged += new System.EventHandler(this.PageUsers_VisibleChanged);
      this.panelData.ResumeLayout(false);
      this.panelData.PerformLayout();
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    private System.Windows.Forms.ListBox lstUsers;
    private System.Windows.Forms.Panel panelData;
    private QuarovioLanguageListBox lstLanguages;
    private System.Windows.Forms.LinkLabel btnRemoveLang;
    private System.Windows.Forms.LinkLabel btnAddLang;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox txtEMail;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.TextBox txtName;
    private System.Windows.Forms.ToolStrip toolStrip;
    private System.Windows.Forms.ToolStripButton btnNew;
    private System.Windows.Forms.ToolStripButton btnCopy;
    private System.Windows.Forms.ToolStripButton btnMoveDown;
    private System.Windows.Forms.ToolStripButton btnMoveUp;
    private System.Windows.Forms.ToolStripButton btnRemove;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton btnExport;
    private System.Windows.Forms.ToolStripButton btnImport;
    private System.Windows.Forms.ComboBox cmbConnections;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox cmbStartupFile;
    private System.Windows.Forms.Label label4;
  }
}
