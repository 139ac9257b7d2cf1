using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DrameLio.Contracts;
using DrameLio.Data;
using DrameLio.Forms;

namespace DrameLio
{
    /// <summary>
    /// The add-in's setup dialog: language pairs with their TMs (file TMs by path, server TMs by
    /// server and path), the update options of a pair, and the TM servers with their credentials.
    /// Edits a copy of the settings; OK saves them to the settings file (and the servers file) and
    /// loads them into the add-in.
    /// </summary>
    public class TMSetupForm : Form
    {
        private readonly string _SettingsFile;
        private readonly IAddinSetup _Setup;
        private readonly GARLETORServerInfoList _Servers = new GARLETORServerInfoList();
        private ISetupLanguagePair _Pair;

        private ComboBox comboBoxSource, comboBoxTarget, comboBoxServers, comboBoxAuthentication;
        private Button buttonAddLanguagePair, buttonRemoveLanguagePair, buttonBrowseTM, buttonAddFileTM, buttonAddServerTM,
            buttonRemoveTM, buttonMoveUp, buttonMoveDown, buttonAddServer, buttonRemoveServer, buttonOK, buttonCancel;
        private ListBox listBoxLanguagePairs;
        private ListView listViewTMs, listViewServers;
        private TextBox textBoxTMPath, textBoxServerTM, textBoxTMPassword, textBoxServerAddress, textBoxUser, textBoxPassword;
        private CheckBox checkBoxAllowBaseChecking, checkBoxUpdate, checkBoxPromptAgain;
        private UpdateSubForm updateSubForm;

        public TMSetupForm(string settingsFile)
        {
            _SettingsFile = settingsFile;
            _Setup = (IAddinSetup)GlobalAddinSetup.Singleton.Clone();
            foreach (GARLETORServerInfo server in GlobalTMServerList.Singleton)
                _Servers.Add(server);
            InitializeComponent();
            FillLanguagePairs();
            FillServers();
        }

        private static T Add<T>(Control parent, T control, int x, int y, int width, int height = 23) where T : Control
        {
            control.Bounds = new Rectangle(x, y, width, height);
            parent.Controls.Add(control);
            return control;
        }

        private Button AddButton(Control parent, string name, string text, int x, int y, EventHandler click, int width = 90)
        {
            Button button = Add(parent, new Button { Name = name, Text = text }, x, y, width);
            button.Click += click;
            return button;
        }

