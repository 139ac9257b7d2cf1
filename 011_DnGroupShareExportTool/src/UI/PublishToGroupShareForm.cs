using Garletor.Community.GroupShareKit.Models.Response;
using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DnGroupShareExportTool.UI
{
    /// <summary>
    /// Asks for the project's name, description, due date and template, then creates the project on the
    /// server at the chosen location. ExportedProject is set once the project exists.
    /// </summary>
    public class PublishToGroupShareForm : Form
    {
        private List<CPAIExportTargetFile> files;
        private GroupShareExportedFilesInfo filesInfo;
        private Server server;
        private Organization organization;
        private Session session;

        private TextBox nameTextBox;
        private TextBox descriptionTextBox;
        private DateTimePicker dueDatePicker;
        private ComboBox templateComboBox;
        private Label languagesLabel;
        private Label statusLabel;
        private Button publishButton;
        private Button cancelButton;

        public ExportedProjectInfo ExportedProject { get; private set; }

        public PublishToGroupShareForm(List<CPAIExportTargetFile> files, GroupShareExportedFilesInfo filesInfo, string serverUrl, Organization organization)
        {
            InitializeComponent();
            this.files = files;
            this.filesInfo = filesInfo;
            this.organization = organization;
            server = AddInComponent.GroupShareSettings.getServerByAddress(serverUrl);
            session = new Session(server);
            languagesLabel.Text = organization.Path + ": " + filesInfo.SrcLang + " > " + string.Join(", ", filesInfo.TrgLang);
            Load += new EventHandler(PublishToGroupShareForm_Load);
        }

        private async void PublishToGroupShareForm_Load(object sender, EventArgs e)
        {
            try
            {
                await session.connect();
                foreach (ProjectTemplates template in await session.getTemplates(organization))
                {
                    templateComboBox.Items.Add(template.Name);
                }
                if (templateComboBox.Items.Count > 0)
                {
                    templateComboBox.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                statusLabel.Text = GroupShareExportToolResources.GetTemplateError + " " + ex.Message;
            }
        }

        private async void publishButton_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(nameTextBox.Text.Trim()))
            {
                MessageBox.Show(GroupShareExportToolResources.ErrorProjectNameIsEmpty, GroupShareExportToolResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            GroupShareExportAutomation data = new GroupShareExportAutomation(files, filesInfo, "");
            data.ServerUrl = server.Address;
            data.User = server.User.Name;
            data.ProjectName = nameTextBox.Text.Trim();
            data.Description = descriptionTextBox.Text;
            data.DueDate = dueDatePicker.Checked ? dueDatePicker.Value : (DateTime?)null;
            data.OrganizationId = organization.UniqueId.ToString();
            data.Template = templateComboBox.SelectedItem as string;
            publishButton.Enabled = false;
            statusLabel.Text = GroupShareExportToolResources.InfoPublishing;
            AutomationExportResult result = await session.Export(data);
            publishButton.Enabled = true;
            if (result.Exported == null)
            {
                statusLabel.Text = "";
                MessageBox.Show(result.ErrorMessage, GroupShareExportToolResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            ExportedProject = result.Exported;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            nameTextBox = new TextBox();
            descriptionTextBox = new TextBox();
            dueDatePicker = new DateTimePicker();
            templateComboBox = new ComboBox();
            languagesLabel = new Label();
            statusLabel = new Label();
            publishButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            languagesLabel.Name = "languagesLabel";
            languagesLabel.SetBounds(12, 12, 400, 20);
            nameTextBox.Name = "nameTextBox";
            nameTextBox.SetBounds(12, 40, 400, 20);
            descriptionTextBox.Name = "descriptionTextBox";
            descriptionTextBox.Multiline = true;
            descriptionTextBox.SetBounds(12, 68, 400, 60);
            dueDatePicker.Name = "dueDatePicker";
            dueDatePicker.ShowCheckBox = true;
            dueDatePicker.Checked = false;
            dueDatePicker.SetBounds(12, 136, 200, 20);
            templateComboBox.Name = "templateComboBox";
            templateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            templateComboBox.SetBounds(12, 164, 400, 21);
            statusLabel.Name = "statusLabel";
            statusLabel.SetBounds(12, 194, 400, 20);
            publishButton.Name = "publishButton";
            publishButton.Text = "Publish";
            publishButton.SetBounds(231, 222, 85, 25);
            publishButton.Click += new EventHandler(publishButton_Click);
            cancelButton.Name = "cancelButton";
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(327, 222, 85, 25);
            ClientSize = new System.Drawing.Size(424, 259);
            Controls.AddRange(new Control[] { languagesLabel, nameTextBox, descriptionTextBox, dueDatePicker, templateComboBox, statusLabel, publishButton, cancelButton });
            CancelButton = cancelButton;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            Name = "PublishToGroupShareForm";
            Text = GroupShareExportToolResources.AddInName;
            ResumeLayout(false);
        }
    }
}
