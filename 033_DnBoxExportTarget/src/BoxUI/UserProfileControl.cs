/*
 * Shows a welcome label completed with the current Box user's name, and forwards logout button
 * clicks to subscribers through onLogout.
 */
using System;
using System.Windows.Forms;

namespace DnBoxExportTarget.BoxUI
{
    public partial class UserProfileControl : UserControl
    {
        public event EventHandler<EventArgs> onLogout;

        public UserProfileControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The name is appended to the existing label text, so each call appends again. The await
        /// resumes on the UI thread, and failures are only logged.
        /// </summary>
        public async void loadData()
        {
            try
            {
                Box.V2.Models.BoxUser userData = await AddInComponent.BoxService.GetUserCurrentData(AddInComponent.BoxAddinSettings.createBoxSettingsFromAccountData());
                this.welcomeLabel.Text += userData.Name + "!";
            }
            catch (Exception ex)
            {
                AddInComponent.AppTools.WriteLog(ex.Message, Pass.AddIn.Core.ATLogType.Error);
            }
        }

        private void logoutButton_Click(object sender, EventArgs e)
        {
            this.onLogout?.Invoke(this, EventArgs.Empty);
        }
    }
}
