namespace WelroVex
{
    partial class FormMainSetup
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMainSetup));
            this.linkOther = new System.Windows.Forms.LinkLabel();
            this.BtnClose = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.linkLogin = new System.Windows.Forms.LinkLabel();
            this.linkSettings = new System.Windows.Forms.LinkLabel();
            this.linkLogout = new System.Windows.Forms.LinkLabel();
            this.lblError = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // linkOther
            // 
            this.linkOther.ActiveLinkColor = System.Drawing.Color.FromArgb(1, 123, 74);
            resources.ApplyResources(this.linkOther, "linkOther");
            this.linkOther.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkOther.LinkColor = System.Drawing.Color.FromArgb(1, 123, 74);
            this.linkOther.Name = "linkOther";
            this.linkOther.TabStop = true;
            this.linkOther.VisitedLinkColor = System.Drawing.Color.FromArgb(1, 123, 74);
            this.linkOther.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkOther_LinkClicked);
            // 
            // BtnClose
            // 
            resources.ApplyResources(this.BtnClose, "BtnClose");
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.UseVisualStyleBackColor = true;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // lblStatus
            // 
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.Name = "lblStatus";
            // 
            // linkLogin
            // 
            this.linkLogin.ActiveLinkColor = System.Drawing.Color.FromArgb(1, 123, 74);
            resources.ApplyResources(this.linkLogin, "linkLogin");
            this.linkLogin.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkLogin.LinkColor = System.Drawing.Color.FromArgb(1, 123, 74);
            this.linkLogin.Name = "linkLogin";
            this.linkLogin.TabStop = true;
            this.linkLogin.VisitedLinkColor = System.Drawing.Color.FromArgb(1, 123, 74);
            this.linkLogin.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLogin_LinkClicked);
            // 
            // linkSettings
            // 
            this.linkSettings.ActiveLinkColor = System.Drawing.Color.FromArgb(1, 123, 74);
            resources.ApplyResources(this.linkSettings, "linkSettings");
            this.linkSettings.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkSettings.LinkColor = System.Drawing.Color.FromArgb(1, 123, 74);
            this.linkSettings.Name = "linkSettings";
            this.linkSettings.TabStop = true;
            this.linkSettings.VisitedLinkColor = System.Drawing.Color.FromArgb(1, 123, 74);
            this.linkSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSettings_LinkClicked);
            // 
            // linkLogout
            // 
            this.linkLogout.ActiveLinkColor = System.Drawing.Color.FromArgb(1, 123, 74);
            resources.ApplyResources(this.linkLogout, "linkLogout");
            this.linkLogout.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkLogout.LinkColor = System.Drawing.Color.FromArgb(1, 123, 74);
            this.linkLogout.Name = "linkLogout";
            this.linkLogout.TabStop = true;
            this.linkLogout.VisitedLinkColor = System.Drawing.Color.FromArgb(1, 123, 74);
            this.linkLogout.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLogout_LinkClicked);
            // 
            // lblError
            // 
            resources.ApplyResources(this.lblError, "lblError");
            this.lblError.ForeColor = System.Drawing.Color.DarkRed;
            this.lblError.Name = "lblError";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Default;
            this.pictureBox1.Image = global::WelroVex.Properties.Resources.LanguageCloudLogo;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackColor = System.Drawing.Color.FromArgb(51, 174, 228);
            this.panel2.Name = "panel2";
            // 
            // FormMainSetup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.linkLogout);
            this.Controls.Add(this.linkSettings);
            this.Controls.Add(this.linkLogin);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.linkOther);
            this.Controls.Add(this.panel2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMainSetup";
            this.Load += new System.EventHandler(this.onLoad);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.LinkLabel linkOther;
        private System.Windows.Forms.Button BtnClose;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.LinkLabel linkLogin;
        private System.Windows.Forms.LinkLabel linkSettings;
        private System.Windows.Forms.LinkLabel linkLogout;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
    }
}
