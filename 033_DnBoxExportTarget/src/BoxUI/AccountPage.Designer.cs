namespace DnBoxExportTarget.BoxUI
{
    partial class AccountPage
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountPage));
            this.logoutButton = new System.Windows.Forms.Button();
            this.welcomeLabel = new System.Windows.Forms.Label();
            this.ProjectsGridView = new System.Windows.Forms.DataGridView();
            this.BundleName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ExportedTo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Owner = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Location = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.refreshToolButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.OpenButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.RemoveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.DefaultLocationToolstripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.UsersToolstripButton = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.ProjectsGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // logoutButton
            // 
            this.logoutButton.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.logoutButton, "logoutButton");
            this.logoutButton.Name = "logoutButton";
            this.logoutButton.UseVisualStyleBackColor = false;
            this.logoutButton.Click += new System.EventHandler(this.logoutButton_Click);
            // 
            // welcomeLabel
            // 
            resources.ApplyResources(this.welcomeLabel, "welcomeLabel");
            this.welcomeLabel.ForeColor = System.Drawing.Color.Black;
            this.welcomeLabel.Name = "welcomeLabel";
            // 
            // ProjectsGridView
            // 
            resources.ApplyResources(this.ProjectsGridView, "ProjectsGridView");
            this.ProjectsGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.ProjectsGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.ProjectsGridView.BackgroundColor = System.Drawing.Color.White;
            this.ProjectsGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ProjectsGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.BundleName,
            this.ExportedTo,
            this.Owner,
            this.Location});
            this.ProjectsGridView.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.ProjectsGridView.Name = "ProjectsGridView";
            this.ProjectsGridView.RowHeadersVisible = false;
            this.ProjectsGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.ProjectsGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.ProjectsGridView_CellDoubleClick);
            this.ProjectsGridView.SelectionChanged += new System.EventHandler(this.ProjectsGridView_SelectionChanged);
            // 
            // BundleName
            // 
            this.BundleName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.BundleName.FillWeight = 35F;
            resources.ApplyResources(this.BundleName, "BundleName");
            this.BundleName.Name = "BundleName";
            this.BundleName.ReadOnly = true;
            this.BundleName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // ExportedTo
            // 
            this.ExportedTo.FillWeight = 17F;
            resources.ApplyResources(this.ExportedTo, "ExportedTo");
            this.ExportedTo.Name = "ExportedTo";
            this.ExportedTo.ReadOnly = true;
            // 
            // Owner
            // 
            this.Owner.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Owner.FillWeight = 15F;
            resources.ApplyResources(this.Owner, "Owner");
            this.Owner.Name = "Owner";
            this.Owner.ReadOnly = true;
            // 
            // Location
            // 
            this.Location.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Location.FillWeight = 30F;
            resources.ApplyResources(this.Location, "Location");
            this.Location.Name = "Location";
            this.Location.ReadOnly = true;
            this.Location.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = BoxResources.WelcomeImage;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.Color.WhiteSmoke;
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshToolButton,
            this.toolStripSeparator1,
            this.OpenButton,
            this.toolStripSeparator2,
            this.RemoveToolStripButton,
            this.toolStripSeparator3,
            this.DefaultLocationToolstripButton,
            this.toolStripSeparator4,
            this.UsersToolstripButton});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // refreshToolButton
            // 
            this.refreshToolButton.BackColor = System.Drawing.Color.WhiteSmoke;
            this.refreshToolButton.Image = global::DnBoxExportTarget.BoxResources.refresh;
            resources.ApplyResources(this.refreshToolButton, "refreshToolButton");
            this.refreshToolButton.Name = "refreshToolButton";
            this.refreshToolButton.Click += new System.EventHandler(this.refreshToolButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // OpenButton
            // 
            resources.ApplyResources(this.OpenButton, "OpenButton");
            this.OpenButton.Image = global::DnBoxExportTarget.BoxResources.package_open16;
            this.OpenButton.Name = "OpenButton";
            this.OpenButton.Click += new System.EventHandler(this.OpenButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // RemoveToolStripButton
            // 
            resources.ApplyResources(this.RemoveToolStripButton, "RemoveToolStripButton");
            this.RemoveToolStripButton.Image = global::DnBoxExportTarget.BoxResources.delete;
            this.RemoveToolStripButton.Name = "RemoveToolStripButton";
            this.RemoveToolStripButton.Click += new System.EventHandler(this.RemoveToolStripButton_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // DefaultLocationToolstripButton
            // 
            this.DefaultLocationToolstripButton.Image = global::DnBoxExportTarget.BoxResources.folder_open16;
            resources.ApplyResources(this.DefaultLocationToolstripButton, "DefaultLocationToolstripButton");
            this.DefaultLocationToolstripButton.Name = "DefaultLocationToolstripButton";
            this.DefaultLocationToolstripButton.Click += new System.EventHandler(this.DefaultLocationToolstripButton_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // UsersToolstripButton
            // 
            this.UsersToolstripButton.Image = global::DnBoxExportTarget.BoxResources.user;
            resources.ApplyResources(this.UsersToolstripButton, "UsersToolstripButton");
            this.UsersToolstripButton.Name = "UsersToolstripButton";
            this.UsersToolstripButton.Click += new System.EventHandler(this.UsersToolstripButton_Click);
            // 
            // AccountPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.logoutButton);
            this.Controls.Add(this.welcomeLabel);
            this.Controls.Add(this.ProjectsGridView);
            this.Name = "AccountPage";
            ((System.ComponentModel.ISupportInitialize)(this.ProjectsGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
        private System.Windows.Forms.Button logoutButton;
        private System.Windows.Forms.Label welcomeLabel;
        private System.Windows.Forms.DataGridView ProjectsGridView;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton refreshToolButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton OpenButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton RemoveToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton DefaultLocationToolstripButton;        
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton UsersToolstripButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn BundleName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ExportedTo;
        private System.Windows.Forms.DataGridViewTextBoxColumn Owner;
        private System.Windows.Forms.DataGridViewTextBoxColumn Location;        
    }
}
