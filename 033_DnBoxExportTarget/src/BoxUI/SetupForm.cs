/*
 * Shows in one table cell either a login control or an account page, depending on whether the
 * stored Box account is logged in. On construction an expired token is first refreshed
 * asynchronously. Its data is written back into the shared settings and applied to both Box
 * services, and the cell is filled on the UI thread afterwards. Login and logout events swap the
 * two controls, and closing the form prunes the shared user list.
 */
using DnBoxExportTarget.BoxUI;
using Garletor.Lc.Connector.Common;
using Garletor.Lc.Connector.Common.Contract.Authorization;
using DnGroupShareExportTool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DnBoxExportTarget.BoxUI
{
    public partial class SetupForm : Form
    {
        private bool invalidUserDataPresent = false;
        private List<TabPage> hiddenPages = new List<TabPage>();

        public SetupForm()
        {
            this.InitializeComponent();
            // Reading Handle creates the window handle now, which BeginInvoke in changeToken needs
            // if the refresh finishes before the form is shown.
            IntPtr formHandle = this.Handle;
            refreshExpiredToken();
        }

        /// <summary>
        /// Adds to cell (0,0) without clearing it first, so it serves only the initial fill.
        /// </summary>
        private void populateSetupForm()
        {
            if (!this.isLoggedIn())
            {
                LoginControl loginControl = new LoginControl();
                loginControl.Dock = DockStyle.Fill;
                loginControl.LoginResult += new EventHandler<bool>(LoginPage_LoginResult);
                this.tableLayoutPanel1.Controls.Add(loginControl, 0, 0);
            }
            else
            {
                AccountPage userAccount = new AccountPage();
                userAccount.Dock = DockStyle.Fill;
                userAccount.onLogout += new EventHandler<EventArgs>(UserProfile_onLogout);
                userAccount.loadData();
                this.tableLayoutPanel1.Controls.Add(userAccount, 0, 0);
            }
        }

        /// <summary>
        /// ExpiryDate holds DateTime ticks as text, and a negative Compare means that moment has
        /// passed. Only an expired token on a logged-in account is refreshed; otherwise the form
        /// fills at once.
        /// </summary>
        private void refreshExpiredToken()
        {
            if (DateTime.Compare(new DateTime(Convert.ToInt64(AddInComponent.BoxAddinSettings.BoxAccount.ExpiryDate)), DateTime.Now) < 0 && AddInComponent.BoxAddinSettings.BoxAccount.LoggedIn)
            {
                AddInComponent.BoxService.RefreshToken(AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData(), AddInComponent.BoxAddinSettings.BoxAccount.AuthToken, new CancellationToken())
                    .ContinueWith(changeToken);
            }
            else
            {
                this.populateSetupForm();
            }
        }

        /// <summary>
        /// Result rethrows a failed refresh. The catch logs it and marks the account logged out, so
        /// the form then shows the login control.
        /// </summary>
        private void changeToken(Task<OAuthToken> task)
        {
            try
            {
                OAuthToken newToken = task.Result;
                AddInComponent.BoxAddinSettings.BoxAccount.AuthToken = newToken.AccessToken;
                AddInComponent.BoxAddinSettings.BoxAccount.Expires = newToken.Expires.ToString();
                // Expires is a lifetime in seconds: for 3600 the stored expiry is now plus one
                // hour, kept as ticks.
                DateTime expiryDate = DateTime.Now;
                expiryDate = expiryDate.AddSeconds(newToken.Expires);
                AddInComponent.BoxAddinSettings.BoxAccount.ExpiryDate = expiryDate.Ticks.ToString();
                AddInComponent.BoxAddinSettings.BoxAccount.RefreshToken = newToken.RefreshToken;
                AddInComponent.BoxAddinSettings.BoxAccount.TokenType = newToken.TokenType;
                AddInComponent.BoxService.ApplySettings(AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData());
                AddInComponent.BoxCollaborationService.ApplySetting(AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData());
            }
            catch (Exception ex)
            {
                AddInComponent.AppTools.WriteLog(ex.Message, Pass.AddIn.Core.ATLogType.Error);
                AddInComponent.BoxAddinSettings.BoxAccount.LoggedIn = false;
            }
            // The continuation may run off the UI thread, so the cell is filled through
            // BeginInvoke, after either success or failure.
            this.BeginInvoke(new Action(() =>
            {
                populateSetupForm();
            }));
        }

        private bool isLoggedIn()
        {
            return AddInComponent.BoxAddinSettings.BoxAccount != null && AddInComponent.BoxAddinSettings.BoxAccount.LoggedIn;
        }

        private void LoginPage_LoginResult(object sender, bool loginSuccess)
        {
            if (loginSuccess)
            {
                // Every child is removed, so the account page becomes the cell's only content.
                while(this.tableLayoutPanel1.Controls.Count > 0) { this.tableLayoutPanel1.Controls.RemoveAt(0); }
                AccountPage accountPage = new AccountPage();
                accountPage.Dock = DockStyle.Fill;
                accountPage.onLogout += new EventHandler<EventArgs>(UserProfile_onLogout);
                accountPage.loadData();
                this.tableLayoutPanel1.Controls.Add(accountPage, 0, 0);
            }
            else
            {
                this.tableLayoutPanel1.Controls.RemoveByKey("loginPage");
            }
        }

        private void UserProfile_onLogout(object sender, EventArgs e)
        {
            // The logged-out state is saved before disconnecting, so it persists even if the
            // disconnect is skipped or fails.
            AddInComponent.BoxAddinSettings.BoxAccount.LoggedIn = false;
            AddInComponent.BoxAddinSettings.saveSettings();
            try
            {
                // Without a network the disconnect is skipped, and exceptions from starting it are
                // swallowed so the UI still switches to login.
                if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    AddInComponent.BoxService.Disconnect(AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData(), new CancellationToken()).ContinueWith(DisconnectFinished);
                }
            }
            catch (Exception) { }
            // Assumes the account page is the only child, at index 0.
            this.tableLayoutPanel1.Controls.RemoveAt(0);
            LoginControl loginControl = new LoginControl();
            loginControl.Dock = DockStyle.Fill;
            loginControl.LoginResult += new EventHandler<bool>(LoginPage_LoginResult);
            this.tableLayoutPanel1.Controls.Add(loginControl, 0, 0);
        }

        private void DisconnectFinished(Task task)
        {
            if (task.IsFaulted) return;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (TabPage page in this.hiddenPages)
            {
                page.Dispose();   
            }

            base.OnFormClosed(e);
        }

        private void SetupForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Distinct uses User's own equality, and its result replaces the shared list. Users
            // with an empty Name or Email are collected first and removed afterwards, since
            // removing inside the foreach would break the enumeration. Example: [A, A, B with no
            // email] becomes [A, B], then [A].
            List<User> removableUsers = new List<User>();
            SortableBindingList<User> usersWithoutDuplicates = new SortableBindingList<User>(AddInComponent.BoxAddinSettings.Users.Distinct().ToList<User>());
            AddInComponent.BoxAddinSettings.Users = usersWithoutDuplicates;
            foreach (User user in AddInComponent.BoxAddinSettings.Users)
            {
                if (string.IsNullOrEmpty(user.Name) || string.IsNullOrEmpty(user.Email))
                    removableUsers.Add(user);
            }
            foreach (User user in removableUsers)
            {
                AddInComponent.BoxAddinSettings.Users.Remove(user);
            }
        }
    }
}
