/*
 * Setup window for a cloud translation provider, which it looks up by name in the AutoTranslator
 * to get its LC object. On load it initializes LC and shows the login state. The login and logout
 * links share one spot, and updateStatus decides which one is visible. The settings link is
 * enabled only when logged in. Errors from LC appear in lblError, and the label's designer text is
 * kept as a fallback message.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using WelroVex.Extensions;

namespace WelroVex
{
    public partial class FormMainSetup : Form
    {
        private AutoTranslator _autoTranslator;
        private ATProviderLC2 _provider;
        private LC.LCMain LC;
        /// <summary>
        /// Static, so the designer text captured by the first clearLastLCError call stays for every
        /// later instance of the form.
        /// </summary>
        static string UnknownError;

        internal FormMainSetup(AutoTranslator autoTranslator)
        {
            InitializeComponent();

            _autoTranslator = autoTranslator;
            // The provider must be an ATProviderLC2 for GetLC to be reached, since the as cast
            // gives null otherwise.
            _provider = autoTranslator.GetProvider("Drarovex Cloud") as ATProviderLC2;
            LC = _provider.GetLC();

            // Logout takes the login link's position, so only one of the two shows at a time.
            linkLogout.Location = linkLogin.Location;
            linkLogout.Visible = false;
        }

        async private void onLoad(object sender, System.EventArgs e)
        {
            using (new CursorWait())
            {
                clearLastLCError();

                // If initialization fails, the error is shown, but the status is still refreshed
                // afterwards.
                if (!(await LC.InitAsync()))
                {
                    showLastLCError();
                }
                updateStatus();
            }
        }

        private void updateStatus()
        {
            var loggedIn = LC.IsLoggedIn();
            linkLogin.Visible = !loggedIn;
            linkLogout.Visible = loggedIn;
            linkSettings.Enabled = loggedIn;
            // When logged in, the prefix gets the display name appended, as in "<loggedIn> <name>
            // "; a null name leaves only the prefix.
            string status = Strings.loggedIn + " ";
            if (loggedIn)
            {
                var account = LC.Accounts.Account;
                if (account.DisplayName != null)
                    status += account.DisplayName + " ";
            }
            else
                status = Strings.notLoggedIn;

            lblStatus.Text = status;
        }

        private void clearLastLCError()
        {
            // The first call only records the fallback text; later calls restore that text and
            // hide the label.
            if (UnknownError == null)
            {
                UnknownError = lblError.Text;
                return;
            }

            lblError.Text = UnknownError;
            lblError.Visible = false;
        }

        private void showLastLCError()
        {
            lblError.Visible = true;
            var e = LC.GetLastError();
            // An empty error leaves the fallback text in place.
            if (!string.IsNullOrEmpty(e))
                lblError.Text = e;
        }

        private void BtnClose_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void linkOther_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (var form = new FormSetup(_autoTranslator))
            {
                form.ShowDialog();
            }
        }

        async private void linkLogin_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            clearLastLCError();
            await LC.Login();
            // When there is more than one account and a stored selection, the matching account
            // becomes current; if the stored id matches none, the first account is used and saved
            // as the selection.
            if (LC.Accounts != null && LC.Accounts.Accounts.Count() > 1 && !string.IsNullOrEmpty(LC.SelectedAccount))
            {
                LC.Accounts.Account = LC.Accounts.Accounts.FirstOrDefault(item => item.id == LC.SelectedAccount);
                if (LC.Accounts.Account == null)
                {
                    LC.Accounts.Account = LC.Accounts.Accounts[0];
                    LC.SelectedAccount = LC.Accounts.Account.id;
                }
            }
            updateStatus();
        }

        async private void linkLogout_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (new CursorWait())
            {
                await LC.LogoutAsync();
                updateStatus();
            }
        }

        private void linkSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var form = new FormLC2Settings(LC);
            form.ShowDialog(this);
            // Settings are saved after the modal dialog returns, however it was closed.
            _provider.SaveSettings();

            updateStatus();
        }
    }
}
