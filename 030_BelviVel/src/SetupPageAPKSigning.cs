/*
 * A setup page that edits the signing fields of a shared ProjectSettings object. SetData copies
 * the settings into the controls. GetData first records in Settings.Modified whether any control
 * differs from the settings, then copies the control values back. The browse buttons fill the
 * read-only path boxes, and the checkbox enables or disables every signing input.
 */
using System;
using System.Windows.Forms;

namespace BelviVel
{
    public partial class SetupPageApkSigning : SetupPageProject
    {
        /// <summary>
        /// The settings object is held by SetupPageProject as Settings. If it is null, SetData and
        /// GetData do nothing.
        /// </summary>
        public SetupPageApkSigning(ProjectSettings settings)
            : base(settings)
        {
            InitializeComponent();
        }

        private void m_jdkPathButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog browser = new FolderBrowserDialog();
            if (browser.ShowDialog() == DialogResult.OK)
            {
                // The JDK setting holds a folder, not a file.
                m_jdkPath.Text = browser.SelectedPath.ToString();
            }
        }

        public override void SetData()
        {
            if (Settings == null)
                return;

            // Assigning Checked raises m_signApk_CheckedChanged only if the value changes, and
            // that handler updates the enabled state of the other controls.
            m_signApk.Checked = Settings.SignApk;
            m_jdkPath.Text = Settings.SigningJDKPath;
            m_keystorePath.Text = Settings.SigningKeystorePath;
            m_keystorePass.Text = Settings.SigningKeystorePassword;
            m_keyAlias.Text = Settings.SigningKeyAlias;
            m_keyPass.Text = Settings.SigningKeyPassword;

        }

        bool CheckModified()
        {
            if (Settings == null)
                return false;
            // The non-short-circuit | runs every comparison, and any single difference gives true.
            // For example, an alias changed from "a" to "b" returns true.
            return m_signApk.Checked != Settings.SignApk |
                   m_jdkPath.Text != Settings.SigningJDKPath |
                   m_keystorePath.Text != Settings.SigningKeystorePath |
                   m_keystorePass.Text != Settings.SigningKeystorePassword |
                   m_keyAlias.Text != Settings.SigningKeyAlias |
                   m_keyPass.Text != Settings.SigningKeyPassword;
        }

        public override bool GetData()
        {
            if (Settings == null)
                return true;

            // This must run before the copy below. Afterwards every field would match, and
            // Modified would always be false.
            Settings.Modified = this.CheckModified();


            // Values are copied even when signing is unchecked, so disabled fields are still
            // saved.
            Settings.SignApk = m_signApk.Checked;
            Settings.SigningJDKPath = m_jdkPath.Text;
            Settings.SigningKeystorePath = m_keystorePath.Text;
            Settings.SigningKeystorePassword = m_keystorePass.Text;
            Settings.SigningKeyAlias = m_keyAlias.Text;
            Settings.SigningKeyPassword = m_keyPass.Text;

            return true;
        }

        private void m_keystorePathButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = "File path for keystore file";
            // The filter accepts any file name.
            fileDialog.Filter = "Keystore Files (*.*)|*.*";
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                m_keystorePath.Text = fileDialog.FileName.ToString();
            }
        }

        /// <summary>
        /// Unchecking disables the fields but keeps their text.
        /// </summary>
        private void m_signApk_CheckedChanged(object sender, EventArgs e)
        {
            // Enable or disable the controls.
            m_keyAlias.Enabled = m_keyPass.Enabled = m_keystorePass.Enabled = m_keystorePath.Enabled = m_jdkPath.Enabled = m_keystorePathButton.Enabled = m_jdkPathButton.Enabled = m_signApk.Checked;
        }
    }
}
