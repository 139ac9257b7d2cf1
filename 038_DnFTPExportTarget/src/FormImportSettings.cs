using System.Windows.Forms;

namespace DnFTPExportTarget
{
    /// <summary>
    /// Asks where settings are imported from: the local data folder, a file or another project; the
    /// option given is checked at first.
    /// </summary>
    public class FormImportSettings : PassLib.PlForm
    {
        readonly RadioButton[] _options;

        public FormImportSettings(string title, ImportOptions option)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(300, 140);
            _options = new[]
            {
                new RadioButton { Text = "Local settings", Tag = ImportOptions.ImportLocal },
                new RadioButton { Text = "Settings file", Tag = ImportOptions.ImportFile },
                new RadioButton { Text = "Other project", Tag = ImportOptions.ImportProject }
            };
            for (int i = 0; i < _options.Length; i++)
            {
                _options[i].SetBounds(12, 12 + 26 * i, 270, 22);
                _options[i].Checked = (ImportOptions)_options[i].Tag == option;
                Controls.Add(_options[i]);
            }
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.SetBounds(126, 104, 75, 24);
            cancel.SetBounds(210, 104, 75, 24);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public ImportOptions GetSelectedImportOption()
        {
            foreach (RadioButton option in _options)
            {
                if (option.Checked)
                    return (ImportOptions)option.Tag;
            }
            return ImportOptions.ImportLocal;
        }
    }
}
