namespace DotNetSetup
{
    partial class SetupPageSigning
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupPageSigning));
            this.txtfilepath = new System.Windows.Forms.TextBox();
            this.btnSigning = new System.Windows.Forms.Button();
            this.groupboxSigning = new System.Windows.Forms.GroupBox();
            this.btndirpath = new System.Windows.Forms.Button();
            this.txtdirpath = new System.Windows.Forms.TextBox();
            this.rbtndirpath = new System.Windows.Forms.RadioButton();
            this.rbtnfilepath = new System.Windows.Forms.RadioButton();
            this.groupboxSigning.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtfilepath
            // 
            resources.ApplyResources(this.txtfilepath, "txtfilepath");
            this.txtfilepath.Name = "txtfilepath";
            // 
            // btnSigning
            // 
            resources.ApplyResources(this.btnSigning, "btnSigning");
            this.btnSigning.Name = "btnSigning";
            this.btnSigning.UseVisualStyleBackColor = true;
            this.btnSigning.Click += new System.EventHandler(this.btnsigning_Click);
            // 
            // groupboxSigning
            // 
            resources.ApplyResources(this.groupboxSigning, "groupboxSigning");
            this.groupboxSigning.Controls.Add(this.btndirpath);
            this.groupboxSigning.Controls.Add(this.txtdirpath);
            this.groupboxSigning.Controls.Add(this.rbtndirpath);
            this.groupboxSigning.Controls.Add(this.rbtnfilepath);
            this.groupboxSigning.Controls.Add(this.btnSigning);
            this.groupboxSigning.Controls.Add(this.txtfilepath);
            this.groupboxSigning.Name = "groupboxSigning";
            this.groupboxSigning.TabStop = false;
            // 
            // btndirpath
            // 
            resources.ApplyResources(this.btndirpath, "btndirpath");
            this.btndirpath.Name = "btndirpath";
            this.btndirpath.UseVisualStyleBackColor = true;
            this.btndirpath.Click += new System.EventHandler(this.btndirpath_Click);
            // 
            // txtdirpath
            // 
            resources.ApplyResources(this.txtdirpath, "txtdirpath");
            this.txtdirpath.Name = "txtdirpath";
            // 
            // rbtndirpath
            // 
            resources.ApplyResources(this.rbtndirpath, "rbtndirpath");
            this.rbtndirpath.Name = "rbtndirpath";
            this.rbtndirpath.TabStop = true;
            this.rbtndirpath.UseVisualStyleBackColor = true;
            this.rbtndirpath.CheckedChanged += new System.EventHandler(this.rbtndirpath_CheckedChanged);
            // 
            // rbtnfilepath
            // 
            resources.ApplyResources(this.rbtnfilepath, "rbtnfilepath");
            this.rbtnfilepath.Name = "rbtnfilepath";
            this.rbtnfilepath.TabStop = true;
            this.rbtnfilepath.UseVisualStyleBackColor = true;
            this.rbtnfilepath.CheckedChanged += new System.EventHandler(this.rbtnfilepath_CheckedChanged);
            // 
            // SetupPageSigning
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupboxSigning);
            this.Name = "SetupPageSigning";
            this.Controls.SetChildIndex(this.groupboxSigning, 0);
            this.groupboxSigning.ResumeLayout(false);
            this.groupboxSigning.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TextBox txtfilepath;
        private System.Windows.Forms.Button btnSigning;
        private System.Windows.Forms.GroupBox groupboxSigning;
        private System.Windows.Forms.Button btndirpath;
        private System.Windows.Forms.TextBox txtdirpath;
        private System.Windows.Forms.RadioButton rbtndirpath;
        private System.Windows.Forms.RadioButton rbtnfilepath;
    }
}