        private void InitializeComponent()
        {
            Text = DrameLio.Resources.TSStringTable.STR_ADDIN_NAME;
            ClientSize = new Size(760, 600);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;

            TabControl tabs = Add(this, new TabControl(), 8, 8, 744, 545);
            TabPage pairs = new TabPage("Language pairs") { Name = "tabPageLanguagePairs" };
            TabPage servers = new TabPage("Servers") { Name = "tabPageServers" };
            tabs.TabPages.Add(pairs);
            tabs.TabPages.Add(servers);

            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.AllCultures).Where(c => c.Name.Length > 0).OrderBy(c => c.Name).ToArray();
            comboBoxSource = Add(pairs, new ComboBox { Name = "comboBoxSource", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name" }, 8, 8, 120);
            comboBoxTarget = Add(pairs, new ComboBox { Name = "comboBoxTarget", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name" }, 136, 8, 120);
            comboBoxSource.Items.AddRange(cultures);
            comboBoxTarget.Items.AddRange(cultures);
            buttonAddLanguagePair = AddButton(pairs, "buttonAddLanguagePair", "Add", 264, 7, OnAddLanguagePair, 70);
            buttonRemoveLanguagePair = AddButton(pairs, "buttonRemoveLanguagePair", "Remove", 340, 7, OnRemoveLanguagePair, 70);
            listBoxLanguagePairs = Add(pairs, new ListBox { Name = "listBoxLanguagePairs" }, 8, 40, 250, 130);
            listBoxLanguagePairs.SelectedIndexChanged += (s, e) => SelectLanguagePair();
            checkBoxAllowBaseChecking = Add(pairs, new CheckBox { Name = "checkBoxAllowBaseChecking", Text = "Use for sub-languages" }, 268, 40, 200);
            checkBoxAllowBaseChecking.CheckedChanged += (s, e) => { if (_Pair != null) _Pair.AllowLanguageBaseChecking = checkBoxAllowBaseChecking.Checked; };

            listViewTMs = Add(pairs, new ListView { Name = "listViewTMs", View = View.Details, CheckBoxes = true, FullRowSelect = true, HideSelection = false, MultiSelect = false }, 8, 178, 600, 120);
            listViewTMs.Columns.Add("Name", 150);
            listViewTMs.Columns.Add("Type", 60);
            listViewTMs.Columns.Add("Uri", 300);
            listViewTMs.Columns.Add("Update", 60);
            listViewTMs.ItemChecked += (s, e) => { if (e.Item.Tag is ISetupTranslationMemory tm) tm.Enable = e.Item.Checked; };
            listViewTMs.SelectedIndexChanged += (s, e) => SelectTM();
            buttonRemoveTM = AddButton(pairs, "buttonRemoveTM", "Remove", 616, 178, OnRemoveTM);
            buttonMoveUp = AddButton(pairs, "buttonMoveUp", "Up", 616, 208, (s, e) => MoveTM(true));
            buttonMoveDown = AddButton(pairs, "buttonMoveDown", "Down", 616, 238, (s, e) => MoveTM(false));
            checkBoxUpdate = Add(pairs, new CheckBox { Name = "checkBoxUpdate", Text = "Update" }, 616, 268, 100);
            checkBoxUpdate.CheckedChanged += OnUpdateChanged;

            Add(pairs, new Label { Text = "File TM:" }, 8, 309, 60);
            textBoxTMPath = Add(pairs, new TextBox { Name = "textBoxTMPath" }, 70, 306, 330);
            buttonBrowseTM = AddButton(pairs, "buttonBrowseTM", "...", 404, 305, OnBrowseTM, 30);
            buttonAddFileTM = AddButton(pairs, "buttonAddFileTM", "Add file TM", 440, 305, OnAddFileTM, 110);
            Add(pairs, new Label { Text = "Password:" }, 556, 309, 60);
            textBoxTMPassword = Add(pairs, new TextBox { Name = "textBoxTMPassword", UseSystemPasswordChar = true }, 616, 306, 110);
            textBoxTMPassword.TextChanged += OnTMPasswordChanged;
            Add(pairs, new Label { Text = "Server TM:" }, 8, 339, 60);
            comboBoxServers = Add(pairs, new ComboBox { Name = "comboBoxServers", DropDownStyle = ComboBoxStyle.DropDownList }, 70, 336, 160);
            textBoxServerTM = Add(pairs, new TextBox { Name = "textBoxServerTM" }, 236, 336, 164);
            buttonAddServerTM = AddButton(pairs, "buttonAddServerTM", "Add server TM", 440, 335, OnAddServerTM, 110);

            updateSubForm = Add(pairs, new UpdateSubForm { Name = "updateSubForm" }, 8, 368, 720, 140);

            listViewServers = Add(servers, new ListView { Name = "listViewServers", View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false }, 8, 8, 720, 300);
            listViewServers.Columns.Add("Address", 300);
            listViewServers.Columns.Add("Authentication", 120);
            listViewServers.Columns.Add("User", 200);
            Add(servers, new Label { Text = "Address:" }, 8, 323, 90);
            textBoxServerAddress = Add(servers, new TextBox { Name = "textBoxServerAddress" }, 100, 320, 300);
            Add(servers, new Label { Text = "Authentication:" }, 8, 353, 90);
            comboBoxAuthentication = Add(servers, new ComboBox { Name = "comboBoxAuthentication", DropDownStyle = ComboBoxStyle.DropDownList }, 100, 350, 160);
            comboBoxAuthentication.Items.AddRange(Enum.GetValues(typeof(PEServerAuthentication)).Cast<object>().ToArray());
            comboBoxAuthentication.SelectedIndex = 0;
            Add(servers, new Label { Text = "User:" }, 8, 383, 90);
            textBoxUser = Add(servers, new TextBox { Name = "textBoxUser" }, 100, 380, 160);
            Add(servers, new Label { Text = "Password:" }, 8, 413, 90);
            textBoxPassword = Add(servers, new TextBox { Name = "textBoxPassword", UseSystemPasswordChar = true }, 100, 410, 160);
            checkBoxPromptAgain = Add(servers, new CheckBox { Name = "checkBoxPromptAgain", Text = "Ask for the password again" }, 100, 440, 250);
            buttonAddServer = AddButton(servers, "buttonAddServer", "Add server", 420, 319, OnAddServer, 100);
            buttonRemoveServer = AddButton(servers, "buttonRemoveServer", "Remove", 528, 319, OnRemoveServer, 100);

            buttonOK = AddButton(this, "buttonOK", "OK", 580, 565, OnOK, 80);
            buttonCancel = AddButton(this, "buttonCancel", "Cancel", 670, 565, (s, e) => { DialogResult = DialogResult.Cancel; Close(); }, 80);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        private void FillLanguagePairs()
        {
            listBoxLanguagePairs.Items.Clear();
            for (int i = 0; i < _Setup.GetLanguagePairCount(); i++)
                listBoxLanguagePairs.Items.Add(_Setup.GetLanguagePair(i).GetLanguageDirection());
            if (listBoxLanguagePairs.Items.Count > 0)
                listBoxLanguagePairs.SelectedIndex = listBoxLanguagePairs.Items.Count - 1;
            else
                SelectLanguagePair();
        }

        private void FillServers()
        {
            listViewServers.Items.Clear();
            comboBoxServers.Items.Clear();
            foreach (GARLETORServerInfo server in _Servers)
            {
                listViewServers.Items.Add(new ListViewItem(new[] { server.GetUri().ToString(), server.Authentication.ToString(), server.User }) { Tag = server });
                comboBoxServers.Items.Add(server.GetUri().ToString());
            }
            if (comboBoxServers.Items.Count > 0)
                comboBoxServers.SelectedIndex = 0;
        }

        private void SelectLanguagePair()
        {
            if (_Pair != null)
                updateSubForm.GetData();
            _Pair = listBoxLanguagePairs.SelectedItem == null ? null : _Setup.GetLanguagePair((string)listBoxLanguagePairs.SelectedItem);
            checkBoxAllowBaseChecking.Checked = _Pair != null && _Pair.AllowLanguageBaseChecking;
            FillTMs();
        }

        private void FillTMs()
        {
            listViewTMs.Items.Clear();
            if (_Pair == null)
                return;
            for (int i = 0; i < _Pair.GetTranslationMemoryCount(); i++)
            {
                ISetupTranslationMemory tm = _Pair.GetTranslationMemory(i);
                listViewTMs.Items.Add(new ListViewItem(new[] { tm.Name, tm.Type.ToString(), tm.Uri, tm.Update ? "x" : "" }) { Tag = tm, Checked = tm.Enable });
            }
            updateSubForm.SetAdditionalSetup(_Pair.TranslationMemories);
            updateSubForm.SetData(_Pair.Update);
        }

        private ISetupTranslationMemory SelectedTM
        {
            get { return listViewTMs.SelectedItems.Count == 0 ? null : listViewTMs.SelectedItems[0].Tag as ISetupTranslationMemory; }
        }

        private void SelectTM()
        {
            ISetupTranslationMemory tm = SelectedTM;
            checkBoxUpdate.Checked = tm != null && tm.Update;
            textBoxTMPassword.Text = tm != null && tm.TMUser != null ? tm.TMUser.Password ?? string.Empty : string.Empty;
        }

        private void OnAddLanguagePair(object sender, EventArgs e)
        {
            CultureInfo source = comboBoxSource.SelectedItem as CultureInfo;
            CultureInfo target = comboBoxTarget.SelectedItem as CultureInfo;
            if (source == null || target == null)
                return;
            if (_Setup.AddLangaugePair(new SetupLanguagePair(source, target)))
                FillLanguagePairs();
        }

        private void OnRemoveLanguagePair(object sender, EventArgs e)
        {
            if (_Pair == null)
                return;
            _Setup.RemoveLanguagePair(_Pair.GetLanguageDirection());
            _Pair = null;
            FillLanguagePairs();
        }

        private void OnBrowseTM(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = DrameLio.Resources.TSStringTable.STR_OPENTM_DLG_TITTLE;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    textBoxTMPath.Text = dialog.FileName;
            }
        }

        /// <summary>Adds the TM to the language pair with the user fields it defines (none when it cannot be opened).</summary>
        private void AddTM(ISetupTranslationMemory tm, ISDLDrarovexBaseTM access)
        {
            if (_Pair == null || _Pair.IsTranslationMemoryExist(tm.Id))
                return;
            try
            {
                tm.Fields.AddRange(access.GetUserDefinedFields());
            }
            catch (Exception e)
            {
                AddinLogger.Singleton().LogMessage("TMSetupForm.AddTM", e, PExceptionLogger.eLogLevel.error);
            }
            _Pair.AddTranslationMemory(tm);
            FillTMs();
            listViewTMs.Items[listViewTMs.Items.Count - 1].Selected = true;
        }

        /// <summary>A file TM is known by its full path.</summary>
        private void OnAddFileTM(object sender, EventArgs e)
        {
            string path = textBoxTMPath.Text.Trim();
            if (path.Length == 0 || !File.Exists(path))
                return;
            path = Path.GetFullPath(path);
            SetupTranslationMemory tm = new SetupTranslationMemory(path);
            tm.Name = Path.GetFileNameWithoutExtension(path);
            tm.Uri = path;
            tm.Type = TranslationMemoryType.File;
            AddTM(tm, new DrameLio.TMInternals.GARLETORDrarovexFileTM(tm));
        }

        /// <summary>A server TM is known by its path (or id) on the server; its Uri is the server's address with that path.</summary>
        private void OnAddServerTM(object sender, EventArgs e)
        {
            string path = textBoxServerTM.Text.Trim();
            if (comboBoxServers.SelectedIndex < 0 || path.Length == 0)
                return;
            GARLETORServerInfo server = _Servers[comboBoxServers.SelectedIndex];
            SetupTranslationMemory tm = new SetupTranslationMemory(path);
            tm.Name = path.Split('/').Last(p => p.Length > 0);
            tm.Uri = new Uri(server.GetUri(), path.TrimStart('/')).ToString();
            tm.Type = TranslationMemoryType.Server;
            AddTM(tm, new DrameLio.TMInternals.GARLETORDrarovexServerTM(tm, server));
        }

        private void OnRemoveTM(object sender, EventArgs e)
        {
            ISetupTranslationMemory tm = SelectedTM;
            if (_Pair == null || tm == null)
                return;
            _Pair.TranslationMemories.RemoveTranslationMemory(tm.Id);
            FillTMs();
        }

        private void MoveTM(bool up)
        {
            if (_Pair == null || listViewTMs.SelectedIndices.Count == 0)
                return;
            int index = listViewTMs.SelectedIndices[0];
            bool moved = up ? _Pair.TranslationMemories.MoveUpTranslationMemory(index) : _Pair.TranslationMemories.MoveDownTranslationMemory(index);
            FillTMs();
            if (moved)
                listViewTMs.Items[up ? index - 1 : index + 1].Selected = true;
        }

        private void OnUpdateChanged(object sender, EventArgs e)
        {
            ISetupTranslationMemory tm = SelectedTM;
            if (tm == null || tm.Update == checkBoxUpdate.Checked)
                return;
            tm.Update = checkBoxUpdate.Checked;
            listViewTMs.SelectedItems[0].SubItems[3].Text = tm.Update ? "x" : "";
            updateSubForm.SetData(_Pair.Update);
        }

        private void OnTMPasswordChanged(object sender, EventArgs e)
        {
            ISetupTranslationMemory tm = SelectedTM;
            if (tm == null || tm.TMUser == null)
                return;
            tm.TMUser.Password = textBoxTMPassword.Text;
            tm.TMUser.RememberPassword = textBoxTMPassword.Text.Length > 0;
        }

        private void OnAddServer(object sender, EventArgs e)
        {
            if (textBoxServerAddress.Text.Trim().Length == 0)
                return;
            GARLETORServerInfo server = new GARLETORServerInfo();
            server.Address = textBoxServerAddress.Text.Trim();
            server.Authentication = (PEServerAuthentication)comboBoxAuthentication.SelectedItem;
            server.User = textBoxUser.Text;
            server.Password = textBoxPassword.Text;
            server.PromptAgain = checkBoxPromptAgain.Checked;
            _Servers.Add(server);
            FillServers();
        }

        private void OnRemoveServer(object sender, EventArgs e)
        {
            if (listViewServers.SelectedItems.Count == 0)
                return;
            _Servers.Remove((GARLETORServerInfo)listViewServers.SelectedItems[0].Tag);
            FillServers();
        }

        /// <summary>Saves the settings and the servers and has the add-in use them.</summary>
        private void OnOK(object sender, EventArgs e)
        {
            if (_Pair != null)
                updateSubForm.GetData();
            _Setup.Save(_SettingsFile);
            GlobalAddinSetup.Singleton.Load(_SettingsFile);
            GlobalTMServerList.Singleton.Clear();
            foreach (GARLETORServerInfo server in _Servers)
                GlobalTMServerList.Singleton.Add(server);
            GlobalTMServerList.Singleton.SaveServers();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
