using System;
using System.Windows.Forms;

namespace DnGroupShareExportTool.UI
{
    /// <summary>
    /// The add-in's setup: the list of GroupShare servers with their user and connection status. Adding and
    /// editing go through ServerInformationForm; every change is saved to settings.dat.
    /// </summary>
    public class ServersForm : Form
    {
        private DataGridView serversGrid;
        private Button addButton;
        private Button editButton;
        private Button removeButton;
        private Button closeButton;

        public ServersForm()
        {
            InitializeComponent();
            if (AddInComponent.GroupShareSettings.ServerList == null)
            {
                AddInComponent.GroupShareSettings.ServerList = new SortableBindingList<Server>();
            }
            serversGrid.DataSource = AddInComponent.GroupShareSettings.ServerList;
        }

        private Server SelectedServer
        {
            get
            {
                return serversGrid.CurrentRow != null ? serversGrid.CurrentRow.DataBoundItem as Server : null;
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            using (ServerInformationForm form = new ServerInformationForm())
            {
                form.ShowDialog(this);
            }
            AddInComponent.GroupShareSettings.saveSettings();
            serversGrid.Refresh();
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            Server server = SelectedServer;
            if (server == null)
            {
                return;
            }
            using (ServerInformationForm form = new ServerInformationForm(server))
            {
                form.ShowDialog(this);
            }
            AddInComponent.GroupShareSettings.saveSettings();
            serversGrid.Refresh();
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            Server server = SelectedServer;
            if (server != null)
            {
                AddInComponent.GroupShareSettings.ServerList.Remove(server);
                AddInComponent.GroupShareSettings.saveSettings();
            }
        }

        private void InitializeComponent()
        {
            serversGrid = new DataGridView();
            addButton = new Button();
            editButton = new Button();
            removeButton = new Button();
            closeButton = new Button();
            SuspendLayout();
            serversGrid.Name = "serversGrid";
            serversGrid.SetBounds(12, 12, 460, 200);
            serversGrid.AutoGenerateColumns = false;
            serversGrid.AllowUserToAddRows = false;
            serversGrid.ReadOnly = true;
            serversGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            serversGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Address", HeaderText = "Server", DataPropertyName = "Address", Width = 200 });
            serversGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Status", HeaderText = "Status", DataPropertyName = "Status", Width = 200 });
            addButton.Name = "addButton";
            addButton.Text = GroupShareExportToolResources.AddServerTitle;
            addButton.SetBounds(12, 224, 100, 25);
            addButton.Click += new EventHandler(addButton_Click);
            editButton.Name = "editButton";
            editButton.Text = GroupShareExportToolResources.EditServerTitle;
            editButton.SetBounds(118, 224, 100, 25);
            editButton.Click += new EventHandler(editButton_Click);
            removeButton.Name = "removeButton";
            removeButton.Text = "Remove";
            removeButton.SetBounds(224, 224, 100, 25);
            removeButton.Click += new EventHandler(removeButton_Click);
            closeButton.Name = "closeButton";
            closeButton.Text = "Close";
            closeButton.DialogResult = DialogResult.OK;
            closeButton.SetBounds(372, 224, 100, 25);
            ClientSize = new System.Drawing.Size(484, 261);
            Controls.AddRange(new Control[] { serversGrid, addButton, editButton, removeButton, closeButton });
            CancelButton = closeButton;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            Name = "ServersForm";
            Text = GroupShareExportToolResources.WaringMessagBoxTitle;
            ResumeLayout(false);
        }
    }
}
