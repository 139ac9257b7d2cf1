using System.Windows.Forms;

namespace BelviVel
{
    partial class SetupPageApkSigning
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupPageApkSigning));
            this.labelJDK = new System.Windows.Forms.Label();
            this.labelKeystore = new System.Windows.Forms.Label();
            this.labelKeystorePass = new System.Windows.Forms.Label();
            this.labelKeyAlias = new System.Windows.Forms.Label();
            this.labelKeyPass = new System.Windows.Forms.Label();
            this.m_jdkPath = new System.Windows.Forms.TextBox();
            this.m_keystorePath = new System.Windows.Forms.TextBox();
            this.m_keystorePass = new System.Windows.Forms.TextBox();
            this.m_keyAlias = new System.Windows.Forms.TextBox();
            this.m_keyPass = new System.Windows.Forms.TextBox();
            this.m_jdkPathButton = new System.Windows.Forms.Button();
            this.m_keystorePathButton = new System.Windows.Forms.Button();
            this.m_signApk = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // labelJDK
            // 
            resources.ApplyResources(this.labelJDK, "labelJDK");
            this.labelJDK.Name = "labelJDK";
            // 
            // labelKeystore
            // 
            resources.ApplyResources(this.labelKeystore, "labelKeystore");
            this.labelKeystore.Name = "labelKeystore";
            // 
            // labelKeystorePass
            // 
            resources.ApplyResources(this.labelKeystorePass, "labelKeystorePass");
            this.labelKeystorePass.Name = "labelKeystorePass";
            // 
            // labelKeyAlias
            // 
            resources.ApplyResources(this.labelKeyAlias, "labelKeyAlias");
            this.labelKeyAlias.Name = "labelKeyAlias";
            // 
            // labelKeyPass
            // 
            resources.ApplyResources(this.labelKeyPass, "labelKeyPass");
            this.labelKeyPass.Name = "labelKeyPass";
            // 
            // m_jdkPath
            // 
            resources.ApplyResources(this.m_jdkPath, "m_jdkPath");
            this.m_jdkPath.Name = "m_jdkPath";
            this.m_jdkPath.ReadOnly = true;
            // 
            // m_keystorePath
            // 
            resources.ApplyResources(this.m_keystorePath, "m_keystorePath");
            this.m_keystorePath.Name = "m_keystorePath";
            this.m_keystorePath.ReadOnly = true;
            // 
            // m_keystorePass
            // 
            resources.ApplyResources(this.m_keystorePass, "m_keystorePass");
            this.m_keystorePass.Name = "m_keystorePass";
            // 
            // m_keyAlias
            // 
            resources.ApplyResources(this.m_keyAlias, "m_keyAlias");
            this.m_keyAlias.Name = "m_keyAlias";
            // 
            // m_keyPass
            // 
            resources.ApplyResources(this.m_keyPass, "m_keyPass");
            this.m_keyPass.Name = "m_keyPass";
            // 
            // m_jdkPathButton
            // 
            resources.ApplyResources(this.m_jdkPathButton, "m_jdkPathButton");
            this.m_jdkPathButton.Name = "m_jdkPathButton";
            this.m_jdkPathButton.UseVisualStyleBackColor = true;
            this.m_jdkPathButton.Click += new System.EventHandler(this.m_jdkPathButton_Click);
            // 
            // m_keystorePathButton
            // 
            resources.ApplyResources(this.m_keystorePathButton, "m_keystorePathButton");
            this.m_keystorePathButton.Name = "m_keystorePathButton";
            this.m_keystorePathButton.UseVisualStyleBackColor = true;
            this.m_keystorePathButton.Click += new System.EventHandler(this.m_keystorePathButton_Click);
            // 
            // m_signApk
            // 
            resources.ApplyResources(this.m_signApk, "m_signApk");
            this.m_signApk.Name = "m_signApk";
            this.m_signApk.UseVisualStyleBackColor = true;
            this.m_signApk.CheckedChanged += new System.EventHandler(this.m_signApk_CheckedChanged);
            // 
            // SetupPageApkSigning
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_signApk);
            this.Controls.Add(this.m_keystorePathButton);
            this.Controls.Add(this.m_jdkPathButton);
            this.Controls.Add(this.m_keyPass);
            this.Controls.Add(this.m_keyAlias);
            this.Controls.Add(this.m_keystorePass);
            this.Controls.Add(this.m_keystorePath);
            this.Controls.Add(this.m_jdkPath);
            this.Controls.Add(this.labelKeyPass);
            this.Controls.Add(this.labelKeyAlias);
            this.Controls.Add(this.labelKeystorePass);
            this.Controls.Add(this.labelKeystore);
            this.Controls.Add(this.labelJDK);
            this.Name = "SetupPageApkSigning";
            this.Controls.SetChildIndex(this.labelJDK, 0);
            this.Controls.SetChildIndex(this.labelKeystore, 0);
            this.Controls.SetChildIndex(this.labelKeystorePass, 0);
            this.Controls.SetChildIndex(this.labelKeyAlias, 0);
            this.Controls.SetChildIndex(this.labelKeyPass, 0);
            this.Controls.SetChildIndex(this.m_jdkPath, 0);
            this.Controls.SetChildIndex(this.m_keystorePath, 0);
            this.Controls.SetChildIndex(this.m_keystorePass, 0);
            this.Controls.SetChildIndex(this.m_keyAlias, 0);
            this.Controls.SetChildIndex(this.m_keyPass, 0);
            this.Controls.SetChildIndex(this.m_jdkPathButton, 0);
            this.Controls.SetChildIndex(this.m_keystorePathButton, 0);
            this.Controls.SetChildIndex(this.m_signApk, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label labelJDK;
        private Label labelKeystore;
        private Label labelKeystorePass;
        private Label labelKeyAlias;
        private Label labelKeyPass;
        private TextBox m_jdkPath;
        private TextBox m_keystorePath;
        private TextBox m_keystorePass;
        private TextBox m_keyAlias;
        private TextBox m_keyPass;
        private Button m_jdkPathButton;
        private Button m_keystorePathButton;
        private CheckBox m_signApk;
    }
}
