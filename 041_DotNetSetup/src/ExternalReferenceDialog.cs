using System;
using System.Drawing;
using System.Windows.Forms;

namespace DotNetSetup
{
    /// <summary>
    /// Edits one external reference path (a folder searched for referenced assemblies).
    /// </summary>
    public class ExternalReferenceDialog : Form
    {
        private TextBox txtPath;
        private Button btnBrowse;
        private Button btnOK;
        private Button btnCancel;

        public string Path
        {
            get { return txtPath.Text.Trim(); }
        }

        public ExternalReferenceDialog(string path)
        {
            txtPath = new TextBox { Location = new Point(12, 12), Size = new Size(330, 20), Name = "txtPath", Text = path };
            btnBrowse = new Button { Location = new Point(348, 10), Size = new Size(30, 23), Name = "btnBrowse", Text = "..." };
            btnOK = new Button { Location = new Point(222, 44), Size = new Size(75, 23), Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK };
            btnCancel = new Button { Location = new Point(303, 44), Size = new Size(75, 23), Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnBrowse.Click += btnBrowse_Click;
            Controls.AddRange(new Control[] { txtPath, btnBrowse, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(390, 79);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Properties.Resources.strExtRef;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = txtPath.Text;
                if (dialog.ShowDialog() == DialogResult.OK)
                    txtPath.Text = dialog.SelectedPath;
            }
        }
    }
}
