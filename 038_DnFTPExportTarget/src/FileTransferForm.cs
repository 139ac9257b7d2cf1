using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Pass.AddIn.Core;
using DnFTPExportTarget.Properties;

namespace DnFTPExportTarget
{
    /// <summary>
    /// Sends and fetches the export files one after another, each over the connection of its user
    /// (bundle rows) or its own connection (project rows; an imported bundle uses the connection of
    /// the last "Connection" macro message). Settings come from the project's data folder, else the
    /// add-in's. Silent runs start at once and close with Cancel on errors; otherwise Start begins the
    /// run and the form stays open on errors. A run without errors closes with OK, an aborted one
    /// with Abort. Uploaded bundles get a startup script for their user, sent by ScriptsToSend.
    /// </summary>
    public class FileTransferForm : PassLib.PlForm
    {
        readonly CPAIProject _project;
        readonly bool _silent;
        readonly FTPUsers _users = new FTPUsers();
        readonly FTPConnections _connections = new FTPConnections();
        readonly FTPOptions _options = new FTPOptions();
        readonly ScriptsToSend _scripts = new ScriptsToSend();
        readonly UploadListView _list = new UploadListView();
        readonly Button _btnStart = new Button();
        readonly Button _btnClose = new Button();
        readonly Queue<UploadListViewItem> _queue = new Queue<UploadListViewItem>();
        UploadListViewItem _current;
        FtpClientTask _task;
        IFtp _ftp;
        FTPConnection _ftpConnection;
        bool _running, _errors, _aborted, _update;

        public FileTransferForm(CPAIProject project, List<CPAIExportTargetFile> files, bool bSilent)
        {
            _project = project;
            _silent = bSilent;
            InitializeComponent();

            string folder = AddInComponent.AppTools.GetTempProjectFolder() ?? AddInComponent.AddIn.GetDataFolder();
            try
            {
                _users.Load(folder + "\\users.dat", true);
                _connections.Load(folder + "\\connections.dat", true);
                foreach (CPAIExportTargetFile file in files)
                {
                    // A fetched bundle keeps the connection it came from in a file beside it.
                    _connections.Load(file.Path + ".connections.dat", false);
                }
                _options.Load();
            }
            catch (XmlException ex)
            {
                AddInComponent.AppTools.WriteLog(ex.Message, ATLogType.Error);
            }

            bool upload = false;
            foreach (CPAIExportTargetFile file in files)
            {
                UploadListViewItem item = _list.AddUploadItem(file);
                item.Text = Path.GetFileName(file.Path);
                upload |= item.IsUpload;
                _update |= item.IsUpload && !string.IsNullOrEmpty(file.ExportInfo);
            }
            _list.SetUsersAndConnections(_users, _connections);
            Text = upload ? Resources.strFileTransferCaptionExport : Resources.strFileTransferCaptionImport;
        }

        private void InitializeComponent()
        {
            ClientSize = new System.Drawing.Size(640, 300);
            MinimizeBox = ShowInTaskbar = false;
            _list.View = View.Details;
            _list.OwnerDraw = true;
            _list.FullRowSelect = true;
            _list.SetBounds(8, 8, 624, 250);
            _list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            foreach (string column in new[] { "File", "Direction", "User", "Connection", "Status", "Error" })
                _list.Columns.Add(column, column == "Error" ? 180 : 88);
            _btnStart.Text = "Start";
            _btnStart.SetBounds(472, 266, 75, 24);
            _btnStart.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _btnStart.Click += (s, e) => StartTransfer();
            _btnClose.Text = "Cancel";
            _btnClose.SetBounds(556, 266, 75, 24);
            _btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _btnClose.Click += btnClose_Click;
            Controls.AddRange(new Control[] { _list, _btnStart, _btnClose });
            AcceptButton = _btnStart;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (_silent)
                StartTransfer();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            if (!_running)
            {
                DialogResult = DialogResult.Cancel;
                return;
            }
            if (MessageBox.Show(Resources.strPromptAbortFileTransfer, "", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            Abort();
        }

        /// <summary>
        /// Stops the run: the current transfer is cancelled and no further file is started.
        /// </summary>
        internal void Abort()
        {
            _aborted = true;
            _btnClose.Text = Resources.strAborting;
            if (_ftp != null && _ftp.Busy)
                _ftp.Abort();
        }

        private void StartTransfer()
        {
            if (_running)
                return;
            _running = true;
            _btnStart.Enabled = false;
            foreach (object item in _list.Items)
                _queue.Enqueue((UploadListViewItem)item);
            StartNext();
        }

        private FTPConnection GetConnection(UploadListViewItem item)
        {
            if (item.SyncWithProject)
                return item.Connection;
            if (item.SyncWithBundle)
                return item.User == null ? null : _connections.Find(item.User.Connection);
            return AddInComponent.ImportConnection;
        }

        private void StartNext()
        {
            if (_aborted || _queue.Count == 0)
            {
                Finish();
                return;
            }
            _current = _queue.Dequeue();
            CPAIExportTargetFile file = _current.File;
            FTPConnection connection = GetConnection(_current);
            string remote = connection == null ? null : connection.GetRemotePath(Path.GetFileName(file.Path));
            _task = new FtpClientTask(_current.IsUpload ? FTPDirection.Upload : FTPDirection.Download, connection, file.Path, remote);
            if (connection == null)
            {
                Fail(_current.SyncWithBundle && _current.User == null ? Resources.strFileTransferChooseUser
                    : _current.SyncWithProject ? Resources.strFileTransferChooseConnection : Resources.strFileTransferNoConnection);
                return;
            }
            if (_task.Direction == FTPDirection.Upload && !File.Exists(file.Path))
            {
                _task.Status = FTPStatus.FileNotFound;
                _current.UpdateProgress(_task);
                Fail(file.Path);
                return;
            }

            _task.Status = FTPStatus.Connecting;
            _current.UpdateProgress(_task);
            if (_ftp == null || _ftpConnection != connection || !_ftp.Connected)
            {
                if (_ftp != null && _ftp.Connected)
                    _ftp.Disconnect();
                _ftpConnection = connection;
                _ftp = connection.CreateFtp(OnProgressChanged, OnUploadCompleted, OnDownloadCompleted);
                if (!_ftp.Connect(connection))
                {
                    _ftp = null;
                    Fail(Resources.strConnectFailed);
                    return;
                }
            }
            if (_task.Direction == FTPDirection.Upload)
            {
                // The file goes up under a temporary name and replaces the old one once complete.
                _ftp.Upload(_task.LocalPath, _task.RemotePath + ".part", new FileInfo(_task.LocalPath).Length);
            }
            else
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(_task.LocalPath));
                Directory.CreateDirectory(folder);
                _ftp.Download(_task.RemotePath, _task.LocalPath);
            }
        }

