using System;
using System.Drawing;
using System.Windows.Forms;

namespace DotNetSetup
{
    /// <summary>
    /// Lists the project's custom properties (name, control type, localizable) and writes the
    /// rows back in display order.
    /// </summary>
    public class SetupPageCustomProperties : SetupPageProject
    {
        internal ListView listProperties;
        private Button btnAdd;
        private Button btnEdit;
        private Button btnRemove;

        public SetupPageCustomProperties(ProjectSettings settings)
            : base(settings)
        {
            listProperties = new ListView { Location = new Point(8, 48), Size = new Size(360, 220), Name = "listProperties", View = View.Details, FullRowSelect = true, HideSelection = false, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
            listProperties.Columns.Add("Property", 140);
            listProperties.Columns.Add("Control type", 140);
            listProperties.Columns.Add("Localizable", 70);
            btnAdd = new Button { Location = new Point(376, 48), Size = new Size(75, 23), Name = "btnAdd", Text = "Add...", Anchor = AnchorStyles.Top | AnchorStyles.Right };
            btnEdit = new Button { Location = new Point(376, 77), Size = new Size(75, 23), Name = "btnEdit", Text = "Edit...", Anchor = AnchorStyles.Top | AnchorStyles.Right };
            btnRemove = new Button { Location = new Point(376, 106), Size = new Size(75, 23), Name = "btnRemove", Text = "Remove", Anchor = AnchorStyles.Top | AnchorStyles.Right };
            btnAdd.Click += btnAdd_Click;
            btnEdit.Click += btnEdit_Click;
            btnRemove.Click += btnRemove_Click;
            listProperties.DoubleClick += (s, e) => btnEdit.PerformClick();
            Controls.AddRange(new Control[] { listProperties, btnAdd, btnEdit, btnRemove });
            Size = new Size(460, 280);
        }

        private static ListViewItem MakeItem(string property, string controltype, bool localizable)
        {
            ListViewItem item = new ListViewItem(property);
            item.SubItems.Add(controltype ?? string.Empty);
            item.SubItems.Add(localizable ? "true" : "false");
            return item;
        }

        public override void SetData()
        {
            if (Settings == null)
                return;
            foreach (CustomProperty prop in Settings.CustomProperties)
                listProperties.Items.Add(MakeItem(prop.Property, prop.Controltype, prop.Localizable));
        }

        public override bool GetData()
        {
            if (Settings == null)
                return true;
            Settings.CustomProperties.Clear();
            foreach (ListViewItem item in listProperties.Items)
                Settings.CustomProperties.Add(new CustomProperty(item.Text, item.SubItems[1].Text, item.SubItems[2].Text == "true"));
            return true;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            using (ExtendedPropertyDialog dialog = new ExtendedPropertyDialog("", "", true))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    listProperties.Items.Add(MakeItem(dialog.getproperty(), dialog.getControltype(), dialog.getLocalizable()));
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (listProperties.SelectedIndices.Count != 1)
                return;
            int index = listProperties.SelectedIndices[0];
            ListViewItem item = listProperties.Items[index];
            using (ExtendedPropertyDialog dialog = new ExtendedPropertyDialog(item.Text, item.SubItems[1].Text, item.SubItems[2].Text == "true"))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    listProperties.Items[index] = MakeItem(dialog.getproperty(), dialog.getControltype(), dialog.getLocalizable());
            }
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (listProperties.SelectedIndices.Count != 1)
                return;
            listProperties.Items.RemoveAt(listProperties.SelectedIndices[0]);
        }
    }
}
