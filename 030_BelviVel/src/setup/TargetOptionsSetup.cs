using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelviVel.setup
{
    /// <summary>
    /// Target file options of an .apk source: whether apktool rebuilds the package with aapt2.
    /// OK writes the choice into the options it was opened with.
    /// </summary>
    class TargetOptionsSetup : Form
    {
        private readonly TargetOptions _options;
        private CheckBox m_useAapt2;
        private Button btnOK;
        private Button btnCancel;

        public TargetOptionsSetup(TargetOptions options)
        {
            _options = options;
            m_useAapt2 = new CheckBox { Name = "m_useAapt2", Text = "Build the package with aapt2", Location = new Point(12, 12), Size = new Size(300, 24), Checked = options._UseAapt2 };
            btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(156, 48), Size = new Size(75, 23), DialogResult = DialogResult.OK };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(237, 48), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            btnOK.Click += btnOK_Click;
            Controls.AddRange(new Control[] { m_useAapt2, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(324, 83);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Target options";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            _options._UseAapt2 = m_useAapt2.Checked;
        }
    }
}
