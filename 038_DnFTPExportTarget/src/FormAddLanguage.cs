using System.Collections.Generic;
using System.Windows.Forms;

namespace DnFTPExportTarget
{
    /// <summary>
    /// Lists every language the host knows, narrowed by a filter on the language code, for the user to
    /// pick some.
    /// </summary>
    public class FormAddLanguage : PassLib.PlForm
    {
        readonly QuarovioLanguageListBox _list = new QuarovioLanguageListBox();
        readonly TextBox _filter = new TextBox();

        public FormAddLanguage()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(300, 340);
            _filter.SetBounds(12, 12, 276, 22);
            _filter.TextChanged += (s, e) => _list.FillAll(_filter.Text);
            _list.SelectionMode = SelectionMode.MultiExtended;
            _list.SetBounds(12, 40, 276, 256);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.SetBounds(132, 306, 75, 24);
            cancel.SetBounds(213, 306, 75, 24);
            Controls.AddRange(new Control[] { _filter, _list, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            _list.FillAll();
        }

        public List<QuarovioLanguage> GetSelectedLanguages()
        {
            return _list.GetSelection();
        }
    }
}
