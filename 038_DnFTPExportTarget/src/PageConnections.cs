using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DnFTPExportTarget
{
    /// <summary>
    /// The connections page of the setup form: the list of connections and the data of the selected
    /// one, which is written back when another is selected and by GetData. Test tries to log in.
    /// </summary>
    public class PageConnections : UserControl
    {
        readonly ListBox lstConnections = new ListBox();
        readonly Panel panelData = new Panel();
        readonly TextBox txtName = new TextBox();
        readonly ComboBox cmbType = new ComboBox();
        readonly TextBox txtAddress = new TextBox();
        readonly TextBox txtPort = new TextBox();
        readonly TextBox txtUser = new TextBox();
        readonly TextBox txtPassword = new TextBox();
        readonly TextBox txtRemoteFolder = new TextBox();
        readonly CheckBox chkAnonymous = new CheckBox();
        readonly CheckBox chkExplicitFTPS = new CheckBox();
        readonly Button btnPrivateKey = new Button();
        readonly Button btnNew = new Button();
        readonly Button btnRemove = new Button();
        readonly Button btnTest = new Button();
        FTPConnection _CurConnection;
        int _nIgnoreNotification;

        public PageConnections()
        {
            Size = new Size(540, 330);
            lstConnections.SetBounds(4, 4, 160, 290);
            lstConnections.SelectedIndexChanged += (s, e) => OnConnectionChanged();
            btnNew.Text = Properties.Resources.strNewConnection;
            btnNew.SetBounds(4, 300, 100, 24);
            btnNew.Click += btnNew_Click;
            btnRemove.Text = "Remove";
            btnRemove.SetBounds(108, 300, 56, 24);
            btnRemove.Click += btnRemove_Click;
            panelData.SetBounds(172, 4, 364, 320);
            cmbType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbType.Items.AddRange(new object[] { FTPType.FTP, FTPType.FTPS, FTPType.SFTP });
            chkAnonymous.Text = "Anonymous";
            chkExplicitFTPS.Text = "Explicit FTPS";
            txtPassword.UseSystemPasswordChar = true;
            btnPrivateKey.Text = Properties.Resources.strPkLoad;
            btnPrivateKey.Click += btnPrivateKey_Click;
            btnTest.Text = "Test";
            btnTest.Click += btnTest_Click;
            int y = 0;
            foreach (var row in new Tuple<string, Control>[]
            {
                Tuple.Create("Name", (Control)txtName), Tuple.Create("Type", (Control)cmbType), Tuple.Create("Address", (Control)txtAddress),
                Tuple.Create("Port", (Control)txtPort), Tuple.Create("User", (Control)txtUser), Tuple.Create("Password", (Control)txtPassword),
                Tuple.Create("Remote folder", (Control)txtRemoteFolder), Tuple.Create("", (Control)chkAnonymous),
                Tuple.Create("", (Control)chkExplicitFTPS), Tuple.Create("", (Control)btnPrivateKey), Tuple.Create("", (Control)btnTest)
            })
            {
                panelData.Controls.Add(new Label { Text = row.Item1, Bounds = new Rectangle(0, y + 3, 90, 20) });
                row.Item2.SetBounds(94, y, 260, 22);
                panelData.Controls.Add(row.Item2);
                y += 28;
            }
            Controls.AddRange(new Control[] { lstConnections, btnNew, btnRemove, panelData });
        }

        public void SetData(FTPConnections connections)
        {
            lstConnections.Items.Clear();
            foreach (FTPConnection connection in connections)
                lstConnections.Items.Add(connection);
            if (lstConnections.Items.Count > 0)
                lstConnections.SelectedIndex = 0;
            OnConnectionChanged();
        }

        /// <summary>
        /// Fills the list with the page's connections, the selected one updated from the fields.
        /// </summary>
        public bool GetData(FTPConnections connections)
        {
            if (_CurConnection != null)
                GetCurConnectionData(_CurConnection);
            connections.Clear();
            foreach (object item in lstConnections.Items)
                connections.Add(item as FTPConnection);
            return true;
        }

        private void OnConnectionChanged()
        {
            if (_nIgnoreNotification > 0)
                return;
            if (_CurConnection != null)
                GetCurConnectionData(_CurConnection);
            _CurConnection = lstConnections.SelectedItem as FTPConnection;
            SetCurConnectionData(_CurConnection);
        }

        private void SetCurConnectionData(FTPConnection connection)
        {
            panelData.Enabled = connection != null;
            connection = connection ?? new FTPConnection();
            txtName.Text = connection.Name;
            cmbType.SelectedItem = connection.Type;
            txtAddress.Text = connection.Login.Address;
            txtPort.Text = connection.Login.Port == 0 ? "" : connection.Login.Port.ToString();
            txtUser.Text = connection.Login.User;
            txtPassword.Text = connection.Login.Password;
            txtRemoteFolder.Text = connection.RemoteFolder;
            chkAnonymous.Checked = connection.AnonymousConnection;
            chkExplicitFTPS.Checked = connection.ExplicitFTPS;
        }

        private void GetCurConnectionData(FTPConnection connection)
        {
            int port;
            connection.Name = txtName.Text;
            if (cmbType.SelectedItem is FTPType)
                connection.Type = (FTPType)cmbType.SelectedItem;
            connection.Login.Address = txtAddress.Text;
            connection.Login.Port = int.TryParse(txtPort.Text, out port) ? port : 0;
            connection.Login.User = txtUser.Text;
            connection.Login.Password = txtPassword.Text;
            connection.RemoteFolder = txtRemoteFolder.Text;
            connection.AnonymousConnection = chkAnonymous.Checked;
            connection.ExplicitFTPS = chkExplicitFTPS.Checked;
            _nIgnoreNotification++;
            int index = lstConnections.Items.IndexOf(connection);
            if (index >= 0)
                lstConnections.Items[index] = connection;
            _nIgnoreNotification--;
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            FTPConnection connection = new FTPConnection();
            connection.Name = Properties.Resources.strNewConnection;
            for (int i = 1; lstConnections.FindStringExact(connection.Name) != ListBox.NoMatches; i++)
                connection.Name = Properties.Resources.strNewConnection + "_" + i;
            lstConnections.Items.Add(connection);
            lstConnections.SelectedItem = connection;
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (_CurConnection == null)
                return;
            if (MessageBox.Show(string.Format(Properties.Resources.strRemoveConnection, _CurConnection.Name), "", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            FTPConnection connection = _CurConnection;
            _CurConnection = null;
            lstConnections.Items.Remove(connection);
            if (lstConnections.Items.Count > 0)
                lstConnections.SelectedIndex = 0;
            OnConnectionChanged();
        }

        private void btnPrivateKey_Click(object sender, EventArgs e)
        {
            if (_CurConnection == null)
                return;
            if (_CurConnection.Login.enPrivateKey)
            {
                _CurConnection.Login.enPrivateKey = false;
                _CurConnection.Login.PrivateKey = "";
                btnPrivateKey.Text = Properties.Resources.strPkLoad;
                MessageBox.Show(Properties.Resources.strPrivateKeyUnloaded);
                return;
            }
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                _CurConnection.Login.PrivateKey = File.ReadAllText(dialog.FileName);
                _CurConnection.Login.enPrivateKey = true;
                btnPrivateKey.Text = Properties.Resources.strPkUnload;
                MessageBox.Show(Properties.Resources.strPrivateKeyLoaded);
            }
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            if (_CurConnection == null)
                return;
            GetCurConnectionData(_CurConnection);
            MessageBox.Show(TestConnection(_CurConnection) ? "OK" : Properties.Resources.strConnectFailed);
        }

        /// <summary>
        /// Logs in to the connection's server and out again.
        /// </summary>
        internal static bool TestConnection(FTPConnection connection)
        {
            IFtp ftp = connection.CreateFtp((s, e) => { }, (s, e) => { }, (s, e) => { });
            if (!ftp.Connect(connection))
                return false;
            ftp.Disconnect();
            return true;
        }
    }
}
