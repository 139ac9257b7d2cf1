using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DrameLio.Tools
{
    /// <summary>
    /// A combo box whose drop-down is a checked list: the checked items are shown as its text,
    /// joined by ValueSeparator; DropDownClosed is raised when the list closes.
    /// </summary>
    public class CheckedComboBox : ComboBox
    {
        private readonly CheckedListBox _List = new CheckedListBox { BorderStyle = BorderStyle.None, Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly Form _DropDown;

        public CheckedComboBox()
        {
            ValueSeparator = ", ";
            _DropDown = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.Manual,
                TopMost = true
            };
            _DropDown.Controls.Add(_List);
            _DropDown.Deactivate += (s, e) => CloseDropDown();
            _List.ItemCheck += (s, e) => BeginInvoke(new Action(UpdateText));
        }

        public string ValueSeparator { get; set; }

        public bool CheckOnClick
        {
            get { return _List.CheckOnClick; }
            set { _List.CheckOnClick = value; }
        }

        public new CheckedListBox.ObjectCollection Items
        {
            get { return _List.Items; }
        }

        public CheckedListBox.CheckedItemCollection CheckedItems
        {
            get { return _List.CheckedItems; }
        }

        private void UpdateText()
        {
            Text = string.Join(ValueSeparator, _List.CheckedItems.Cast<object>().Select(o => o.ToString()));
        }

        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            Point location = PointToScreen(new Point(0, Height));
            _DropDown.Bounds = new Rectangle(location, new Size(Width, Math.Min(200, Math.Max(40, _List.ItemHeight * (_List.Items.Count + 1)))));
            _DropDown.Show(this);
        }

        private void CloseDropDown()
        {
            if (!_DropDown.Visible)
                return;
            _DropDown.Hide();
            UpdateText();
            OnDropDownClosed(EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _DropDown.Dispose();
            base.Dispose(disposing);
        }
    }
}
