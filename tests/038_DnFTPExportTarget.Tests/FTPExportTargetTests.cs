using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Pass.AddIn.Core;
using PassHost;
using Xunit;

namespace DnFTPExportTarget.Tests
{
    /// <summary>
    /// Runs against the servers servers.sh starts on 127.0.0.1: FTP on 21 and 2121, SFTP on 2222, SMTP on 2525 (maildir
    /// /tmp/pass038-mail), user pass038. Dialogs are driven from Application.Idle, as a user would.
    /// </summary>
    public class FTPExportTargetTests : IDisposable
    {
        const string User = "pass038", Password = "pass038pw", ServerFolder = "/home/pass038/upload";
        const string Format = "PASSOLO translation bundle";
        static readonly Host Host = LoadHost();
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        readonly string _name = "b" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".xlf";

        static Host LoadHost()
        {
            Host host = new Host();
            host.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin"));
            return host;
        }

        public FTPExportTargetTests()
        {
            AddIn.PAIAddIn.DataFolder = Directory.CreateDirectory(Path.Combine(_dir, "data")).FullName;
            Host.AppTools.ProjectFolder = null;
        }

        LoadedAddIn AddIn => Host.Find("DnFTPExportTarget");
        LoadedAddIn Parser => Host.Find("DnMetroXliffParser");

        // ---- helpers

        readonly List<EventHandler> _drivers = new List<EventHandler>();

        public void Dispose()
        {
            foreach (EventHandler handler in _drivers)
                Application.Idle -= handler;
        }

        /// <summary>Runs the action on the first shown form of the type (by name: the add-in is loaded from bin/).</summary>
        void When(string formType, Action<Form> action)
        {
            When(f => f.GetType().Name == formType, action);
        }

        void When(Func<Form, bool> match, Action<Form> action)
        {
            EventHandler handler = null;
            handler = (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => match(f) && f.Visible);
                if (form == null)
                    return;
                Application.Idle -= handler;
                action(form);
            };
            Application.Idle += handler;
            _drivers.Add(handler);
        }

