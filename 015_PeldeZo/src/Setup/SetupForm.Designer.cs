namespace PeldeZo.Setup
{
    partial class SetupForm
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupForm));
            treeMain = new System.Windows.Forms.TreeView();
            cbDiscardComments = new System.Windows.Forms.CheckBox();
            btnCancel = new System.Windows.Forms.Button();
            btnOk = new System.Windows.Forms.Button();
            lblProjects = new System.Windows.Forms.Label();
            lblSelectedProject = new System.Windows.Forms.Label();
            toolTipComments = new System.Windows.Forms.ToolTip(components);
            cbResjsonComments = new System.Windows.Forms.CheckBox();
            toolTipMetaData = new System.Windows.Forms.ToolTip(components);
            SuspendLayout();

            // treeMain 
            resources.ApplyResources(treeMain, "treeMain");
            treeMain.Name = "treeMain";
            treeMain.BeforeSelect += treeMain_BeforeSelect;
            treeMain.AfterSelect += treeMain_AfterSelect;

            // cbDiscardComments
            resources.ApplyResources(cbDiscardComments, "cbDiscardComments");
            cbDiscardComments.Name = "cbDiscardComments";
            toolTipComments.SetToolTip(cbDiscardComments, resources.GetString("cbDiscardComments.ToolTip"));
            cbDiscardComments.UseVisualStyleBackColor = true;

            // btnCancel
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;

            // btnOk
            resources.ApplyResources(btnOk, "btnOk");
            btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOk.Name = "btnOk";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += btnOk_Click;

            // lblProjects
            resources.ApplyResources(lblProjects, "lblProjects");
            lblProjects.Name = "lblProjects";

            // lblSelectedProject
            resources.ApplyResources(lblSelectedProject, "lblSelectedProject");
            lblSelectedProject.Name = "lblSelectedProject";

            // toolTipComments
            toolTipComments.ToolTipTitle = "Supported Comments";

            // cbResjsonComments
            resources.ApplyResources(cbResjsonComments, "cbResjsonComments");
            cbResjsonComments.Name = "cbResjsonComments";
            cbResjsonComments.UseVisualStyleBackColor = true;

            // toolTipMetaData
            toolTipMetaData.ToolTipTitle = "File Metadata";

            // SetupForm
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(cbResjsonComments);
            Controls.Add(lblSelectedProject);
            Controls.Add(lblProjects);
            Controls.Add(cbDiscardComments);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Controls.Add(treeMain);
            Name = "SetupForm";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TreeView treeMain;
        private System.Windows.Forms.CheckBox cbDiscardComments;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;        
        private System.Windows.Forms.Label lblProjects;
        private System.Windows.Forms.Label lblSelectedProject;
        private System.Windows.Forms.ToolTip toolTipComments;
        private System.Windows.Forms.ToolTip toolTipMetaData;
        private System.Windows.Forms.CheckBox cbResjsonComments;
    }
}
