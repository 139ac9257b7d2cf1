/*
 * Binds six logging flags of ProjectSettings to six check boxes. SetData copies each flag to its
 * box and GetData copies the boxes back, and both do nothing without a settings object. Five of
 * the boxes sit on panelLogOptions. The EnableDreport box enables or disables that panel, so the
 * five options can be changed only while it is checked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DotNetSetup
{
    /// <summary>
    /// 继承自SetupPageProject，用于管理项目设置中的日志配置页面
    /// </summary>
    public class SetupPageLogging : SetupPageProject
    {
        private IContainer components;
        private CheckBox chkboxEnableDreport;
        private CheckBox chkboxlogOSDetails;
        private CheckBox chkboxinstalledsw;
        private CheckBox chkboxLogintializecom;
        private CheckBox chkboxProbeComponents;
        /// <summary>
        /// Holds the five dependent check boxes; disabling the panel disables all of them at once.
        /// </summary>
        private Panel panelLogOptions;
        private CheckBox chkboxCreateRefAsmReport;

        /// <summary>
        /// 使用指定的项目设置创建日志设置页面。
        /// </summary>
        public SetupPageLogging(ProjectSettings settings)
            : base(settings)
        {
            InitializeComponent();
        }

        /// <summary>
        /// 根据设置勾选各日志选项。
        /// </summary>
        public override void SetData()
        {
            if (Settings == null)
            {
                return;
            }

            // If this assignment changes the box's state, CheckedChanged fires and the panel
            // follows it before the other five boxes are set.
            this.chkboxEnableDreport.Checked = Settings.IsenableDReport;
            this.chkboxlogOSDetails.Checked = Settings.Islogosdetails;
            this.chkboxinstalledsw.Checked = Settings.Isloginstalledsw;
            this.chkboxLogintializecom.Checked = Settings.Isloginitilaizedcomcode;
            this.chkboxCreateRefAsmReport.Checked = Settings.IsCreateRefAsmReport;
            this.chkboxProbeComponents.Checked = Settings.IslogComponentTypeProbing;
        }

        /// <summary>
        /// 将各日志选项的勾选状态写回设置。
        /// </summary>
        /// <returns>true/false</returns>
        public override bool GetData()
        {
            if (Settings == null)
            {
                return true;
            }

            // Boxes on a disabled panel keep their Checked values, so those five flags are written
            // back even when the report option is off.
            Settings.IsenableDReport = this.chkboxEnableDreport.Checked;
            Settings.Islogosdetails = this.chkboxlogOSDetails.Checked;
            Settings.Isloginstalledsw = this.chkboxinstalledsw.Checked;
            Settings.Isloginitilaizedcomcode = this.chkboxLogintializecom.Checked;
            Settings.IsCreateRefAsmReport = this.chkboxCreateRefAsmReport.Checked;
            Settings.IslogComponentTypeProbing = this.chkboxProbeComponents.Checked;

            return true;
        }

        /// <summary>
        /// 处理 SetupPageLogging 的 Load 事件。
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">EventArgs</param>
        private void SetupPageLogging_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 处理 EnableDReport 复选框的 CheckedChanged 事件。
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">EventArgs</param>
        private void chkboxEnableDreport_CheckedChanged(object sender, EventArgs e)
        {
            // Lets the dependent options be edited only while the report option is checked.
            this.panelLogOptions.Enabled = this.chkboxEnableDreport.Checked;
        }

        /// <summary>
        /// 释放当前组件实例使用的所有资源。
        /// </summary>
        /// <param name="disposing">如果托管和非托管资源都要被释放，则为 true，如果只有非托管资源被释放，则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose.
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SetupPageLogging));
            chkboxEnableDreport = new CheckBox();
            chkboxlogOSDetails = new CheckBox();
            chkboxinstalledsw = new CheckBox();
            chkboxLogintializecom = new CheckBox();
            chkboxProbeComponents = new CheckBox();
            panelLogOptions = new Panel();
            chkboxCreateRefAsmReport = new CheckBox();
            panelLogOptions.SuspendLayout();
            SuspendLayout();
            // 
            // chkboxEnableDreport
            // 
            resources.ApplyResources(chkboxEnableDreport, "chkboxEnableDreport");
            chkboxEnableDreport.Name = "chkboxEnableDreport";
            chkboxEnableDreport.UseVisualStyleBackColor = true;
            chkboxEnableDreport.CheckedChanged += chkboxEnableDreport_CheckedChanged;
            // 
            // chkboxlogOSDetails
            // 
            resources.ApplyResources(chkboxlogOSDetails, "chkboxlogOSDetails");
            chkboxlogOSDetails.Name = "chkboxlogOSDetails";
            chkboxlogOSDetails.UseVisualStyleBackColor = true;
            // 
            // chkboxinstalledsw
            // 
            resources.ApplyResources(chkboxinstalledsw, "chkboxinstalledsw");
            chkboxinstalledsw.Name = "chkboxinstalledsw";
            chkboxinstalledsw.UseVisualStyleBackColor = true;
            // 
            // chkboxLogintializecom
            // 
            resources.ApplyResources(chkboxLogintializecom, "chkboxLogintializecom");
            chkboxLogintializecom.Name = "chkboxLogintializecom";
            chkboxLogintializecom.UseVisualStyleBackColor = true;
            // 
            // chkboxProbeComponents
            // 
            resources.ApplyResources(chkboxProbeComponents, "chkboxProbeComponents");
            chkboxProbeComponents.Name = "chkboxProbeComponents";
            chkboxProbeComponents.UseVisualStyleBackColor = true;
            // 
            // panelLogOptions
            // 
            panelLogOptions.Controls.Add(chkboxCreateRefAsmReport);
            panelLogOptions.Controls.Add(chkboxProbeComponents);
            panelLogOptions.Controls.Add(chkboxlogOSDetails);
            panelLogOptions.Controls.Add(chkboxinstalledsw);
            panelLogOptions.Controls.Add(chkboxLogintializecom);
            resources.ApplyResources(panelLogOptions, "panelLogOptions");
            panelLogOptions.Name = "panelLogOptions";
            // 
            // chkboxCreateRefAsmReport
            // 
            resources.ApplyResources(chkboxCreateRefAsmReport, "chkboxCreateRefAsmReport");
            chkboxCreateRefAsmReport.Name = "chkboxCreateRefAsmReport";
            chkboxCreateRefAsmReport.UseVisualStyleBackColor = true;
            // 
            // SetupPageLogging
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(panelLogOptions);
            Controls.Add(chkboxEnableDreport);
            Name = "SetupPageLogging";
            Load += SetupPageLogging_Load;
            Controls.SetChildIndex(chkboxEnableDreport, 0);
            Controls.SetChildIndex(panelLogOptions, 0);
            panelLogOptions.ResumeLayout(false);
            panelLogOptions.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
