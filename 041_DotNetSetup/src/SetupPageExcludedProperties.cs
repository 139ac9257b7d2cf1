/*
 * Lets the user keep a list of excluded properties for one project, each a property name paired
 * with a control type. SetData copies ProjectSettings.ExcludedProperties into a two-column list
 * view. The Add, Edit and Remove buttons change only the rows on screen, and a double-click on a
 * row goes through Edit. GetData then replaces the stored list with the rows. Changes reach the
 * settings only when GetData is called, and both SetData and GetData do nothing when the page has
 * no settings object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DotNetSetup
{
    /// <summary>
    /// 继承自SetupPageProject，用于显示和编辑排除属性的设置页面
    /// </summary>
    public class SetupPageExcludedProperties : SetupPageProject
    {
        /// <summary>
        /// Dispose checks this for null before disposing it, and only when disposing is true.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Each row holds the property name as its item text and the control type as sub-item 1;
        /// SetData, GetData and both dialog handlers read and write that layout.
        /// </summary>
        private ListView lstviewctmproperties;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private Button btnAdd;
        private Button btnRemove;
        private Button btnEdit;

        /// <summary>
        /// 使用指定的项目设置创建排除属性设置页面。
        /// </summary>
        public SetupPageExcludedProperties(ProjectSettings settings)
            : base(settings)
        {
            InitializeComponent();
        }

        /// <summary>
        /// 将设置中的排除属性填充到列表中。
        /// </summary>
        public override void SetData()
        {
            // Without a settings object there is nothing to show, so the list is left as the
            // designer built it.
            if (Settings == null)
            {
                return;
            }

            // Adds one row per stored entry in stored order; two entries become rows 0 and 1 with
            // the same name and type.
            for (int i = 0; i < Settings.ExcludedProperties.Count; i++)
            {
                ListViewItem item = new ListViewItem(Settings.ExcludedProperties[i].Property);
                item.SubItems.Add(Settings.ExcludedProperties[i].Controltype);

                lstviewctmproperties.Items.Add(item);
            }
        }

        /// <summary>
        /// 将列表中的排除属性写回设置。
        /// </summary>
        /// <returns>true/false</returns>
        public override bool GetData()
        {
            if (Settings == null)
            {
                return true;
            }

            // Clearing first makes the stored list an exact copy of the rows, so deleted rows
            // vanish and the row order becomes the stored order.
            Settings.ExcludedProperties.Clear();

            ListView.ListViewItemCollection items = lstviewctmproperties.Items;

            for (int i = 0; i < items.Count; i++)
            {
                ListViewItem item = lstviewctmproperties.Items[i];

                ExcludedProperty prop = new ExcludedProperty();

                prop.Property = item.Text;
                // Sub-item 1 is the control-type column; sub-item 0 is the item text itself.
                prop.Controltype = item.SubItems[1].Text;
                Settings.ExcludedProperties.Add(prop);
            }

            // Always reports success, since no row is checked here.
            return true;
        }

        /// <summary>
        /// 添加新的排除属性。
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">EventArgs</param>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Empty strings open the dialog with blank fields; the using block disposes it once
            // its values have been read.
            using (ExtendedPropertyDialog dialog = new ExtendedPropertyDialog("", ""))
            {
                // Cancelling leaves the list untouched; on OK the new row is added even if an
                // identical row already exists.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                ListViewItem item = new ListViewItem(dialog.getproperty());
                item.SubItems.Add(dialog.getControltype());
                lstviewctmproperties.Items.Add(item);
            }
        }

        /// <summary>
        /// 删除选中的排除属性.
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">EventArgs</param>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            ListView.SelectedIndexCollection selectedIndices = lstviewctmproperties.SelectedIndices;

            // With zero or several selected rows nothing happens, so the loop below removes
            // exactly one row.
            if (selectedIndices.Count != 1)
            {
                return;
            }

            // Read before the removal, because the indices of the rows below shift once a row is
            // gone.
            int focusIndex = lstviewctmproperties.FocusedItem.Index;

            // Shows the selection even while the list lacks focus, so the row picked next stays
            // highlighted.
            lstviewctmproperties.HideSelection = false;

            for (int i = selectedIndices.Count - 1; i >= 0; i--)
            {
                lstviewctmproperties.Items.RemoveAt(selectedIndices[i]);
            }

            // Picks the row above the focused one. Focus at index 3 selects index 2. Focus at 0 or
            // 1 falls through and selects row 0, if any rows remain.
            if (focusIndex - 1 > 0)
            {
                lstviewctmproperties.Items[focusIndex - 1].Selected = true;
                _ = lstviewctmproperties.Focus();
            }
            else if (lstviewctmproperties.Items.Count > 0)
            {
                lstviewctmproperties.Items[0].Selected = true;
                _ = lstviewctmproperties.Focus();
            }
            else
            {
                // No rows are left, so the highlight is hidden.
                lstviewctmproperties.HideSelection = true;
            }
        }

        /// <summary>
        /// 处理编辑按钮的点击事件。
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            ListView.SelectedIndexCollection selectedIndices = lstviewctmproperties.SelectedIndices;

            // Editing needs exactly one selected row.
            if (selectedIndices.Count != 1)
            {
                return;
            }

            ListViewItem currentItem = lstviewctmproperties.Items[selectedIndices[0]];

            // Pre-fills the dialog with the row's current name and control type, so the user
            // changes them instead of retyping them.
            using (ExtendedPropertyDialog dialog = new ExtendedPropertyDialog(currentItem.Text, currentItem.SubItems[1].Text))
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    // On cancel the row keeps its old values.
                    return;
                }

                currentItem.Text = dialog.getproperty();
                currentItem.SubItems[1].Text = dialog.getControltype();
            }
        }

        /// <summary>
        /// Handles the double-click event of the list view control.
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">EventArgs</param>
        private void lstviewctmproperties_DoubleClick(object sender, EventArgs e)
        {
            // Sends a double-click through the Edit button's Click handler, so both share the
            // single-selection check and the dialog.
            btnEdit.PerformClick();
        }

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SetupPageExcludedProperties));
            lstviewctmproperties = new ListView();
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            columnHeader2 = new System.Windows.Forms.ColumnHeader();
            btnAdd = new Button();
            btnRemove = new Button();
            btnEdit = new Button();
            SuspendLayout();
            // 
            // lstviewctmproperties
            // 
            resources.ApplyResources(lstviewctmproperties, "lstviewctmproperties");
            lstviewctmproperties.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader1,
            columnHeader2});
            lstviewctmproperties.FullRowSelect = true;
            lstviewctmproperties.HideSelection = false;
            lstviewctmproperties.Name = "lstviewctmproperties";
            lstviewctmproperties.UseCompatibleStateImageBehavior = false;
            lstviewctmproperties.View = View.Details;
            lstviewctmproperties.DoubleClick += lstviewctmproperties_DoubleClick;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(columnHeader2, "columnHeader2");
            // 
            // btnAdd
            // 
            resources.ApplyResources(btnAdd, "btnAdd");
            btnAdd.Name = "btnAdd";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += btnAdd_Click;
            // 
            // btnRemove
            // 
            resources.ApplyResources(btnRemove, "btnRemove");
            btnRemove.Name = "btnRemove";
            btnRemove.UseVisualStyleBackColor = true;
            btnRemove.Click += btnRemove_Click;
            // 
            // btnEdit
            // 
            resources.ApplyResources(btnEdit, "btnEdit");
            btnEdit.Name = "btnEdit";
            btnEdit.UseVisualStyleBackColor = true;
            btnEdit.Click += btnEdit_Click;
            // 
            // SetupPageExcludedProperties
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(btnEdit);
            Controls.Add(btnRemove);
            Controls.Add(lstviewctmproperties);
            Controls.Add(btnAdd);
            Name = "SetupPageExcludedProperties";
            Controls.SetChildIndex(btnAdd, 0);
            Controls.SetChildIndex(lstviewctmproperties, 0);
            Controls.SetChildIndex(btnRemove, 0);
            Controls.SetChildIndex(btnEdit, 0);
            ResumeLayout(false);
        }

        #endregion
    }
}
