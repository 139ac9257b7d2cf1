using Garletor.Community.GroupShareKit.Models.Response;
using System;
using System.Windows.Forms;

namespace DnGroupShareExportTool.UI
{
    /// <summary>
    /// Asks for the server and the location (organization) on it where the project is created. The locations
    /// are read from the chosen server.
    /// </summary>
    public class SelectLocationForm : Form
    {
        private ComboBox serverComboBox;
        private ListBox locationListBox;
        private Label statusLabel;
        private Button okButton;
        private Button cancelButton;

        public Organization SelectedLocation { get; private set; }
        public string SelectedServerAddress { get; private set; }

        public SelectLocationForm()
        {
            InitializeComponent();
            if (AddInComponent.GroupShareSettings.ServerList != null)
            {
                foreach (Server server in AddInComponent.GroupShareSettings.ServerList)
                {
                    serverComboBox.Items.Add(server.Address);
                }
            }
            if (serverComboBox.Items.Count > 0)
            {
                serverComboBox.SelectedIndex = 0;
            }
        }

        private async void serverComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            locationListBox.Items.Clear();
            Server server = AddInComponent.GroupShareSettings.getServerByAddress((string)serverComboBox.SelectedItem);
            statusLabel.Text = GroupShareExportToolResources.ServerStatusConnecting;
            try
            {
                Session session = new Session(server);
                await session.connect();
                foreach (Organization organization in await session.getOrganizations())
                {
                    locationListBox.Items.Add(organization);
                }
                statusLabel.Text = locationListBox.Items.Count > 0 ? "" : GroupShareExportToolResources.NoLocationError;
            }
            catch (Exception ex)
            {
                statusLabel.Text = GroupShareExportToolResources.LocationsError + " " + ex.Message;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (locationListBox.SelectedItem == null)
            {
                MessageBox.Show(GroupShareExportToolResources.ErrorNoOrganization, GroupShareExportToolResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                DialogResult = DialogResult.None;
                return;
            }
            SelectedLocation = (Organization)locationListBox.SelectedItem;
            SelectedServerAddress = (string)serverComboBox.SelectedItem;
        }

        private void InitializeComponent()
        {
            serverComboBox = new ComboBox();
            locationListBox = new ListBox();
            statusLabel = new Label();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            serverComboBox.Name = "serverComboBox";
            serverComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            serverComboBox.SetBounds(12, 12, 360, 21);
            serverComboBox.SelectedIndexChanged += new EventHandler(serverComboBox_SelectedIndexChanged);
            locationListBox.Name = "locationListBox";
            locationListBox.SetBounds(12, 42, 360, 160);
            statusLabel.Name = "statusLabel";
            statusLabel.SetBounds(12, 208, 360, 20);
            okButton.Name = "okButton";
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(191, 236, 85, 25);
            okButton.Click += new EventHandler(okButton_Click);
            cancelButton.Name = "cancelButton";
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(287, 236, 85, 25);
            ClientSize = new System.Drawing.Size(384, 273);
            Controls.AddRange(new Control[] { serverComboBox, locationListBox, statusLabel, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            Name = "SelectLocationForm";
            Text = GroupShareExportToolResources.AddInName;
            ResumeLayout(false);
        }
    }
}