        static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control child in Controls(control))
                    yield return child;
            }
        }

        /// <summary>Picks the file in the open-file dialog: its file name box and its Open button.</summary>
        void WhenFileDialog(string path)
        {
            When(f => Controls(f).Any(c => c is Button && c.Text.Replace("&", "") == "Open"), f =>
            {
                Controls(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)Controls(f).First(c => c is Button && c.Text.Replace("&", "") == "Open")).PerformClick();
            });
        }

        /// <summary>Starts the transfer form's run; a run that ends with errors leaves the form open, and is closed.</summary>
        void WhenTransferStart()
        {
            When("FileTransferForm", f => f.AcceptButton.PerformClick());
            When(f => f.GetType().Name == "FileTransferForm" && Field<Button>(f, "_btnClose").Text == "Close",
                f => Field<Button>(f, "_btnClose").PerformClick());
        }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        static void Call(object o, string method)
        {
            o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, new object[] { o, EventArgs.Empty });
        }

        static FTPConnection Connection(string name, FTPType type, string password = Password)
        {
            FTPConnection connection = new FTPConnection { Name = name, Type = type, ExplicitFTPS = type == FTPType.FTPS };
            connection.Login.Address = "127.0.0.1";
            connection.Login.Port = type == FTPType.SFTP ? 2222 : 21;
            connection.Login.User = User;
            connection.Login.Password = password;
            connection.RemoteFolder = type == FTPType.SFTP ? ServerFolder : "upload";
            return connection;
        }

        static string Xml(Action<XmlWriter> write)
        {
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                write(writer);
            return text.ToString();
        }

        /// <summary>Writes the project's users.dat and connections.dat (one user of the connection, German).</summary>
        string Project(FTPConnection connection, int scriptMode = 1)
        {
            string project = Directory.CreateDirectory(Path.Combine(_dir, "project")).FullName;
            File.WriteAllText(Path.Combine(project, "users.dat"), "<quarovio_ftp_users><user><name>anna</name><e-mail>anna@example.org</e-mail>"
                + "<connection>" + connection.Name + "</connection><language>1031</language><startupscriptmode>" + scriptMode
                + "</startupscriptmode></user></quarovio_ftp_users>");
            File.WriteAllText(Path.Combine(project, "connections.dat"),
                "<quarovio_ftp_connections>" + Xml(connection.WriteData) + "</quarovio_ftp_connections>");
            return project;
        }

        string Source()
        {
            string path = Path.Combine(_dir, _name);
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<xliff version=\"1.2\" xmlns=\"urn:oasis:names:tc:xliff:document:1.2\">"
                + "<file datatype=\"xml\" source-language=\"en-US\" target-language=\"de-DE\" original=\"App.resw\" tool-id=\"MAT\">"
                + "<header><tool tool-id=\"MAT\" tool-company=\"Microsoft\" tool-name=\"Toolkit\" /></header><body><group id=\"App\"><trans-unit id=\"Hello\" translate=\"yes\"><source>Hello</source></trans-unit></group></body></file></xliff>");
            return path;
        }

        static readonly Dictionary<string, string> German = new Dictionary<string, string> { { "Hello", "Hallo" } };

        uint Export(string project)
        {
            CPAIProject p = Host.OpenProject(project);
            List<CPAIExportTargetFile> files = new List<CPAIExportTargetFile>
                { Host.TargetFile(p, SyncBundleMode.BUNDLE_TO_FTP_UPLOAD, Parser, Source(), 1031, German) };
            WhenTransferStart();
            return Host.ToolHandleExport(AddIn, Format, p, files);
        }

        int Sync(string project, SyncBundleMode mode, out CPAIExportTargetFile file)
        {
            CPAIProject p = Host.OpenProject(project);
            file = Host.TargetFile(p, mode, Parser, Source(), 1031, German);
            return Host.ToolSynchronizeBundle(AddIn, p, new List<CPAIExportTargetFile> { file }, true);
        }

        // ---- jobs

        [Fact]
        public void Setup_SavesUsersConnectionsAndOptions_ReadBackWithTheSmtpPassword()
        {
            When("FormSetup", form =>
            {
                object connections = Field<object>(form, "pageConnections");
                Call(connections, "btnNew_Click");
                Field<TextBox>(connections, "txtName").Text = "local";
                Field<TextBox>(connections, "txtAddress").Text = "127.0.0.1";
                Field<TextBox>(connections, "txtUser").Text = User;
                Field<TextBox>(connections, "txtPassword").Text = Password;
                object users = Field<object>(form, "pageUsers");
                Call(users, "btnNew_Click");
                users.GetType().GetMethod("FillConnectionCombo", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(users, null);
                Field<ComboBox>(users, "cmbConnections").SelectedIndex = 1;
                object options = Field<object>(form, "pageEMailOptions");
                Field<TextBox>(options, "txtFrom").Text = "pm@example.org";
                Field<RadioButton>(options, "radioSMTP").Checked = true;
                Field<TextBox>(options, "txtSMTPPassword").Text = "smtp secret";
                ((Form)form).AcceptButton.PerformClick();
            });
            Assert.Equal(0, Host.Setup(AddIn));

            string data = AddIn.PAIAddIn.DataFolder;
            Assert.Contains("<name>local</name>", File.ReadAllText(Path.Combine(data, "connections.dat")));
            Assert.DoesNotContain(Password, File.ReadAllText(Path.Combine(data, "connections.dat")));
            Assert.Contains("<connection>local</connection>", File.ReadAllText(Path.Combine(data, "users.dat")));
            Assert.DoesNotContain("smtp secret", File.ReadAllText(Path.Combine(data, "options.dat")));

            string password = null, connection = null;
            When("FormSetup", form =>
            {
                Layout.Check(form);
                password = Field<TextBox>(Field<object>(form, "pageEMailOptions"), "txtSMTPPassword").Text;
                connection = Field<TextBox>(Field<object>(form, "pageConnections"), "txtPassword").Text;
                Field<Button>(form, "btnCancel").PerformClick();
            });
            Assert.Equal(0, Host.Setup(AddIn));
            Assert.Equal("smtp secret", password);
            Assert.Equal(Password, connection);
        }

        [Fact]
        public void ImportSettings_FromAFile_AddsItsUsers()
        {
            string file = Path.Combine(_dir, "exported.dat");
            File.WriteAllText(file, "<quarovio_ftp_users><user><name>bert</name><e-mail>bert@example.org</e-mail><connection>c</connection>"
                + "<startupscriptmode>2</startupscriptmode></user></quarovio_ftp_users>");
            When("FormImportSettings", form =>
            {
                Field<RadioButton[]>(form, "_options")[1].Checked = true;
                form.AcceptButton.PerformClick();
            });
            WhenFileDialog(file);
            When("FormSetup", form =>
            {
                Call(Field<object>(form, "pageUsers"), "btnImport_Click");
                Field<TextBox>(Field<object>(form, "pageEMailOptions"), "txtFrom").Text = "pm@example.org";
                form.AcceptButton.PerformClick();
            });

            Assert.Equal(0, Host.Setup(AddIn));

            string users = File.ReadAllText(Path.Combine(AddIn.PAIAddIn.DataFolder, "users.dat"));
            Assert.Contains("<name>bert</name>", users);
            Assert.Contains("<startupscriptmode>2</startupscriptmode>", users);
        }

        [Fact]
        public void Setup_InAProjectWithoutSettings_ImportsTheLocalOnesIntoTheProject()
        {
            string data = AddIn.PAIAddIn.DataFolder;
            File.WriteAllText(Path.Combine(data, "connections.dat"),
                "<quarovio_ftp_connections>" + Xml(Connection("local-ftp", FTPType.FTP).WriteData) + "</quarovio_ftp_connections>");
            string project = Directory.CreateDirectory(Path.Combine(_dir, "project")).FullName;
            Host.OpenProject(project);
            When(f => Controls(f).Any(c => c is Button && c.Text.Replace("&", "") == "Yes"),
                f => ((Button)Controls(f).First(c => c is Button && c.Text.Replace("&", "") == "Yes")).PerformClick());
            When("FormImportSettings", form =>
            {
                Field<RadioButton[]>(form, "_options")[0].Checked = true;
                form.AcceptButton.PerformClick();
            });
            string connection = null;
            When("FormSetup", form =>
            {
                connection = Field<ListBox>(Field<object>(form, "pageConnections"), "lstConnections").Items.Cast<object>().Single().ToString();
                Field<TextBox>(Field<object>(form, "pageEMailOptions"), "txtFrom").Text = "pm@example.org";
                form.AcceptButton.PerformClick();
            });

            Assert.Equal(0, Host.Setup(AddIn));

            Assert.Equal("local-ftp", connection);
            Assert.Contains("<name>local-ftp</name>", File.ReadAllText(Path.Combine(project, "connections.dat")));
            Assert.True(File.Exists(Path.Combine(project, "users.dat")));
        }

        /// <summary>Logs in with a copy of the connection made in the add-in from the connection's saved data.</summary>
        bool TestConnection(FTPConnection c)
        {
            Assembly assembly = AddIn.Component.GetType().Assembly;
            Type connectionType = assembly.GetType("DnFTPExportTarget.FTPConnection");
            object copy = Activator.CreateInstance(connectionType);
            using (XmlReader reader = XmlReader.Create(new StringReader(Xml(c.WriteData))))
                connectionType.GetMethod("ReadData").Invoke(copy, new object[] { reader });
            return (bool)assembly.GetType("DnFTPExportTarget.PageConnections")
                .GetMethod("TestConnection", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { copy });
        }

        [Fact]
        public void ConnectionTest_LogsInToFtpFtpsAndSftp_AndFailsOnAWrongPassword()
        {
            Assert.True(TestConnection(Connection("ftp", FTPType.FTP)));
            Assert.True(TestConnection(Connection("ftps", FTPType.FTPS)));
            Assert.True(TestConnection(Connection("sftp", FTPType.SFTP)));
            Assert.False(TestConnection(Connection("ftp", FTPType.FTP, "wrong")));
            Assert.False(TestConnection(Connection("sftp", FTPType.SFTP, "wrong")));
        }

        [Fact]
        public void ConnectionTest_UsesTheConnectionsPort()
        {
            FTPConnection connection = Connection("ftp-2121", FTPType.FTP);
            connection.Login.Port = 2121;
            Assert.True(TestConnection(connection));
            connection.Login.Port = 2122;
            Assert.False(TestConnection(connection));
        }

        [Fact]
        public void ConnectionTest_LogsInToSftpWithAPrivateKey()
        {
            string key = Path.Combine(_dir, "key");
            System.Diagnostics.Process.Start("ssh-keygen", "-q -t ed25519 -N \"\" -f " + key).WaitForExit();
            Directory.CreateDirectory("/home/pass038/.ssh");
            File.AppendAllText("/home/pass038/.ssh/authorized_keys", File.ReadAllText(key + ".pub"));
            FTPConnection connection = Connection("sftp-key", FTPType.SFTP, "");
            connection.Login.enPassword = false;
            connection.Login.enPrivateKey = true;
            connection.Login.PrivateKey = File.ReadAllText(key);

            Assert.True(TestConnection(connection));
            connection.Login.PrivateKey = "not a key";
            Assert.False(TestConnection(connection));
        }

        [Fact]
        public void Export_UploadsTheTargetFileOverFtp_AndWritesTheScriptIntoTheProject()
        {
            string project = Project(Connection("local-ftp", FTPType.FTP));

            Assert.Equal(0u, Export(project));

            string uploaded = Path.Combine(ServerFolder, _name);
            Assert.Contains("Hallo", File.ReadAllText(uploaded));
            Assert.Equal(File.ReadAllText(Path.Combine(project, "de-DE", _name)), File.ReadAllText(uploaded));
            Assert.False(File.Exists(uploaded + ".part"));
            string script = File.ReadAllText(Path.Combine(project, Path.GetFileNameWithoutExtension(_name) + ".script.txt"));
            Assert.Contains("Download\tanna:" + _name, script);
            Assert.Contains("<name>local-ftp</name>", script);
        }

        [Fact]
        public void Export_OverFtpsWithSendEMail_MailsTheScriptOverSmtp()
        {
            File.WriteAllText(Path.Combine(AddIn.PAIAddIn.DataFolder, "options.dat"), "<quarovio_ftp_options><EMailFrom>pm@example.org</EMailFrom>"
                + "<EMailMode>0</EMailMode><SMTPHost>127.0.0.1</SMTPHost><SMTPPort>2525</SMTPPort></quarovio_ftp_options>");
            string project = Project(Connection("local-ftps", FTPType.FTPS), 2);

            Assert.Equal(0u, Export(project));

            string script = Path.GetFileNameWithoutExtension(_name) + ".script.txt";
            string mail = Directory.GetFiles("/tmp/pass038-mail/new").Select(File.ReadAllText).FirstOrDefault(m => m.Contains(script));
            Assert.NotNull(mail);
            Assert.Contains("To: anna@example.org", mail);
            Assert.Contains("Hello anna", mail);
            Assert.False(File.Exists(Path.Combine(project, script)));
            Assert.Equal(File.ReadAllText(Path.Combine(project, "de-DE", _name)), File.ReadAllText(Path.Combine(ServerFolder, _name)));
        }

        [Fact]
        public void Synchronize_DownloadsAndUploadsOverSftp()
        {
            string project = Project(Connection("local-sftp", FTPType.SFTP));
            File.WriteAllText(Path.Combine(ServerFolder, _name), "translated");

            CPAIExportTargetFile file;
            Assert.Equal(0, Sync(project, SyncBundleMode.CONNECTION_TO_BUNDLE_DOWNLOAD, out file));
            Assert.Equal("translated", File.ReadAllText(file.Path));

            File.Delete(Path.Combine(ServerFolder, _name));
            Assert.Equal(0, Sync(project, SyncBundleMode.BUNDLE_TO_CONNECTION_UPLOAD, out file));
            Assert.Equal(File.ReadAllText(file.Path), File.ReadAllText(Path.Combine(ServerFolder, _name)));
        }

        [Fact]
        public void Synchronize_FailsWhenTheServerRefusesTheLogin()
        {
            string project = Project(Connection("local-ftp", FTPType.FTP, "wrong"));
            int before = Host.AppTools.Log.Count;

            CPAIExportTargetFile file;
            Assert.Equal(unchecked((int)0x80040064), Sync(project, SyncBundleMode.FTP_TO_BUNDLE_DOWNLOAD, out file));
            Assert.Contains(Host.AppTools.Log.Skip(before), l => l.Key == ATLogType.Error && l.Value.Contains("Connect failed"));
            Assert.False(File.Exists(file.Path));
        }

        [Fact]
        public void MacroMessages_ImportTheConnection_AndFetchTheBundle()
        {
            File.WriteAllText(Path.Combine(ServerFolder, _name), "bundle");
            string target = Path.Combine(_dir, "fetched", _name);
            WhenTransferStart();

            // One run of the macro command plays the mailed start script: the connection, then the download.
            Assert.Equal(0, Program.Run(Host, new[] { "macro", "DnFTPExportTarget", "Connection", Xml(Connection("mailed", FTPType.FTP).WriteData), "Download", "anna:" + target }));

            Assert.Equal("bundle", File.ReadAllText(target));
            Assert.Contains("<name>mailed</name>", File.ReadAllText(target + ".connections.dat"));
            Tuple<string, int, string> message = Host.AppTools.InternalMessages.Last();
            Assert.Equal("InitSyncBundle", message.Item1);
            Assert.Equal(new[] { target, "FTPExportTarget", "anna", "ConnectionsDataFile", target + ".connections.dat" }, message.Item3.Split('\n'));
        }

        [Fact]
        public void DownloadMessage_WithoutAColon_IsRefused()
        {
            Assert.Equal(1, Host.MacroMessage(AddIn, "Download", 0, "anna"));
            Assert.Equal(1, Host.MacroMessage(AddIn, "Connection", 0, "<connection><name>broken"));
        }
    }
}
