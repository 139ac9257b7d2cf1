namespace WelroVex
{
    partial class FormConfigureLC
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormConfigureLC));
            this.groupEngines = new System.Windows.Forms.GroupBox();
            this.linkManageEngines = new System.Windows.Forms.LinkLabel();
            this.linkAccount2 = new System.Windows.Forms.LinkLabel();
            this.linkSwitchAccount2 = new System.Windows.Forms.LinkLabel();
            this.gridLanguages = new System.Windows.Forms.DataGridView();
            this.colLanguagePair = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colEngine = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colEngineEnabled = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.lblEngines = new System.Windows.Forms.Label();
            this.groupDictionaries = new System.Windows.Forms.GroupBox();
            this.linkSwitchAccount1 = new System.Windows.Forms.LinkLabel();
            this.linkAccount1 = new System.Windows.Forms.LinkLabel();
            this.linkManageDictionaries = new System.Windows.Forms.LinkLabel();
            this.lblDictionaries = new System.Windows.Forms.Label();
            this.gridDictionaries = new System.Windows.Forms.DataGridView();
            this.colDictionary = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDictionaryDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDictionaryEnabled = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnFinish = new System.Windows.Forms.Button();
            this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.groupEngines.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridLanguages)).BeginInit();
            this.groupDictionaries.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridDictionaries)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // groupEngines
            // 
            resources.ApplyResources(this.groupEngines, "groupEngines");
            this.groupEngines.Controls.Add(this.linkManageEngines);
            this.groupEngines.Controls.Add(this.linkAccount2);
            this.groupEngines.Controls.Add(this.linkSwitchAccount2);
            this.groupEngines.Controls.Add(this.gridLanguages);
            this.groupEngines.Controls.Add(this.lblEngines);
            this.groupEngines.Name = "groupEngines";
            this.groupEngines.TabStop = false;
            // 
            // linkManageEngines
            // 
            this.linkManageEngines.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            resources.ApplyResources(this.linkManageEngines, "linkManageEngines");
            this.linkManageEngines.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkManageEngines.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            this.linkManageEngines.Name = "linkManageEngines";
            this.linkManageEngines.TabStop = true;
            this.linkManageEngines.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            this.linkManageEngines.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkManageEngines_LinkClicked);
            // 
            // linkAccount2
            // 
            this.linkAccount2.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            resources.ApplyResources(this.linkAccount2, "linkAccount2");
            this.linkAccount2.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkAccount2.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            this.linkAccount2.Name = "linkAccount2";
            this.linkAccount2.TabStop = true;
            this.linkAccount2.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            this.linkAccount2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkAccount_LinkClicked);
            // 
            // linkSwitchAccount2
            // 
            this.linkSwitchAccount2.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            resources.ApplyResources(this.linkSwitchAccount2, "linkSwitchAccount2");
            this.linkSwitchAccount2.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkSwitchAccount2.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            this.linkSwitchAccount2.Name = "linkSwitchAccount2";
            this.linkSwitchAccount2.TabStop = true;
            this.linkSwitchAccount2.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            this.linkSwitchAccount2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSwitchAccount_LinkClicked);
            // 
            // gridLanguages
            // 
            this.gridLanguages.AllowUserToAddRows = false;
            this.gridLanguages.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.gridLanguages, "gridLanguages");
            this.gridLanguages.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gridLanguages.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            this.gridLanguages.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridLanguages.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colLanguagePair,
            this.colEngine,
            this.colEngineEnabled});
            this.gridLanguages.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gridLanguages.Name = "gridLanguages";
            this.gridLanguages.RowHeadersVisible = false;
            // 
            // colLanguagePair
            // 
            this.colLanguagePair.DataPropertyName = "DisplayName";
            resources.ApplyResources(this.colLanguagePair, "colLanguagePair");
            this.colLanguagePair.Name = "colLanguagePair";
            // 
            // colEngine
            // 
            resources.ApplyResources(this.colEngine, "colEngine");
            this.colEngine.Name = "colEngine";
            // 
            // colEngineEnabled
            // 
            this.colEngineEnabled.DataPropertyName = "Selected";
            resources.ApplyResources(this.colEngineEnabled, "colEngineEnabled");
            this.colEngineEnabled.Name = "colEngineEnabled";
            // 
            // lblEngines
            // 
            this.lblEngines.AutoEllipsis = true;
            resources.ApplyResources(this.lblEngines, "lblEngines");
            this.lblEngines.Name = "lblEngines";
            // 
            // groupDictionaries
            // 
            resources.ApplyResources(this.groupDictionaries, "groupDictionaries");
            this.groupDictionaries.Controls.Add(this.linkSwitchAccount1);
            this.groupDictionaries.Controls.Add(this.linkAccount1);
            this.groupDictionaries.Controls.Add(this.linkManageDictionaries);
            this.groupDictionaries.Controls.Add(this.lblDictionaries);
            this.groupDictionaries.Controls.Add(this.gridDictionaries);
            this.groupDictionaries.Name = "groupDictionaries";
            this.groupDictionaries.TabStop = false;
            // 
            // linkSwitchAccount1
            // 
            this.linkSwitchAccount1.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            resources.ApplyResources(this.linkSwitchAccount1, "linkSwitchAccount1");
            this.linkSwitchAccount1.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkSwitchAccount1.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            this.linkSwitchAccount1.Name = "linkSwitchAccount1";
            this.linkSwitchAccount1.TabStop = true;
            this.linkSwitchAccount1.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            this.linkSwitchAccount1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSwitchAccount_LinkClicked);
            // 
            // linkAccount1
            // 
            this.linkAccount1.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            resources.ApplyResources(this.linkAccount1, "linkAccount1");
            this.linkAccount1.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkAccount1.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            this.linkAccount1.Name = "linkAccount1";
            this.linkAccount1.TabStop = true;
            this.linkAccount1.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            this.linkAccount1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkAccount_LinkClicked);
            // 
            // linkManageDictionaries
            // 
            this.linkManageDictionaries.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            resources.ApplyResources(this.linkManageDictionaries, "linkManageDictionaries");
            this.linkManageDictionaries.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkManageDictionaries.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            this.linkManageDictionaries.Name = "linkManageDictionaries";
            this.linkManageDictionaries.TabStop = true;
            this.linkManageDictionaries.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(123)))), ((int)(((byte)(74)))));
            this.linkManageDictionaries.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkManageDictionaries_LinkClicked);
            // 
            // lblDictionaries
            // 
            this.lblDictionaries.AutoEllipsis = true;
            resources.ApplyResources(this.lblDictionaries, "lblDictionaries");
            this.lblDictionaries.Name = "lblDictionaries";
            // 
            // gridDictionaries
            // 
            this.gridDictionaries.AllowUserToAddRows = false;
            this.gridDictionaries.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.gridDictionaries, "gridDictionaries");
            this.gridDictionaries.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gridDictionaries.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            this.gridDictionaries.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridDictionaries.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDictionary,
            this.colDictionaryDescription,
            this.colDictionaryEnabled});
            this.gridDictionaries.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gridDictionaries.Name = "gridDictionaries";
            this.gridDictionaries.RowHeadersVisible = false;
            // 
            // colDictionary
            // 
            this.colDictionary.DataPropertyName = "Name";
            resources.ApplyResources(this.colDictionary, "colDictionary");
            this.colDictionary.Name = "colDictionary";
            // 
            // colDictionaryDescription
            // 
            this.colDictionaryDescription.DataPropertyName = "Description";
            resources.ApplyResources(this.colDictionaryDescription, "colDictionaryDescription");
            this.colDictionaryDescription.Name = "colDictionaryDescription";
            this.colDictionaryDescription.ReadOnly = true;
            // 
            // colDictionaryEnabled
            // 
            this.colDictionaryEnabled.DataPropertyName = "Selected";
            resources.ApplyResources(this.colDictionaryEnabled, "colDictionaryEnabled");
            this.colDictionaryEnabled.Name = "colDictionaryEnabled";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnBack
            // 
            resources.ApplyResources(this.btnBack, "btnBack");
            this.btnBack.Name = "btnBack";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            resources.ApplyResources(this.btnNext, "btnNext");
            this.btnNext.Name = "btnNext";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnFinish
            // 
            resources.ApplyResources(this.btnFinish, "btnFinish");
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.UseVisualStyleBackColor = true;
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
            // 
            // pictureBoxLogo
            // 
            resources.ApplyResources(this.pictureBoxLogo, "pictureBoxLogo");
            this.pictureBoxLogo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxLogo.Image = global::WelroVex.Properties.Resources.LanguageCloud;
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.TabStop = false;
            this.pictureBoxLogo.Click += new System.EventHandler(this.pictureBoxLogo_Click);
            // 
            // FormConfigureLC
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupDictionaries);
            this.Controls.Add(this.pictureBoxLogo);
            this.Controls.Add(this.btnFinish);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.groupEngines);
            this.Name = "FormConfigureLC";
            this.ShowInTaskbar = false;
            this.groupEngines.ResumeLayout(false);
            this.groupEngines.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridLanguages)).EndInit();
            this.groupDictionaries.ResumeLayout(false);
            this.groupDictionaries.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridDictionaries)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupEngines;
        private System.Windows.Forms.Label lblEngines;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.DataGridView gridLanguages;
        private System.Windows.Forms.PictureBox pictureBoxLogo;
        private System.Windows.Forms.GroupBox groupDictionaries;
        private System.Windows.Forms.Label lblDictionaries;
        private System.Windows.Forms.DataGridView gridDictionaries;
        private System.Windows.Forms.LinkLabel linkManageDictionaries;
        private System.Windows.Forms.LinkLabel linkSwitchAccount1;
        private System.Windows.Forms.LinkLabel linkAccount1;
        private System.Windows.Forms.LinkLabel linkAccount2;
        private System.Windows.Forms.LinkLabel linkSwitchAccount2;
        private System.Windows.Forms.LinkLabel linkManageEngines;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDictionary;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDictionaryDescription;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colDictionaryEnabled;
        private System.Windows.Forms.DataGridViewTextBoxColumn colLanguagePair;
        private System.Windows.Forms.DataGridViewComboBoxColumn colEngine;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colEngineEnabled;
    }
}
