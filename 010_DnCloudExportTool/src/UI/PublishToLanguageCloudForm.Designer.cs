namespace DnCloudExportTool.UI
{
    partial class PublishToLanguageCloudForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PublishToLanguageCloudForm));
            this.label8 = new System.Windows.Forms.Label();
            this.dueDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.cancelButton = new System.Windows.Forms.Button();
            this.publishButton = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.fileList = new System.Windows.Forms.ListBox();
            this.DueDateDatePicker = new System.Windows.Forms.DateTimePicker();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.tbName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.ckStartProject = new System.Windows.Forms.CheckBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.cbAccount = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.referenceList = new System.Windows.Forms.ListBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.btAddReference = new System.Windows.Forms.Button();
            this.btDelReference = new System.Windows.Forms.Button();
            this.errorLabel = new System.Windows.Forms.Label();
            this.btOpenAccount = new System.Windows.Forms.Button();
            this.btReloadTemplates = new System.Windows.Forms.Button();
            this.btReloadPricingModel = new System.Windows.Forms.Button();
            this.btReloadFileTypes = new System.Windows.Forms.Button();
            this.btReloadTranslationEngines = new System.Windows.Forms.Button();
            this.btReloadWorkflows = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label15 = new System.Windows.Forms.Label();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.btHelp = new System.Windows.Forms.Button();
            this.cbWorkflow = new CustomComboBox();
            this.cbPricingModel = new CustomComboBox();
            this.cbTranslationEngine = new CustomComboBox();
            this.cbFileType = new CustomComboBox();
            this.cbTemplate = new CustomComboBox();
            this.cbLocation = new CustomComboBox();
            this.toolTipNoPricingModel = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // dueDateTimePicker
            // 
            resources.ApplyResources(this.dueDateTimePicker, "dueDateTimePicker");
            this.dueDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dueDateTimePicker.Name = "dueDateTimePicker";
            this.dueDateTimePicker.ShowUpDown = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // publishButton
            // 
            resources.ApplyResources(this.publishButton, "publishButton");
            this.publishButton.BackColor = System.Drawing.Color.Teal;
            this.publishButton.ForeColor = System.Drawing.Color.White;
            this.publishButton.Name = "publishButton";
            this.publishButton.UseVisualStyleBackColor = false;
            this.publishButton.Click += new System.EventHandler(this.publishButton_Click);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.BackColor = System.Drawing.Color.White;
            this.label7.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.label7.Name = "label7";
            // 
            // fileList
            // 
            this.fileList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            resources.ApplyResources(this.fileList, "fileList");
            this.fileList.FormattingEnabled = true;
            this.fileList.Name = "fileList";
            this.fileList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            // 
            // DueDateDatePicker
            // 
            resources.ApplyResources(this.DueDateDatePicker, "DueDateDatePicker");
            this.DueDateDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.DueDateDatePicker.Name = "DueDateDatePicker";
            // 
            // tbDescription
            // 
            resources.ApplyResources(this.tbDescription, "tbDescription");
            this.tbDescription.Name = "tbDescription";
            // 
            // tbName
            // 
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.label1.Name = "label1";
            // 
            // ckStartProject
            // 
            resources.ApplyResources(this.ckStartProject, "ckStartProject");
            this.ckStartProject.Checked = true;
            this.ckStartProject.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckStartProject.Name = "ckStartProject";
            this.ckStartProject.UseVisualStyleBackColor = true;
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            // 
            // cbAccount
            // 
            this.cbAccount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbAccount, "cbAccount");
            this.cbAccount.FormattingEnabled = true;
            this.cbAccount.Name = "cbAccount";
            this.cbAccount.SelectedValueChanged += new System.EventHandler(this.cbAccount_SelectedValueChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.label9.Name = "label9";
            // 
            // referenceList
            // 
            resources.ApplyResources(this.referenceList, "referenceList");
            this.referenceList.FormattingEnabled = true;
            this.referenceList.Name = "referenceList";
            this.referenceList.SelectedValueChanged += new System.EventHandler(this.referenceList_SelectedValueChanged);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.label10.Name = "label10";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.label11.Name = "label11";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.label12.Name = "label12";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.label13.Name = "label13";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.label14.Name = "label14";
            // 
            // btAddReference
            // 
            this.btAddReference.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.btAddReference, "btAddReference");
            this.btAddReference.ForeColor = System.Drawing.SystemColors.Control;
            this.btAddReference.Image = Resources.add;
            this.btAddReference.Name = "btAddReference";
            this.btAddReference.UseVisualStyleBackColor = false;
            this.btAddReference.Click += new System.EventHandler(this.btAddReference_Click);
            // 
            // btDelReference
            // 
            this.btDelReference.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.btDelReference, "btDelReference");
            this.btDelReference.ForeColor = System.Drawing.SystemColors.Control;
            this.btDelReference.Image = Resources.remove;
            this.btDelReference.Name = "btDelReference";
            this.btDelReference.UseVisualStyleBackColor = false;
            this.btDelReference.Click += new System.EventHandler(this.btDelReference_Click);
            // 
            // errorLabel
            // 
            resources.ApplyResources(this.errorLabel, "errorLabel");
            this.errorLabel.ForeColor = System.Drawing.Color.DarkRed;
            this.errorLabel.Name = "errorLabel";
            // 
            // btOpenAccount
            // 
            this.btOpenAccount.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.btOpenAccount, "btOpenAccount");
            this.btOpenAccount.ForeColor = System.Drawing.SystemColors.Control;
            this.btOpenAccount.Image = Resources.go;
            this.btOpenAccount.Name = "btOpenAccount";
            this.btOpenAccount.TabStop = false;
            this.btOpenAccount.UseVisualStyleBackColor = false;
            this.btOpenAccount.Click += new System.EventHandler(this.btOpenAccount_Click);
            // 
            // btReloadTemplates
            // 
            this.btReloadTemplates.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.btReloadTemplates, "btReloadTemplates");
            this.btReloadTemplates.ForeColor = System.Drawing.SystemColors.Control;
            this.btReloadTemplates.Name = "btReloadTemplates";
            this.btReloadTemplates.TabStop = false;
            this.btReloadTemplates.UseVisualStyleBackColor = false;
            this.btReloadTemplates.Click += new System.EventHandler(this.btReloadTemplates_Click);
            // 
            // btReloadPricingModel
            // 
            resources.ApplyResources(this.btReloadPricingModel, "btReloadPricingModel");
            this.btReloadPricingModel.ForeColor = System.Drawing.SystemColors.Control;
            this.btReloadPricingModel.Name = "btReloadPricingModel";
            this.btReloadPricingModel.TabStop = false;
            this.toolTipNoPricingModel.SetToolTip(this.btReloadPricingModel, resources.GetString("btReloadPricingModel.ToolTip"));
            this.btReloadPricingModel.UseVisualStyleBackColor = true;
            this.btReloadPricingModel.Click += new System.EventHandler(this.btReloadPricingModel_Click);
            // 
            // btReloadFileTypes
            // 
            resources.ApplyResources(this.btReloadFileTypes, "btReloadFileTypes");
            this.btReloadFileTypes.ForeColor = System.Drawing.SystemColors.Control;
            this.btReloadFileTypes.Name = "btReloadFileTypes";
            this.btReloadFileTypes.TabStop = false;
            this.btReloadFileTypes.UseVisualStyleBackColor = true;
            this.btReloadFileTypes.Click += new System.EventHandler(this.btReloadFileTypes_Click);
            // 
            // btReloadTranslationEngines
            // 
            resources.ApplyResources(this.btReloadTranslationEngines, "btReloadTranslationEngines");
            this.btReloadTranslationEngines.ForeColor = System.Drawing.SystemColors.Control;
            this.btReloadTranslationEngines.Name = "btReloadTranslationEngines";
            this.btReloadTranslationEngines.TabStop = false;
            this.btReloadTranslationEngines.UseVisualStyleBackColor = true;
            this.btReloadTranslationEngines.Click += new System.EventHandler(this.btReloadTranslationEngines_Click);
            // 
            // btReloadWorkflows
            // 
            resources.ApplyResources(this.btReloadWorkflows, "btReloadWorkflows");
            this.btReloadWorkflows.ForeColor = System.Drawing.SystemColors.Control;
            this.btReloadWorkflows.Name = "btReloadWorkflows";
            this.btReloadWorkflows.TabStop = false;
            this.btReloadWorkflows.UseVisualStyleBackColor = true;
            this.btReloadWorkflows.Click += new System.EventHandler(this.btReloadWorkflows_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = Resources.bkg;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.InitialImage = Resources.bkg;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = System.Drawing.Color.White;
            this.pictureBox2.BackgroundImage = Resources.cloud;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.BackColor = System.Drawing.Color.White;
            this.label15.ForeColor = System.Drawing.Color.FromArgb(51, 174, 228);
            this.label15.Name = "label15";
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.BackColor = System.Drawing.Color.Silver;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // btHelp
            // 
            resources.ApplyResources(this.btHelp, "btHelp");
            this.btHelp.Name = "btHelp";
            this.btHelp.UseVisualStyleBackColor = true;
            this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
            // 
            // cbWorkflow
            // 
            this.cbWorkflow.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbWorkflow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbWorkflow, "cbWorkflow");
            this.cbWorkflow.FormattingEnabled = true;
            this.cbWorkflow.Name = "cbWorkflow";
            // 
            // cbPricingModel
            // 
            this.cbPricingModel.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbPricingModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbPricingModel, "cbPricingModel");
            this.cbPricingModel.FormattingEnabled = true;
            this.cbPricingModel.Name = "cbPricingModel";
            // 
            // cbTranslationEngine
            // 
            this.cbTranslationEngine.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbTranslationEngine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbTranslationEngine, "cbTranslationEngine");
            this.cbTranslationEngine.FormattingEnabled = true;
            this.cbTranslationEngine.Name = "cbTranslationEngine";
            // 
            // cbFileType
            // 
            this.cbFileType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbFileType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbFileType, "cbFileType");
            this.cbFileType.FormattingEnabled = true;
            this.cbFileType.Name = "cbFileType";
            // 
            // cbTemplate
            // 
            this.cbTemplate.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cbTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbTemplate, "cbTemplate");
            this.cbTemplate.FormattingEnabled = true;
            this.cbTemplate.Name = "cbTemplate";
            this.cbTemplate.SelectedValueChanged += new System.EventHandler(this.cbTemplate_SelectedValueChanged);
            // 
            // cbLocation
            // 
            this.cbLocation.BackColor = System.Drawing.SystemColors.Window;
            this.cbLocation.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbLocation, "cbLocation");
            this.cbLocation.FormattingEnabled = true;
            this.cbLocation.Name = "cbLocation";
            this.cbLocation.SelectedValueChanged += new System.EventHandler(this.cbLocation_SelectedValueChanged);
            // 
            // toolTipNoPricingModel
            // 
            this.toolTipNoPricingModel.Active = false;
            this.toolTipNoPricingModel.AutoPopDelay = 5000;
            this.toolTipNoPricingModel.InitialDelay = 200;
            this.toolTipNoPricingModel.ReshowDelay = 100;
            // 
            // PublishToLanguageCloudForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btHelp);
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.btReloadWorkflows);
            this.Controls.Add(this.btReloadTranslationEngines);
            this.Controls.Add(this.btReloadFileTypes);
            this.Controls.Add(this.btReloadPricingModel);
            this.Controls.Add(this.btReloadTemplates);
            this.Controls.Add(this.btOpenAccount);
            this.Controls.Add(this.btDelReference);
            this.Controls.Add(this.btAddReference);
            this.Controls.Add(this.cbWorkflow);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.cbPricingModel);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.cbTranslationEngine);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.cbFileType);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.referenceList);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.cbAccount);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.ckStartProject);
            this.Controls.Add(this.cbTemplate);
            this.Controls.Add(this.cbLocation);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.dueDateTimePicker);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.publishButton);
            this.Controls.Add(this.fileList);
            this.Controls.Add(this.DueDateDatePicker);
            this.Controls.Add(this.tbDescription);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.errorLabel);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PublishToLanguageCloudForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PublishToLanguageCloudForm_FormClosing);
            this.Load += new System.EventHandler(this.PublishToLanguageCloudForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.DateTimePicker dueDateTimePicker;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button publishButton;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ListBox fileList;
        private System.Windows.Forms.DateTimePicker DueDateDatePicker;
        private System.Windows.Forms.TextBox tbDescription;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private CustomComboBox cbLocation;
        private CustomComboBox cbTemplate;
        private System.Windows.Forms.CheckBox ckStartProject;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.ComboBox cbAccount;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ListBox referenceList;
        private System.Windows.Forms.Label label10;
        private CustomComboBox cbFileType;
        private System.Windows.Forms.Label label11;
        private CustomComboBox cbTranslationEngine;
        private System.Windows.Forms.Label label12;
        private CustomComboBox cbPricingModel;
        private System.Windows.Forms.Label label13;
        private CustomComboBox cbWorkflow;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Button btAddReference;
        private System.Windows.Forms.Button btDelReference;
        private System.Windows.Forms.Label errorLabel;
        private System.Windows.Forms.Button btOpenAccount;
        private System.Windows.Forms.Button btReloadTemplates;
        private System.Windows.Forms.Button btReloadPricingModel;
        private System.Windows.Forms.Button btReloadFileTypes;
        private System.Windows.Forms.Button btReloadTranslationEngines;
        private System.Windows.Forms.Button btReloadWorkflows;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Button btHelp;
        private System.Windows.Forms.ToolTip toolTipNoPricingModel;
    }
}
