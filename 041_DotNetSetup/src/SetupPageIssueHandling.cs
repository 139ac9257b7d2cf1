/*
 * Shows three issue-handling settings of one project, named for a missing base form, container
 * control and control, each as a three-item drop-down list. SetData turns each stored
 * ProjectSettings.IssueAction into an item position, and GetData turns each position back through
 * getIndexIssueaction. Both methods skip all work when there is no settings object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace DotNetSetup
{
    /// <summary>
    /// 继承自SetupPageProject，用于配置设置页面中的问题处理选项
    /// </summary>
    public class SetupPageIssueHandling : SetupPageProject
    {
        private IContainer components;
        private ComboBox cmbMissingContainerControl;
        private Label label4;
        private ComboBox cmbMissingControl;
        private Label label2;
        private ComboBox cmbMissingBaseForm;
        private Label label1;

        /// <summary>
        /// 使用指定的项目设置创建问题处理设置页面。
        /// </summary>
        public SetupPageIssueHandling(ProjectSettings settings)
            : base(settings)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// 根据设置选中各下拉框中的问题处理方式。
        /// </summary>
        public override void SetData()
        {
            if (Settings == null)
            {
                return;
            }

            // Each enum value is cast straight to an item position. This matches
            // getIndexIssueaction only if Ignore, DisableVisualEditing and AbortParsingAssembly
            // have the values 0, 1 and 2. Any exception here resets all three lists to item 0,
            // including those already set. One such exception is a value outside the three items,
            // which makes SelectedIndex throw.
            try
            {
                this.cmbMissingBaseForm.SelectedIndex = (int)Settings.IssueMissingBaseForm;
                this.cmbMissingContainerControl.SelectedIndex = (int)Settings.IssueMissingContainerControl;
                this.cmbMissingControl.SelectedIndex = (int)Settings.IssueMissingControl;
            }
            catch
            {
                // Issue Action settings not found, set default values.
                this.cmbMissingBaseForm.SelectedIndex = 0;
                this.cmbMissingContainerControl.SelectedIndex = 0;
                this.cmbMissingControl.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 将下拉框中选中的问题处理方式写回设置。
        /// </summary>
        /// <returns>true/false</returns>
        public override bool GetData()
        {
            if (Settings == null)
            {
                return true;
            }

            // A list with nothing selected gives index -1, which is stored as Unknown.
            Settings.IssueMissingBaseForm = getIndexIssueaction(this.cmbMissingBaseForm.SelectedIndex);
            Settings.IssueMissingContainerControl = getIndexIssueaction(this.cmbMissingContainerControl.SelectedIndex);
            Settings.IssueMissingControl = getIndexIssueaction(this.cmbMissingControl.SelectedIndex);

            return true;
        }

        /// <summary>
        /// 将下拉框索引转换为问题处理方式.
        /// </summary>
        /// <param name="value">下拉框的选中索引</param>
        /// <returns>对应的问题处理方式</returns>
        public ProjectSettings.IssueAction getIndexIssueaction(int value)
        {
            // 0 gives Ignore, 1 gives DisableVisualEditing and 2 gives AbortParsingAssembly; any
            // other index, including -1, gives Unknown.
            switch (value)
            {
                case 0:
                    return ProjectSettings.IssueAction.Ignore;
                case 1:
                    return ProjectSettings.IssueAction.DisableVisualEditing;
                case 2:
                    return ProjectSettings.IssueAction.AbortParsingAssembly;
                default:
                    return ProjectSettings.IssueAction.Unknown;
            }
        }

        /// <summary>
        /// 释放当前组件实例使用的所有资源。
        /// </summary>
        /// <param name="disposing">如果托管和非托管资源都要被释放，则为 true，如果只有非托管资源被释放，则为 false。</param>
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SetupPageIssueHandling));
            cmbMissingContainerControl = new ComboBox();
            label4 = new Label();
            cmbMissingControl = new ComboBox();
            label2 = new Label();
            cmbMissingBaseForm = new ComboBox();
            label1 = new Label();
            SuspendLayout();
            // 
            // cmbMissingContainerControl
            // 
            resources.ApplyResources(cmbMissingContainerControl, "cmbMissingContainerControl");
            cmbMissingContainerControl.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbMissingContainerControl.FormattingEnabled = true;
            cmbMissingContainerControl.Items.AddRange(new object[] { resources.GetString("cmbMissingContainerControl.Items"), resources.GetString("cmbMissingContainerControl.Items1"), resources.GetString("cmbMissingContainerControl.Items2") });
            cmbMissingContainerControl.Name = "cmbMissingContainerControl";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // cmbMissingControl
            // 
            resources.ApplyResources(cmbMissingControl, "cmbMissingControl");
            cmbMissingControl.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbMissingControl.FormattingEnabled = true;
            cmbMissingControl.Items.AddRange(new object[] { resources.GetString("cmbMissingControl.Items"), resources.GetString("cmbMissingControl.Items1"), resources.GetString("cmbMissingControl.Items2") });
            cmbMissingControl.Name = "cmbMissingControl";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // cmbMissingBaseForm
            // 
            resources.ApplyResources(cmbMissingBaseForm, "cmbMissingBaseForm");
            cmbMissingBaseForm.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbMissingBaseForm.FormattingEnabled = true;
            cmbMissingBaseForm.Items.AddRange(new object[] { resources.GetString("cmbMissingBaseForm.Items"), resources.GetString("cmbMissingBaseForm.Items1"), resources.GetString("cmbMissingBaseForm.Items2") });
            cmbMissingBaseForm.Name = "cmbMissingBaseForm";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // SetupPageIssueHandling
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(cmbMissingContainerControl);
            Controls.Add(label4);
            Controls.Add(cmbMissingControl);
            Controls.Add(label2);
            Controls.Add(cmbMissingBaseForm);
            Controls.Add(label1);
            Name = "SetupPageIssueHandling";
            Controls.SetChildIndex(label1, 0);
            Controls.SetChildIndex(cmbMissingBaseForm, 0);
            Controls.SetChildIndex(label2, 0);
            Controls.SetChildIndex(cmbMissingControl, 0);
            Controls.SetChildIndex(label4, 0);
            Controls.SetChildIndex(cmbMissingContainerControl, 0);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
