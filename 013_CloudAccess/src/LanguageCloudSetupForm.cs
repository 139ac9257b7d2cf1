/*
 * Modal dialog that signs the user in to the cloud, lists the returned accounts, lets one be
 * chosen and returns the validated account from RunSetup. It calls Login(false) when the form
 * loads and Login(true) from the Login button, and it saves the config after a successful button
 * login. Choosing an account switches to it and saves at once, and Logout empties the list.
 * UpdateData turns a login response into form state, and updateStatus maps IsLoggedIn and
 * LastError onto the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CloudAccess
{
	public class LanguageCloudSetupForm : Form
	{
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

		LanguageCloudSupport LanguageCloud;
		bool IsLoggedIn;
		List<LCAccount> Accounts;
		LCAccount CurrentAccount;
		LCValidatedAcount ValidatedAccount;
		string LastError;
		/// <summary>
		/// Starts true so selection events raised while the combo box is set up are ignored; it is
		/// toggled around every DataSource change.
		/// </summary>
		bool IgnoreAccountSelection = true;

		public LanguageCloudSetupForm(string configPath)
		{
			LanguageCloud = new LanguageCloudSupport(configPath);
			LanguageCloud.LoadConfig();
			InitializeComponent();
		}

		public LCValidatedAcount RunSetup()
		{
			// ShowDialog blocks until the form closes; the result is null unless a sign-in
			// succeeded and no logout followed.
			ShowDialog();
			return ValidatedAccount;
		}

		#region OnEvents

		private async void LanguageCloudSetupForm_Load(object sender, EventArgs e)
		{
			// The Logout button sits on top of Login, and updateStatus shows only one of them at a
			// time.
			btLogout.Location = btLogin.Location;
			btLogout.Visible = false;
			UpdateData(await LanguageCloud.Login(false));
		}

		bool UpdateData(LCResponse<LCValidatedAcount> result)
		{
			IsLoggedIn = !result.IsError;
			updateStatus();

			if (!IsLoggedIn)
			{
				ValidatedAccount = null;
				// "UserCancel" and "invalid token" failures stay silent; any other error text
				// becomes LastError for lblError.
				if (!result.Error.Equals("UserCancel") && !result.Error.Equals("invalid token"))
				{
					LastError = result.Error;
					updateStatus();
				}
				return false;
			}

			ValidatedAccount = result.Data;
			CurrentAccount = result.Data.Account;
			Accounts = result.Data.Accounts;

			// Binding a DataSource raises SelectedValueChanged, and the flag keeps that from
			// switching accounts and saving config just because the list was filled.
			IgnoreAccountSelection = true;
			cbAccounts.DataSource = Accounts;
			cbAccounts.DisplayMember = "DisplayName";
			IgnoreAccountSelection = false;

			// With the flag already cleared, this assignment can raise the selection handler,
			// which switches to and saves the current account.
			cbAccounts.SelectedItem = CurrentAccount;
			updateStatus();
			return true;
		}

		private async void  btLogin_Click(object sender, EventArgs e)
		{
			btLogin.Enabled = false;
			btClose.Enabled = false;
			lblWait.Visible = true;
			lblError.Text = "";
			lblError.Visible = false;
			var response = await LanguageCloud.Login(true);
			
			lblWait.Visible = false;
			// The config is saved only after a successful interactive login; on failure lblError
			// is shown with the text updateStatus set from LastError.
			if (UpdateData(response))
				LanguageCloud.SaveConfig();
			else
				lblError.Visible = true;
			btLogin.Enabled = true;
			btClose.Enabled = true;
		}

		private async void btLogout_Click(object sender, EventArgs e)
		{
			btLogout.Enabled = false;
			await LanguageCloud.Logout();
			IgnoreAccountSelection = true;
			// The list is cleared under the flag, so the handler does not switch accounts while it
			// empties.
			cbAccounts.DataSource = null;
			IgnoreAccountSelection = false;
			IsLoggedIn = false;
			ValidatedAccount = null;
			updateStatus();

			btLogout.Enabled = true;
		}


		void updateStatus()
		{
			btLogin.Visible = !IsLoggedIn;
			btLogout.Visible = IsLoggedIn;
			cbAccounts.Enabled = IsLoggedIn;

			if (LastError != null)
				lblError.Text = LastError;

		}

		private void cbAccounts_SelectedValueChanged(object sender, EventArgs e)
		{
			if (IgnoreAccountSelection)
				return;

			CurrentAccount = cbAccounts.SelectedItem as LCAccount;
			LanguageCloud.SwitchAccount(CurrentAccount);
			LanguageCloud.SaveConfig();

			// Keeps the account returned by RunSetup in step with the combo box choice.
			ValidatedAccount.Account = CurrentAccount;
			updateStatus();
		}

		private void btClose_Click(object sender, EventArgs e)
		{
			Close();
		}
        private void btHelp_Click(object sender, EventArgs e)
        {
			System.Diagnostics.Process.Start("https://docs.vendor.example/Passolo2022/" + Resources.ResourceLangId + "/SignInCloud");
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and wires their event handlers; texts, sizes and positions come from
		/// the form's resource file through ApplyResources.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(LanguageCloudSetupForm));
			lblError = new Label();
			btClose = new Button();
			label1 = new Label();
			cbAccounts = new ComboBox();
			btLogin = new Button();
			btLogout = new Button();
			pictureBox1 = new PictureBox();
			label15 = new Label();
			pictureBox2 = new PictureBox();
			label7 = new Label();
			btHelp = new Button();
			pictureBox3 = new PictureBox();
			lblWait = new Label();
			((ISupportInitialize)pictureBox1).BeginInit();
			((ISupportInitialize)pictureBox2).BeginInit();
			((ISupportInitialize)pictureBox3).BeginInit();
			SuspendLayout();
			// 
			// lblError
			// 
			lblError.ForeColor = Color.DarkRed;
			resources.ApplyResources(lblError, "lblError");
			lblError.Name = "lblError";
			// 
			// btClose
			// 
			resources.ApplyResources(btClose, "btClose");
			btClose.DialogResult = DialogResult.Cancel;
			btClose.Name = "btClose";
			btClose.UseVisualStyleBackColor = true;
			btClose.Click += btClose_Click;
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.ForeColor = Color.FromArgb(65, 65, 65);
			label1.Name = "label1";
			// 
			// cbAccounts
			// 
			cbAccounts.BackColor = Color.White;
			cbAccounts.DropDownStyle = ComboBoxStyle.DropDownList;
			resources.ApplyResources(cbAccounts, "cbAccounts");
			cbAccounts.FormattingEnabled = true;
			cbAccounts.Name = "cbAccounts";
			cbAccounts.SelectedValueChanged += cbAccounts_SelectedValueChanged;
			// 
			// btLogin
			// 
			resources.ApplyResources(btLogin, "btLogin");
			btLogin.BackColor = Color.Teal;
			btLogin.ForeColor = Color.White;
			btLogin.Name = "btLogin";
			btLogin.UseVisualStyleBackColor = false;
			btLogin.Click += btLogin_Click;
			// 
			// btLogout
			// 
			resources.ApplyResources(btLogout, "btLogout");
			btLogout.Name = "btLogout";
			btLogout.UseVisualStyleBackColor = true;
			btLogout.Click += btLogout_Click;
			// 
			// pictureBox1
			// 
			resources.ApplyResources(pictureBox1, "pictureBox1");
			pictureBox1.BackgroundImage = Resources.bkg;
			pictureBox1.InitialImage = Resources.bkg;
			pictureBox1.Name = "pictureBox1";
			pictureBox1.TabStop = false;
			// 
			// label15
			// 
			resources.ApplyResources(label15, "label15");
			label15.BackColor = Color.White;
			label15.ForeColor = Color.FromArgb(51, 174, 228);
			label15.Name = "label15";
			// 
			// pictureBox2
			// 
			pictureBox2.BackColor = Color.White;
			pictureBox2.BackgroundImage = Resources.Avatar;
			resources.ApplyResources(pictureBox2, "pictureBox2");
			pictureBox2.Name = "pictureBox2";
			pictureBox2.TabStop = false;
			// 
			// label7
			// 
			resources.ApplyResources(label7, "label7");
			label7.BackColor = Color.White;
			label7.ForeColor = Color.FromArgb(64, 64, 64);
			label7.Name = "label7";
			// 
			// btHelp
			// 
			resources.ApplyResources(btHelp, "btHelp");
			btHelp.Name = "btHelp";
			btHelp.UseVisualStyleBackColor = true;
			btHelp.Click += btHelp_Click;
			// 
			// pictureBox3
			// 
			resources.ApplyResources(pictureBox3, "pictureBox3");
			pictureBox3.BackColor = Color.Silver;
			pictureBox3.Name = "pictureBox3";
			pictureBox3.TabStop = false;
			// 
			// lblWait
			// 
			resources.ApplyResources(lblWait, "lblWait");
			lblWait.ForeColor = Color.FromArgb(65, 65, 65);
			lblWait.Name = "lblWait";
			// 
			// LanguageCloudSetupForm
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btClose;
			Controls.Add(lblWait);
			Controls.Add(pictureBox3);
			Controls.Add(btHelp);
			Controls.Add(label15);
			Controls.Add(pictureBox2);
			Controls.Add(label7);
			Controls.Add(pictureBox1);
			Controls.Add(btLogout);
			Controls.Add(btLogin);
			Controls.Add(cbAccounts);
			Controls.Add(label1);
			Controls.Add(lblError);
			Controls.Add(btClose);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "LanguageCloudSetupForm";
			Load += LanguageCloudSetupForm_Load;
			((ISupportInitialize)pictureBox1).EndInit();
			((ISupportInitialize)pictureBox2).EndInit();
			((ISupportInitialize)pictureBox3).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
