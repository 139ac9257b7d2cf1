using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DotNetSetup
{
    /// <summary>
    /// Lists the project's BAML property names: the extra ones the parser lists, or (excluded) the
    /// ones it leaves out. Duplicates are written back once.
    /// </summary>
    public class SetupPageBamlProperties : SetupPageProject
    {
        private bool _Excluded;
        internal ListView listProperties;
        private Button btnAdd;
        private Button btnEdit;
        private Button btnRemove;

        public SetupPageBamlProperties(ProjectSettings settings, bool excluded)
            : base(settings)
        {
            _Excluded = excluded;
            listProperties = new ListView { Location = new Point(8, 48), Size = new Size(360, 220), Name = "listProperties", View = View.Details, FullRowSelect = true, HideSelection = false, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
            listProperties.Columns.Add("Property", 340);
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

        private List<string> Names
        {
            get { return _Excluded ? Settings.ExcludedBamlProperties : Settings.BamlProperties; }
        }

        public override void SetData()
        {
            if (Settings == null)
                return;
            foreach (string name in Names)
                listProperties.Items.Add(new ListViewItem(name));
        }

        public override bool GetData()
        {
            if (Settings == null)
                return true;
            List<string> names = Names;
            names.Clear();
            foreach (ListViewItem item in listProperties.Items)
            {
                if (!names.Contains(item.Text))
                    names.Add(item.Text);
            }
            return true;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            using (ExtendedPropertyDialog dialog = new ExtendedPropertyDialog("", null))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    listProperties.Items.Add(new ListViewItem(dialog.getproperty()));
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (listProperties.SelectedIndices.Count != 1)
                return;
            ListViewItem item = listProperties.Items[listProperties.SelectedIndices[0]];
            using (ExtendedPropertyDialog dialog = new ExtendedPropertyDialog(item.Text, null))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    item.Text = dialog.getproperty();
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
