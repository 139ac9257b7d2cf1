using System.ComponentModel;
using System.Windows.Forms;
using DnFTPExportTarget.Properties;

namespace DnFTPExportTarget
{
    partial class PageEMailOptions
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PageEMailOptions));
            this.lblSubject = new Label();
            this.lblBody = new Label();
            this.txtSubject = new TextBox();
            this.txtBody = new TextBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.panelSMTP = new Panel();
            this.chkEnableSsl = new CheckBox();
            this.txtSMTPPort = new TextBox();
            this.txtSMTPPassword = new TextBox();
            this.txtSMTPLogin = new TextBox();
            this.txtSMTPHost = new TextBox();
            this.radioSMTP = new RadioButton();
            this.radioMapi = new RadioButton();
            this.panelMapi = new Panel();
            this.chkMapiDialog = new CheckBox();
            this.label6 = new Label();
            this.txtFrom = new TextBox();
            this.cbSendUpdateEmail = new CheckBox();
            this.rbExport = new RadioButton();
            this.rbUpdate = new RadioButton();
            this.panel1 = new Panel();
            this.panelSMTP.SuspendLayout();
            this.panelMapi.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblSubject
            // 
            resources.ApplyResources(this.lblSubject, "lblSubject");
            this.lblSubject.Name = "lblSubject";
            // 
            // lblBody
            // 
            resources.ApplyResources(this.lblBody, "lblBody");
            this.lblBody.Name = "lblBody";
            // 
            // txtSubject
            // 
            resources.ApplyResources(this.txtSubject, "txtSubject");
            this.txtSubject.Name = "txtSubject";
            // 
            // txtBody
            // 
            resources.ApplyResources(this.txtBody, "txtBody");
            this.txtBody.Name = "txtBody";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // panelSMTP
            // 
            resources.ApplyResources(this.panelSMTP, "panelSMTP");
            this.panelSMTP.Controls.Add(this.chkEnableSsl);
            this.panelSMTP.Controls.Add(this.txtSMTPPort);
            this.panelSMTP.Controls.Add(this.txtSMTPPassword);
            this.panelSMTP.Controls.Add(this.txtSMTPLogin);
            this.panelSMTP.Controls.Add(this.txtSMTPHost);
            this.panelSMTP.Controls.Add(this.label2);
            this.panelSMTP.Controls.Add(this.label3);
            this.panelSMTP.Controls.Add(this.label5);
            this.panelSMTP.Controls.Add(this.label4);
            this.panelSMTP.Name = "panelSMTP";
            // 
            // chkEnableSsl
            // 
            resources.ApplyResources(this.chkEnableSsl, "chkEnableSsl");
            this.chkEnableSsl.Name = "chkEnableSsl";
            this.chkEnableSsl.UseVisualStyleBackColor = true;
            // 
            // txtSMTPPort
            // 
            resources.ApplyResources(this.txtSMTPPort, "txtSMTPPort");
            this.txtSMTPPort.Name = "txtSMTPPort";
            // 
            // txtSMTPPassword
            // 
            resources.ApplyResources(this.txtSMTPPassword, "txtSMTPPassword");
            this.txtSMTPPassword.Name = "txtSMTPPassword";
            this.txtSMTPPassword.UseSystemPasswordChar = true;
            // 
            // txtSMTPLogin
            // 
            resources.ApplyResources(this.txtSMTPLogin, "txtSMTPLogin");
            this.txtSMTPLogin.Name = "txtSMTPLogin";
            // 
            // txtSMTPHost
            // 
            resources.ApplyResources(this.txtSMTPHost, "txtSMTPHost");
            this.txtSMTPHost.Name = "txtSMTPHost";
            // 
            // radioSMTP
            // 
            resources.ApplyResources(this.radioSMTP, "radioSMTP");
            this.radioSMTP.Name = "radioSMTP";
            this.radioSMTP.TabStop = true;
            this.radioSMTP.UseVisualStyleBackColor = true;
            this.radioSMTP.CheckedChanged += new System.EventHandler(this.DataChanged);
            // 
            // radioMapi
            // 
            resources.ApplyResources(this.radioMapi, "radioMapi");
            this.radioMapi.Name = "radioMapi";
            this.radioMapi.TabStop = true;
            this.radioMapi.UseVisualStyleBackColor = true;
            this.radioMapi.CheckedChanged += new System.EventHandler(this.DataChanged);
            // 
            // panelMapi
            // 
            resources.ApplyResources(this.panelMapi, "panelMapi");
            this.panelMapi.Controls.Add(this.chkMapiDialog);
            this.panelMapi.Name = "panelMapi";
            // 
            // chkMapiDialog
            // 
            resources.ApplyResources(this.chkMapiDialog, "chkMapiDialog");
            this.chkMapiDialog.Name = "chkMapiDialog";
            this.chkMapiDialog.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // txtFrom
            // 
            resources.ApplyResources(this.txtFrom, "txtFrom");
            this.txtFrom.Name = "txtFrom";
            // 
            // cbSendUpdateEmail
            // 
            resources.ApplyResources(this.cbSendUpdateEmail, "cbSendUpdateEmail");
            this.cbSendUpdateEmail.Name = "cbSendUpdateEmail";
            this.cbSendUpdateEmail.UseVisualStyleBackColor = true;
            this.cbSendUpdateEmail.CheckedChanged += new System.EventHandler(this.cbSendUpdateEmail_CheckedChanged);
            // 
            // rbExport
            // 
            resources.ApplyResources(this.rbExport, "rbExport");
            this.rbExport.Checked = true;
            this.rbExport.Name = "rbExport";
            this.rbExport.TabStop = true;
            this.rbExport.UseVisualStyleBackColor = true;
            this.rbExport.CheckedChanged += new System.EventHandler(this.rbExport_CheckedChanged);
            // 
            // rbUpdate
            // 
            resources.ApplyResources(this.rbUpdate, "rbUpdate");
            this.rbUpdate.Name = "rbUpdate";
            this.rbUpdate.TabStop = true;
            this.rbUpdate.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.rbUpdate);
            this.panel1.Controls.Add(this.rbExport);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // PageEMailOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.cbSendUpdateEmail);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.panelMapi);
            this.Controls.Add(this.radioSMTP);
            this.Controls.Add(this.radioMapi);
            this.Controls.Add(this.txtFrom);
            this.Controls.Add(this.panelSMTP);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtBody);
            this.Controls.Add(this.txtSubject);
            this.Controls.Add(this.lblBody);
            this.Controls.Add(this.lblSubject);
            this.Name = "PageEMailOptions";
            this.panelSMTP.ResumeLayout(false);
            this.panelSMTP.PerformLayout();
            this.panelMapi.ResumeLayout(false);
            this.panelMapi.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label lblSubject;
        private Label lblBody;
        private TextBox txtSubject;
        private TextBox txtBody;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Panel panelSMTP;
        private TextBox txtSMTPPort;
        private TextBox txtSMTPPassword;
        private TextBox txtSMTPLogin;
        private TextBox txtSMTPHost;
        private RadioButton radioSMTP;
        private RadioButton radioMapi;
        private Panel panelMapi;
        private CheckBox chkMapiDialog;
        private Label label6;
        private TextBox txtFrom;
        private CheckBox chkEnableSsl;
        private CheckBox cbSendUpdateEmail;
        private Panel panel1;
        private RadioButton rbUpdate;
        private RadioButton rbExport;
    }
}
