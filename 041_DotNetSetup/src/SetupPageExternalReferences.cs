/*
 * Edits a list of external reference paths that belongs to the global CommonSettings or, when a
 * ProjectSettings is supplied, to that project. Every read and write chooses its target through
 * IsGlobalSettings, so SetData, GetData and SetModified all act on the same list. Add, Edit and
 * Remove change only the single-column list view, and a double-click on a row runs the Edit
 * handler. GetData then rewrites the chosen settings list from the rows and drops repeated paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DotNetSetup
{
    /// <summary>
    /// 继承自SetupPageCommon，用于管理外部引用的设置页面
    /// </summary>
    public class SetupPageExternalReferences : SetupPageCommon
    {
        /// <summary>
        /// Null means the page edits the global list in Settings; otherwise this project's list is
        /// used and the global one is left alone.
        /// </summary>
        private ProjectSettings ProjectSettings;
        private IContainer components;
        private Button btnRemove;
        private Button btnEdit;
        private Button btnAdd;
        /// <summary>
        /// Internal, so other code in the assembly can reach the list directly; each row's text is
        /// one path.
        /// </summary>
        internal ListView listExternalPaths;
        private ColumnHeader columnHeaderPropertyName;

        /// <summary>
        /// 使用全局设置和可选的项目设置创建外部引用设置页面。
        /// </summary>
        public SetupPageExternalReferences(CommonSettings settings, ProjectSettings projectSettings)
            : base(settings)
        {
            this.ProjectSettings = projectSettings;
            InitializeComponent();
        }

        /// <summary>
        /// 检查当前settings是否来自CommonSettings，即是否是全局设置
        /// </summary>
        private bool IsGlobalSettings()
        {
            // The only switch between global and project mode, fixed by the constructor argument.
            return this.ProjectSettings == null;
        }

        /// <summary>
        /// 将外部引用路径填充到列表中。
        /// </summary>
        public override void SetData()
        {
            // Reads the project's list when one was supplied, and the global list otherwise.
            foreach (string path in IsGlobalSettings() ? Settings.ExternalReferencesPaths : this.ProjectSettings.ExternalReferencesPaths)
            {
                this.listExternalPaths.Items.Add(new ListViewItem(path));
            }
        }

        /// <summary>
        /// 获取数据。
        /// </summary>
        /// <returns>true/false</returns>
        public override bool GetData()
        {
            // Takes the list object itself, so the Clear and Add below change the settings in
            // place.
            List<string> paths = IsGlobalSettings() ? this.Settings.ExternalReferencesPaths : this.ProjectSettings.ExternalReferencesPaths;

            paths.Clear();

            foreach (ListViewItem item in listExternalPaths.Items)
            {
                // Skips repeats, so rows "a", "b", "a" are stored as "a", "b" in first-seen order.
                if (!paths.Contains(item.Text))
                {
                    paths.Add(item.Text);
                }
            }

            return true;
        }

        /// <summary>
        /// 设置为已修改.
        /// </summary>
        public override void SetModified()
        {
            // Only the settings object being edited is flagged; in project mode the global
            // settings keep their flag.
            if (IsGlobalSettings())
            {
                this.Settings.Modified = true;
                return;
            }

            this.ProjectSettings.Modified = true;
        }

        /// <summary>
        /// 添加选中的外部引用到 External Reference 列表中。
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">EventArgs</param>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            ExternalReferenceDialog dialog = new ExternalReferenceDialog("");

            // An empty path is not added, even when the user presses OK.
            if (dialog.ShowDialog() == DialogResult.OK && dialog.Path != string.Empty)
            {
                this.listExternalPaths.Items.Add(new ListViewItem(dialog.Path));
            }
        }

        /// <summary>
        /// 打开一个对话框来编辑选取的外部引用路径.
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">EventArgs</param>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            ListView.SelectedIndexCollection selectedIndices = listExternalPaths.SelectedIndices;

            // Editing needs exactly one selected row.
            if (selectedIndices.Count != 1)
            {
                return;
            }

            ListViewItem currentItem = listExternalPaths.Items[selectedIndices[0]];
            ExternalReferenceDialog dialog = new ExternalReferenceDialog(currentItem.Text);

            // An empty result keeps the old path instead of blanking the row.
            if (dialog.ShowDialog() == DialogResult.OK && dialog.Path != string.Empty)
            {
                currentItem.Text = dialog.Path;
            }
        }

        /// <summary>
        /// 删除选中的外部引用路径.
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">EventArgs</param>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            ListView.SelectedIndexCollection selectedIndices = this.listExternalPaths.SelectedIndices;

            if (selectedIndices.Count != 1)
            {
                return;
            }

            // The removed row's index decides which row is selected next.
            int i = selectedIndices[0];

            this.listExternalPaths.Items.RemoveAt(i);

            // Selects the row that was above: removing index 3 selects index 2, while removing
            // index 0 selects the new first row if any remain.
            if (i > 0)
            {
                this.listExternalPaths.Items[i - 1].Selected = true;
                _ = this.listExternalPaths.Focus();
            }
            else if (this.listExternalPaths.Items.Count > 0)
            {
                this.listExternalPaths.Items[0].Selected = true;
                _ = this.listExternalPaths.Focus();
            }
            else
            {
                // Nothing is left to select, so the highlight is hidden.
                this.listExternalPaths.HideSelection = true;
            }
        }

        /// <summary>
        /// Handles the double-click event of the listExternalPaths control.
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">EventArgs</param>
        private void listExternalPaths_DoubleClick(object sender, EventArgs e)
        {
            // A double-click runs the Edit handler under the same single-selection rule.
            btnEdit.PerformClick();
        }

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit Dispose.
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SetupPageExternalReferences));
            btnRemove = new Button();
            btnEdit = new Button();
            btnAdd = new Button();
            listExternalPaths = new ListView();
            columnHeaderPropertyName = new ColumnHeader();
            SuspendLayout();
            // 
            // btnRemove
            // 
            resources.ApplyResources(btnRemove, "btnRemove");
            btnRemove.Name = "btnRemove";
            btnRemove.UseVisualStyleBackColor = true;
            btnRemove.Click += this.btnRemove_Click;
            // 
            // btnEdit
            // 
            resources.ApplyResources(btnEdit, "btnEdit");
            btnEdit.Name = "btnEdit";
            btnEdit.UseVisualStyleBackColor = true;
            btnEdit.Click += this.btnEdit_Click;
            // 
            // btnAdd
            // 
            resources.ApplyResources(btnAdd, "btnAdd");
            btnAdd.Name = "btnAdd";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += this.btnAdd_Click;
            // 
            // listExternalPaths
            // 
            resources.ApplyResources(listExternalPaths, "listExternalPaths");
            listExternalPaths.Columns.AddRange(new ColumnHeader[] {
            this.columnHeaderPropertyName});
            listExternalPaths.ForeColor = SystemColors.WindowText;
            listExternalPaths.FullRowSelect = true;
            listExternalPaths.HideSelection = false;
            listExternalPaths.Name = "listExternalPaths";
            listExternalPaths.UseCompatibleStateImageBehavior = false;
            listExternalPaths.View = View.Details;
            listExternalPaths.DoubleClick += this.listExternalPaths_DoubleClick;
            // 
            // columnHeaderPropertyName
            // 
            resources.ApplyResources(columnHeaderPropertyName, "columnHeaderPropertyName");
            // 
            // SetupPageExternalReferences
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(btnRemove);
            Controls.Add(btnEdit);
            Controls.Add(btnAdd);
            Controls.Add(listExternalPaths);
            Name = "SetupPageExternalReferences";
            Controls.SetChildIndex(listExternalPaths, 0);
            Controls.SetChildIndex(btnAdd, 0);
            Controls.SetChildIndex(btnEdit, 0);
            Controls.SetChildIndex(btnRemove, 0);
            ResumeLayout(false);
        }

        #endregion
    }
}
