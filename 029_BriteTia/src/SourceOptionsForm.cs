// Written from its callers (ParserComponent's options editors): the source options dialog. It edits the
// options of the first file and, on OK, gives every file of the list the same values.
using System;
using System.Windows.Forms;
using PassLib;

namespace BriteTia
{
	public class SourceOptionsForm : PlForm
	{
		private SourceOptionsList _options;
		private CheckBox chkIgnoreComments;
		private CheckBox chkExtractMetaData;
		private CheckBox chkUseProjectFile;
		private TextBox txtProjectFile;
		private Button btnBrowse;
		private Button btnOK;
		private Button btnCancel;

		public SourceOptionsForm(SourceOptionsList options)
		{
			_options = options;
			InitializeComponent();
			if (_options.Count > 0)
			{
				chkIgnoreComments.Checked = _options[0].DeleteComments;
				chkExtractMetaData.Checked = _options[0].ExtractMetaData;
			}
			// The project file of a compiled help file is only offered when it is the only file.
			bool chm = _options.Count == 1 && _options[0].CHMOptions != null;
			chkUseProjectFile.Enabled = txtProjectFile.Enabled = btnBrowse.Enabled = chm;
			if (chm)
			{
				chkUseProjectFile.Checked = _options[0].CHMOptions.ProjectFileMode == CHMProjectFileMode.UseProjectFile;
				txtProjectFile.Text = _options[0].CHMOptions.ProjectFile;
			}
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = Strings.FilterHelpProjects;
				dialog.FileName = txtProjectFile.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					txtProjectFile.Text = dialog.FileName;
				}
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			foreach (SourceOptions options in _options)
			{
				options.DeleteComments = chkIgnoreComments.Checked;
				options.ExtractMetaData = chkExtractMetaData.Checked;
			}
			if (chkUseProjectFile.Enabled)
			{
				_options[0].CHMOptions.ProjectFileMode = chkUseProjectFile.Checked ? CHMProjectFileMode.UseProjectFile : CHMProjectFileMode.AutoCreate;
				_options[0].CHMOptions.ProjectFile = txtProjectFile.Text;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.chkIgnoreComments = new CheckBox();
			this.chkExtractMetaData = new CheckBox();
			this.chkUseProjectFile = new CheckBox();
			this.txtProjectFile = new TextBox();
			this.btnBrowse = new Button();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			this.chkIgnoreComments.Location = new System.Drawing.Point(12, 12);
			this.chkIgnoreComments.Size = new System.Drawing.Size(360, 20);
			this.chkIgnoreComments.Name = "chkIgnoreComments";
			this.chkIgnoreComments.Text = "Ignore comments";
			this.chkExtractMetaData.Location = new System.Drawing.Point(12, 38);
			this.chkExtractMetaData.Size = new System.Drawing.Size(360, 20);
			this.chkExtractMetaData.Name = "chkExtractMetaData";
			this.chkExtractMetaData.Text = "Extract meta data";
			this.chkUseProjectFile.Location = new System.Drawing.Point(12, 64);
			this.chkUseProjectFile.Size = new System.Drawing.Size(360, 20);
			this.chkUseProjectFile.Name = "chkUseProjectFile";
			this.chkUseProjectFile.Text = "Use this Help project file:";
			this.txtProjectFile.Location = new System.Drawing.Point(12, 90);
			this.txtProjectFile.Size = new System.Drawing.Size(280, 20);
			this.txtProjectFile.Name = "txtProjectFile";
			this.btnBrowse.Location = new System.Drawing.Point(297, 88);
			this.btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Text = "...";
			this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
			this.btnOK.Location = new System.Drawing.Point(216, 126);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Name = "btnOK";
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(297, 126);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 161);
			this.Controls.AddRange(new Control[] { this.chkIgnoreComments, this.chkExtractMetaData, this.chkUseProjectFile,
				this.txtProjectFile, this.btnBrowse, this.btnOK, this.btnCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SourceOptionsForm";
			this.ShowInTaskbar = false;
			this.Text = "Source Options";
			this.ResumeLayout(false);
		}
	}
}
