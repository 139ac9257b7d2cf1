/*
 * Modal dialog for signing in, signing out and choosing the active account. On load it tries a
 * silent login. The Login button runs the interactive login and saves the config on success, and
 * picking an entry in the account list switches to that account and saves it. The form's own
 * LanguageCloudSupport loads the config from the given path. RunSetup returns the validated
 * account, or null when the dialog closes while signed out.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CloudAccess {
    public class LanguageCloudSetupForm : Form {
        private LanguageCloudSupport LanguageCloud;

        private bool IsLoggedIn;
        private List<LCAccount> Accounts;
        private LCAccount CurrentAccount;
        private LCValidatedAcount ValidatedAccount;
        /// <summary>
        /// Starts true so that selection events raised while the list is being bound are ignored.
        /// UpdateData and the logout handler set it around every DataSource change.
        /// </summary>
        private bool IgnoreAccountSelection = true;
        /// <summary>
        /// Once set it stays set, and updateStatus copies it into the error label on each call.
        /// </summary>
        private string LastError;

        private IContainer components;
        private Label lblError;
        private Button btClose;
        private Label label1;
        private ComboBox cbAccounts;
        private Button btLogin;
        private Button btLogout;
        private PictureBox pictureBox1;
        private Label label15;
        private PictureBox pictureBox2;
        private Label label7;
        private Button btHelp;
        private PictureBox pictureBox3;
        private Label lblWait;

        public LanguageCloudSetupForm(string configPath) {
            this.LanguageCloud = new LanguageCloudSupport();
            this.LanguageCloud.LoadConfig(configPath);
            InitializeComponent();
        }

        public LCValidatedAcount RunSetup() {
            this.ShowDialog();
            return ValidatedAccount;
        }

        /// <summary>
        /// Moves the hidden Logout button to the Login button's spot, so updateStatus can show
        /// exactly one of the two in the same place.
        /// </summary>
        private async void LanguageCloudSetupForm_Load(object sender, EventArgs e) {
            this.btLogout.Location = this.btLogin.Location;
            this.btLogout.Visible = false;

            var login = await LanguageCloud.Login(false);
            UpdateData(login);
        }

        private bool UpdateData(LCResponse<LCValidatedAcount> result) {
            IsLoggedIn = !result.IsError;
            updateStatus();

            if (!IsLoggedIn) {
                ValidatedAccount = null;

                // Errors equal to UserCancel, or to 'invalid token' (the text a silent Login
                // returns when no usable token exists), are not shown.
                if (result.Error != "UserCancel" && result.Error != "invalid token") {
                    LastError = result.Error;
                    updateStatus();
                }


                return false;
            }

            // ValidatedAccount is set before SelectedItem below because that assignment fires
            // cbAccounts_SelectedValueChanged. The handler writes the chosen account into
            // ValidatedAccount and saves it.
            ValidatedAccount = result.Data;

            CurrentAccount = result.Data.Account;
            Accounts = result.Data.Accounts;

            this.IgnoreAccountSelection = true;
            this.cbAccounts.DataSource = Accounts;
            this.cbAccounts.DisplayMember = "DisplayName";
            this.IgnoreAccountSelection = false;

            cbAccounts.SelectedItem = CurrentAccount;

            updateStatus();

            return true;
        }

        private async void btLogin_Click(object sender, EventArgs e) {
            // Login and Close are disabled while the sign-in is awaited, so these buttons cannot
            // be used mid-flow.
            btLogin.Enabled = false;
            btClose.Enabled = false;
            lblWait.Visible = true;
            lblError.Text = "";
            lblError.Visible = false;

            var login = await LanguageCloud.Login(true);
            lblWait.Visible = false;

            if (UpdateData(login)) {
                LanguageCloud.SaveConfig();
            } else {
                lblError.Visible = true;
            }

            btLogin.Enabled = true;
            btClose.Enabled = true;
        }

        private async void btLogout_Click(object sender, EventArgs e) {
            btLogout.Enabled = false;

            await LanguageCloud.Logout();

            this.IgnoreAccountSelection = true;
            this.cbAccounts.DataSource = null;
            this.IgnoreAccountSelection = false;
            IsLoggedIn = false;
            ValidatedAccount = null;
            updateStatus();

            btLogout.Enabled = true;
        }

        private void updateStatus() {
            btLogin.Visible = !IsLoggedIn;
            btLogout.Visible = IsLoggedIn;
            cbAccounts.Enabled = IsLoggedIn;

            if (LastError != null) {
                lblError.Text = LastError;
            }
        }

        /// <summary>
        /// Applies the choice at once: the selected account becomes the stored account, the config
        /// is saved, and the returned ValidatedAccount points at it.
        /// </summary>
        private void cbAccounts_SelectedValueChanged(object sender, EventArgs e) {
            if (IgnoreAccountSelection) return;

            this.CurrentAccount = cbAccounts.SelectedItem as LCAccount;
            LanguageCloud.SwitchAccount(this.CurrentAccount);
            LanguageCloud.SaveConfig();
            ValidatedAccount.Account = this.CurrentAccount;
            updateStatus();
        }

        private void btClose_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void btHelp_Click(object sender, EventArgs e) {
            // Opens the help page in the default handler, with the localized ResourceLangId string
            // as part of the path.
            System.Diagnostics.Process.Start("https://docs.vendor.example/Passolo2022/" + Resources.ResourceLangId + "/SignInCloud");
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LanguageCloudSetupForm));
            this.lblError = new Label();
            this.btClose = new Button();
            this.label1 = new Label();
            this.cbAccounts = new ComboBox();
            this.btLogin = new Button();
            this.btLogout = new Button();
            this.pictureBox1 = new PictureBox();
            this.label15 = new Label();
            this.pictureBox2 = new PictureBox();
            this.label7 = new Label();
            this.btHelp = new Button();
            this.pictureBox3 = new PictureBox();
            this.lblWait = new Label();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            ((ISupportInitialize)this.pictureBox2).BeginInit();
            ((ISupportInitialize)this.pictureBox3).BeginInit();
            this.SuspendLayout();
            // lblError
            this.lblError.ForeColor = Color.DarkRed;
            resources.ApplyResources(this.lblError, "lblError");
            this.lblError.Name = "lblError";
            // btClose
            resources.ApplyResources(this.btClose, "btClose");
            this.btClose.DialogResult = DialogResult.Cancel;
            this.btClose.Name = "btClose";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new EventHandler(this.btClose_Click);
            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = Color.FromArgb(65, 65, 65);
            this.label1.Name = "label1";
            // cbAccounts
            this.cbAccounts.BackColor = Color.White;
            this.cbAccounts.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbAccounts, "cbAccounts");
            this.cbAccounts.FormattingEnabled = true;
            this.cbAccounts.Name = "cbAccounts";
            this.cbAccounts.SelectedValueChanged += new EventHandler(this.cbAccounts_SelectedValueChanged);
            // btLogin
            resources.ApplyResources(this.btLogin, "btLogin");
            this.btLogin.BackColor = Color.Teal;
            this.btLogin.ForeColor = Color.White;
            this.btLogin.Name = "btLogin";
            this.btLogin.UseVisualStyleBackColor = false;
            this.btLogin.Click += new EventHandler(this.btLogin_Click);
            // btLogout
            resources.ApplyResources(this.btLogout, "btLogout");
            this.btLogout.Name = "btLogout";
            this.btLogout.UseVisualStyleBackColor = true;
            this.btLogout.Click += new EventHandler(this.btLogout_Click);
            // pictureBox1
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackgroundImage = Resources.bkg;
            this.pictureBox1.InitialImage = Resources.bkg;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // label15
            resources.ApplyResources(this.label15, "label15");
            this.label15.BackColor = Color.White;
            this.label15.ForeColor = Color.FromArgb(51, 174, 228);
            this.label15.Name = "label15";
            // pictureBox2
            this.pictureBox2.BackColor = Color.White;
            this.pictureBox2.BackgroundImage = Resources.Avatar;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // label7
            resources.ApplyResources(this.label7, "label7");
            this.label7.BackColor = Color.White;
            this.label7.ForeColor = Color.FromArgb(64, 64, 64);
            this.label7.Name = "label7";
            // btHelp
            resources.ApplyResources(this.btHelp, "btHelp");
            this.btHelp.Name = "btHelp";
            this.btHelp.UseVisualStyleBackColor = true;
            this.btHelp.Click += new EventHandler(this.btHelp_Click);
            // pictureBox3
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.BackColor = Color.Silver;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // lblWait
            resources.ApplyResources(this.lblWait, "lblWait");
            this.lblWait.ForeColor = Color.FromArgb(65, 65, 65);
            this.lblWait.Name = "lblWait";
            // LanguageCloudSetupForm
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btClose;
            this.Controls.Add(this.lblWait);
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.btHelp);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btLogout);
            this.Controls.Add(this.btLogin);
            this.Controls.Add(this.cbAccounts);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.btClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LanguageCloudSetupForm";
            this.Load += new EventHandler(this.LanguageCloudSetupForm_Load);
            ((ISupportInitialize)this.pictureBox1).EndInit();
            ((ISupportInitialize)this.pictureBox2).EndInit();
            ((ISupportInitialize)this.pictureBox3).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
