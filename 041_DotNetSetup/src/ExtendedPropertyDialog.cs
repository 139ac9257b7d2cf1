using System;
using System.Drawing;
using System.Windows.Forms;

namespace DotNetSetup
{
    /// <summary>
    /// Edits one property entry: name and control type (empty or "*" for every control), and for
    /// custom properties whether it is localizable. A null control type edits a BAML property
    /// name only. OK is refused while the name is empty.
    /// </summary>
    public class ExtendedPropertyDialog : Form
    {
        private Label lblProperty;
        private TextBox txtProperty;
        private Label lblControltype;
        private TextBox txtControltype;
        private CheckBox chkLocalizable;
        private Button btnOK;
        private Button btnCancel;
        private bool _IsBaml;

        public ExtendedPropertyDialog(string property, string controltype, bool? localizable = null)
        {
            _IsBaml = controltype == null;
            lblProperty = new Label { Location = new Point(12, 15), AutoSize = true, Text = "Property:" };
            txtProperty = new TextBox { Location = new Point(108, 12), Size = new Size(230, 20), Name = "txtProperty", Text = property };
            lblControltype = new Label { Location = new Point(12, 41), AutoSize = true, Text = "Control type:", Visible = !_IsBaml };
            txtControltype = new TextBox { Location = new Point(108, 38), Size = new Size(230, 20), Name = "txtControltype", Text = controltype ?? string.Empty, Visible = !_IsBaml };
            chkLocalizable = new CheckBox { Location = new Point(108, 64), Size = new Size(230, 20), Name = "chkLocalizable", Text = "Localizable", Checked = localizable ?? true, Visible = localizable.HasValue };
            btnOK = new Button { Location = new Point(182, 94), Size = new Size(75, 23), Name = "btnOK", Text = "OK" };
            btnCancel = new Button { Location = new Point(263, 94), Size = new Size(75, 23), Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOK.Click += btnOK_Click;
            Controls.AddRange(new Control[] { lblProperty, txtProperty, lblControltype, txtControltype, chkLocalizable, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(350, 129);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = _IsBaml ? Properties.Resources.strBamlProp : localizable.HasValue ? Properties.Resources.strCustProp : Properties.Resources.strExcProp;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (getproperty().Length == 0)
            {
                MessageBox.Show(this, _IsBaml ? Properties.Resources.strEnterValidBamlProp : Properties.Resources.strEnterValidProperty, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        public string getproperty()
        {
            return txtProperty.Text.Trim();
        }

        public string getControltype()
        {
            return txtControltype.Text.Trim();
        }

        public bool getLocalizable()
        {
            return chkLocalizable.Checked;
        }
    }
}