        private void Fail(string message)
        {
            if (_task.Status != FTPStatus.FileNotFound)
                _task.Status = FTPStatus.Error;
            _task.ErrorMessage = message;
            _current.UpdateProgress(_task);
            AddInComponent.AppTools.WriteLog(Path.GetFileName(_task.LocalPath) + ": " + message, ATLogType.Error);
            _errors = true;
            BeginInvoke(new Action(StartNext));
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<object, ProgressChangedEventArgs>(OnProgressChanged), sender, e);
                return;
            }
            _task.Status = FTPStatus.Active;
            _task.Progress = e.ProgressPercentage;
            _current.UpdateProgress(_task);
        }

        private void OnUploadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            OnCompleted(e, true);
        }

        private void OnDownloadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            OnCompleted(e, false);
        }

        private void OnCompleted(RunWorkerCompletedEventArgs e, bool upload)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<RunWorkerCompletedEventArgs, bool>(OnCompleted), e, upload);
                return;
            }
            if (e.Cancelled)
            {
                _task.Status = FTPStatus.Cancelled;
                _current.UpdateProgress(_task);
                _aborted = true;
                BeginInvoke(new Action(StartNext));
                return;
            }
            if (e.Error != null || !(e.Result is bool) || !(bool)e.Result)
            {
                Fail(e.Error != null ? e.Error.Message : e.Result as string ?? Resources.strUnknownError);
                return;
            }
            if (upload)
            {
                _ftp.DeleteRemoteFile(_task.RemotePath);
                if (!_ftp.RenameFile(_task.RemotePath + ".part", _task.RemotePath))
                {
                    Fail(Resources.strRenameFailed);
                    return;
                }
                if (_current.SyncWithBundle)
                    AddScript(_current.File, _current.User, _task.Connection);
            }
            _task.Status = FTPStatus.OK;
            _task.Progress = 100;
            _current.UpdateProgress(_task);
            BeginInvoke(new Action(StartNext));
        }

        /// <summary>
        /// Writes the startup script that has the user's program fetch the bundle: the macro
        /// messages "Connection" (the connection's data) and "Download" (the user's name and the
        /// bundle's file name), one a line after a TAB.
        /// </summary>
        private void AddScript(CPAIExportTargetFile file, FTPUser user, FTPConnection connection)
        {
            string bundleName = Path.GetFileName(file.Path);
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
                connection.WriteData(writer);
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "FTPExportTarget", user.Name)).FullName;
            string path = Path.Combine(folder, Path.GetFileNameWithoutExtension(file.Path) + ".script.txt");
            File.WriteAllText(path, "Connection\t" + xml + "\nDownload\t" + user.Name + ":" + bundleName + "\n");
            _scripts.AddScript(path, user, bundleName);
        }

        private void Finish()
        {
            _running = false;
            if (_ftp != null && _ftp.Connected)
                _ftp.Disconnect();
            _ftp = null;
            if (_project != null)
                _scripts.Send(_project, _options, _update);
            if (_aborted)
                DialogResult = DialogResult.Abort;
            else if (!_errors)
                DialogResult = DialogResult.OK;
            else if (_silent)
                DialogResult = DialogResult.Cancel;
            else
                _btnClose.Text = Resources.strClose;
        }
    }
}
