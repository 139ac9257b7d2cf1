/*
 * A modal dialog collects a server address, user name and password, either to add a new server or
 * to edit one passed to the constructor. The edit constructor snapshots the starting values into
 * originalServer, and the TextChanged handlers compare against that snapshot to raise
 * addressChanged and userChanged. On OK, the click handler checks the three fields and looks up
 * the trimmed address in the shared settings' server list. Depending on the mode and on any
 * existing entry with that address, it refuses, asks before replacing that entry, or updates or
 * adds a server. It then marks the server as connecting and awaits a Session connect, recording
 * either an available or an error status.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DnGroupShareExportTool
{
	public class ServerInformationForm : Form
	{
		/// <summary>
		/// Set only in edit mode; the handler changes this object in place, so the edit shows up in
		/// the list that already holds it.
		/// </summary>
		private Server editedServer;

		/// <summary>
		/// Copies the address and password, but shares the same User object. It stays null in add
		/// mode.
		/// </summary>
		private Server originalServer;

		/// <summary>
		/// Once set, neither flag is reset, so typing the original text back still counts as a
		/// change.
		/// </summary>
		private bool addressChanged;

		private bool userChanged;

		private Mode currentMode;

		private IContainer components;

		private Label label1;

		private TextBox serverAddressTextBox;

		private Button okButton;

		private Button cancelButton;

		private Label label4;

		private Label label3;

		private Label label2;

		private TextBox passwordTextBox;

		private TextBox userNameTextBox;

		public Server AddedServer
		{
			get;
			private set;
		}

		public ServerInformationForm()
		{
			this.InitializeComponent();
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.currentMode = Mode.addMode;
			this.Text = GroupShareExportToolResources.AddServerTitle;
			// Add mode starts with keyboard focus in the address box.
			this.serverAddressTextBox.Select();
		}

		public ServerInformationForm(Server serverToEdit)
		{
			this.InitializeComponent();
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			// serverToEdit.User must be non-null. Setting Text here fires the TextChanged handlers
			// before originalServer is assigned.
			this.serverAddressTextBox.Text = serverToEdit.Address;
			this.userNameTextBox.Text = serverToEdit.User.Name;
			this.passwordTextBox.Text = serverToEdit.Password;
			this.editedServer = serverToEdit;
			this.originalServer = new Server();
			this.originalServer.Address = this.editedServer.Address;
			this.originalServer.User = this.editedServer.User;
			this.originalServer.Password = this.editedServer.Password;
			this.currentMode = Mode.editMode;
			this.Text = GroupShareExportToolResources.EditServerTitle;
		}

		/// <summary>
		/// The OK button has DialogResult.OK, so the form closes after the click unless the handler
		/// sets None. Being async void, the handler returns at the await, so the dialog can close
		/// while the connection still runs, and Status is updated when it ends.
		/// </summary>
		private async void okButton_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(this.serverAddressTextBox.Text))
			{
				MessageBox.Show(GroupShareExportToolResources.EmptyServerAddressError, GroupShareExportToolResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				// Setting None keeps the dialog open so the user can fill in the empty field.
				base.DialogResult = DialogResult.None;
			}
			else if (string.IsNullOrEmpty(this.userNameTextBox.Text))
			{
				MessageBox.Show(GroupShareExportToolResources.EmptyUserNameError, GroupShareExportToolResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				base.DialogResult = DialogResult.None;
			}
			else if (string.IsNullOrEmpty(this.passwordTextBox.Text))
			{
				MessageBox.Show(GroupShareExportToolResources.EmptyPasswordError, GroupShareExportToolResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				base.DialogResult = DialogResult.None;
			}
			else
			{
				// Only the address is trimmed; the user name and password are compared and stored
				// exactly as typed.
				string serverAddress = this.serverAddressTextBox.Text.Trim();
				string userName = this.userNameTextBox.Text;
				string serverPassword = this.passwordTextBox.Text;
				Server serverByAddress = AddInComponent.GroupShareSettings.getServerByAddress(serverAddress);
				AddInComponent.GroupShareSettings.itemCount(serverAddress);
				Server server;
				if (this.currentMode == Mode.editMode)
				{
					server = this.editedServer;
					// This case covers an entry at the new address that already has this user
					// name, after either field was edited. The dialog warns and closes with
					// Cancel, leaving the edited server unchanged.
					if (serverByAddress != null && userName.Equals(serverByAddress.User.Name) && (this.addressChanged || this.userChanged))
					{
						MessageBox.Show(GroupShareExportToolResources.ExistingServerAddressWarning, GroupShareExportToolResources.WaringMessagBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						base.DialogResult = DialogResult.Cancel;
						return;
					}
					// This case covers a different entry at the address with another user. On
					// confirmation, that entry is removed and the edited server takes over the
					// address.
					if (serverByAddress != null && serverByAddress != server && (this.addressChanged || this.userChanged) && AddInComponent.GroupShareSettings.ServerList.Count > 1)
					{
						if (MessageBox.Show(string.Format(GroupShareExportToolResources.SwitchToOtherUserWarning, serverByAddress.User.Name, userName, userName), GroupShareExportToolResources.WaringMessagBoxTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
						{
							return;
						}
						AddInComponent.GroupShareSettings.ServerList.Remove(serverByAddress);
						server.Address = serverAddress;
						// A new User is created, so the exported project list starts empty instead
						// of carrying over.
						server.User = new User(this.userNameTextBox.Text);
						server.Password = this.passwordTextBox.Text;
					}
					else
					{
						server.Address = serverAddress;
						server.User = new User(this.userNameTextBox.Text);
						server.Password = this.passwordTextBox.Text;
					}
				}
				else
				{
					// In add mode a new Server goes into the list only when no entry has the
					// address yet.
					server = new Server();
					if (serverByAddress != null && userName.Equals(serverByAddress.User.Name))
					{
						MessageBox.Show(GroupShareExportToolResources.ExistingServerAddressWarning, GroupShareExportToolResources.WaringMessagBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						base.DialogResult = DialogResult.Cancel;
						return;
					}
					// If the address exists under another user, confirming overwrites that entry
					// in place and connects it. No new entry is added.
					if (serverByAddress != null)
					{
						if (MessageBox.Show(string.Format(GroupShareExportToolResources.SwitchToOtherUserWarning, serverByAddress.User.Name, userName, userName), GroupShareExportToolResources.WaringMessagBoxTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
						{
							return;
						}
						serverByAddress.Address = serverAddress;
						serverByAddress.User = new User(this.userNameTextBox.Text);
						serverByAddress.Password = this.passwordTextBox.Text;
						server = serverByAddress;
					}
					else
					{
						server.Address = serverAddress;
						server.User = new User(this.userNameTextBox.Text);
						server.Password = this.passwordTextBox.Text;
						AddInComponent.GroupShareSettings.ServerList.Add(server);
					}
				}
				// During the await the status reads as connecting. Any exception's message is
				// appended to the error status text.
				server.Status = GroupShareExportToolResources.ServerStatusConnecting;
				Session session = new Session(server);
				try
				{
					await session.connect();
					server.Status = GroupShareExportToolResources.ServerStatusAvailable;
				}
				catch (Exception ex)
				{
					server.Status = GroupShareExportToolResources.ServerStatusError + " " + ex.Message;
				}
			}
		}

		private bool serverChanged(Server server)
		{
			return server.Address.Equals(this.originalServer.Address) && server.User.Name.Equals(this.originalServer.User.Name);
		}

		private void serverAddressTextBox_TextChanged(object sender, EventArgs e)
		{
			// The comparison uses the untrimmed text, so adding a space counts as a change.
			// currentMode still reads editMode during the initial fill, so the null check is what
			// keeps that fill from setting the flag.
			if (this.currentMode == Mode.editMode && this.originalServer != null && !this.originalServer.Address.Equals(this.serverAddressTextBox.Text))
			{
				this.addressChanged = true;
			}
		}

		private void userNameTextBox_TextChanged_1(object sender, EventArgs e)
		{
			if (this.currentMode == Mode.editMode && this.originalServer != null && !this.originalServer.User.Name.Equals(this.userNameTextBox.Text))
			{
				this.userChanged = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and applies text and layout from the form's resources. It wires the
		/// address and user TextChanged handlers and the OK click, and maps Enter and Escape to OK
		/// and Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ServerInformationForm));
			this.label1 = new Label();
			this.serverAddressTextBox = new TextBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.label4 = new Label();
			this.label3 = new Label();
			this.label2 = new Label();
			this.passwordTextBox = new TextBox();
			this.userNameTextBox = new TextBox();
			this.SuspendLayout();
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this.serverAddressTextBox, "serverAddressTextBox");
			this.serverAddressTextBox.Name = "serverAddressTextBox";
			this.serverAddressTextBox.TextChanged += new EventHandler(this.serverAddressTextBox_TextChanged);
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new EventHandler(this.okButton_Click);
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.UseSystemPasswordChar = true;
			resources.ApplyResources(this.userNameTextBox, "userNameTextBox");
			this.userNameTextBox.Name = "userNameTextBox";
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.passwordTextBox);
			this.Controls.Add(this.userNameTextBox);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.serverAddressTextBox);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "ServerInformationForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// editMode is 0, the enum's default, so currentMode reads editMode until a constructor
		/// assigns it.
		/// </summary>
		private enum Mode
		{
			editMode = 0,
			addMode = 1
		}
	}
}
