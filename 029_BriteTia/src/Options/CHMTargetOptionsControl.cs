// Written from its caller (TargetOptionsForm's CHM tab): the target options of a compiled help file, bound
// through the data exchange like HTMLTargetOptionsControl.
using System;
using System.Windows.Forms;
using Pass.AddIn.Core;

namespace BriteTia.Options
{
	public class CHMTargetOptionsControl : UserControl
	{
		private CPAIProject _project;
		private CHMTargetOptions _options;
		private PassLib.PlDataExchange _Dx = new PassLib.PlDataExchange();
		private CheckBox chkUseSourceOptions;
		private CheckBox chkCompileCHM;
		private ComboBox cmbTargetFileMode;
		private TextBox txtTargetFileFolder;

		public CHMTargetOptionsControl(CPAIProject project, CHMTargetOptions options)
		{
			_project = project;
			_options = options;
			InitializeComponent();
			_Dx.AddItem(chkUseSourceOptions, options, "UseSourceOptions");
			_Dx.AddItem(chkCompileCHM, options, "IsCompileCHM");
			_Dx.AddItem(txtTargetFileFolder, options, "TargetFileFolder");
			_Dx.SetData();
			cmbTargetFileMode.SelectedIndex = (int)options.TargetFileMode;
		}

		public void GetData()
		{
			_Dx.GetData();
			_options.TargetFileMode = (CHMTargetFileMode)cmbTargetFileMode.SelectedIndex;
		}

		private void InitializeComponent()
		{
			this.chkUseSourceOptions = new CheckBox();
			this.chkCompileCHM = new CheckBox();
			this.cmbTargetFileMode = new ComboBox();
			this.txtTargetFileFolder = new TextBox();
			this.SuspendLayout();
			this.chkUseSourceOptions.Location = new System.Drawing.Point(8, 8);
			this.chkUseSourceOptions.Size = new System.Drawing.Size(300, 20);
			this.chkUseSourceOptions.Name = "chkUseSourceOptions";
			this.chkUseSourceOptions.Text = "Use the source project's settings";
			this.chkCompileCHM.Location = new System.Drawing.Point(8, 34);
			this.chkCompileCHM.Size = new System.Drawing.Size(300, 20);
			this.chkCompileCHM.Name = "chkCompileCHM";
			this.chkCompileCHM.Text = "Compile the Help file";
			this.cmbTargetFileMode.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbTargetFileMode.Items.AddRange(new object[] { "Don't store the HTML files", "Store in the target folder", "Store in this folder:" });
			this.cmbTargetFileMode.Location = new System.Drawing.Point(8, 60);
			this.cmbTargetFileMode.Size = new System.Drawing.Size(300, 21);
			this.cmbTargetFileMode.Name = "cmbTargetFileMode";
			this.txtTargetFileFolder.Location = new System.Drawing.Point(8, 87);
			this.txtTargetFileFolder.Size = new System.Drawing.Size(300, 20);
			this.txtTargetFileFolder.Name = "txtTargetFileFolder";
			this.Controls.AddRange(new Control[] { this.chkUseSourceOptions, this.chkCompileCHM, this.cmbTargetFileMode, this.txtTargetFileFolder });
			this.Name = "CHMTargetOptionsControl";
			this.Size = new System.Drawing.Size(320, 120);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
