namespace TelmeTo.Setup
{
   partial class AddForm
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
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddForm));
         this.btnCancel = new System.Windows.Forms.Button();
         this.btnOK = new System.Windows.Forms.Button();
         this.label1 = new System.Windows.Forms.Label();
         this.cmbAccounts = new System.Windows.Forms.ComboBox();
         this.btnAccounts = new System.Windows.Forms.Button();
         this.groupBox1 = new System.Windows.Forms.GroupBox();
         this.imageWait = new System.Windows.Forms.PictureBox();
         this.listTranslationMemories = new System.Windows.Forms.ListView();
         this.colName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
         this.colDescription = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
         this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
         this.groupBox1.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.imageWait)).BeginInit();
         this.SuspendLayout();
         // 
         // btnCancel
         // 
         resources.ApplyResources(this.btnCancel, "btnCancel");
         this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.btnCancel.Name = "btnCancel";
         this.btnCancel.UseVisualStyleBackColor = true;
         this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
         // 
         // btnOK
         // 
         resources.ApplyResources(this.btnOK, "btnOK");
         this.btnOK.Name = "btnOK";
         this.btnOK.UseVisualStyleBackColor = true;
         this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
         // 
         // label1
         // 
         resources.ApplyResources(this.label1, "label1");
         this.label1.Name = "label1";
         // 
         // cmbAccounts
         // 
         resources.ApplyResources(this.cmbAccounts, "cmbAccounts");
         this.cmbAccounts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cmbAccounts.FormattingEnabled = true;
         this.cmbAccounts.Name = "cmbAccounts";
         this.cmbAccounts.SelectedIndexChanged += new System.EventHandler(this.cmbAccounts_SelectedIndexChanged);
         // 
         // btnAccounts
         // 
         resources.ApplyResources(this.btnAccounts, "btnAccounts");
         this.btnAccounts.Name = "btnAccounts";
         this.btnAccounts.UseVisualStyleBackColor = true;
         this.btnAccounts.Click += new System.EventHandler(this.btnAccounts_Click);
         // 
         // groupBox1
         // 
         resources.ApplyResources(this.groupBox1, "groupBox1");
         this.groupBox1.Controls.Add(this.imageWait);
         this.groupBox1.Controls.Add(this.listTranslationMemories);
         this.groupBox1.Name = "groupBox1";
         this.groupBox1.TabStop = false;
         // 
         // imageWait
         // 
         resources.ApplyResources(this.imageWait, "imageWait");
         this.imageWait.BackColor = System.Drawing.Color.White;
         this.imageWait.Image = global::TelmeTo.Properties.Resources.wait;
         this.imageWait.Name = "imageWait";
         this.imageWait.TabStop = false;
         // 
         // listTranslationMemories
         // 
         resources.ApplyResources(this.listTranslationMemories, "listTranslationMemories");
         this.listTranslationMemories.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colDescription});
         this.listTranslationMemories.FullRowSelect = true;
         this.listTranslationMemories.HideSelection = false;
         this.listTranslationMemories.MultiSelect = false;
         this.listTranslationMemories.Name = "listTranslationMemories";
         this.listTranslationMemories.UseCompatibleStateImageBehavior = false;
         this.listTranslationMemories.View = System.Windows.Forms.View.Details;
         // 
         // colName
         // 
         resources.ApplyResources(this.colName, "colName");
         // 
         // colDescription
         // 
         resources.ApplyResources(this.colDescription, "colDescription");
         // 
         // backgroundWorker
         // 
         this.backgroundWorker.WorkerSupportsCancellation = true;
         this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
         this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
         // 
         // AddForm
         // 
         this.AcceptButton = this.btnOK;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.btnCancel;
         this.Controls.Add(this.groupBox1);
         this.Controls.Add(this.btnAccounts);
         this.Controls.Add(this.cmbAccounts);
         this.Controls.Add(this.label1);
         this.Controls.Add(this.btnCancel);
         this.Controls.Add(this.btnOK);
         this.Name = "AddForm";
         this.ShowInTaskbar = false;
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SelectTMForm_FormClosing);
         this.groupBox1.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.imageWait)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();

      }

      #endregion

      private System.Windows.Forms.Button btnCancel;
      private System.Windows.Forms.Button btnOK;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.ComboBox cmbAccounts;
      private System.Windows.Forms.Button btnAccounts;
      protected System.Windows.Forms.GroupBox groupBox1;
      private System.Windows.Forms.ListView listTranslationMemories;
      private System.Windows.Forms.ColumnHeader colName;
      private System.Windows.Forms.ColumnHeader colDescription;
      private System.ComponentModel.BackgroundWorker backgroundWorker;
      private System.Windows.Forms.PictureBox imageWait;
   }
}
