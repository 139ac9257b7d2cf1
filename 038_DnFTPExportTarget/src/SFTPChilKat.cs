/*
 * Wraps a Chilkat SFtp session behind IFtp. Connect applies proxy settings, opens the socket,
 * authenticates by password, key or both, and starts the SFTP channel. Uploads and downloads share
 * one BackgroundWorker. It starts a Chilkat async task, polls it once a second to report progress
 * or honour cancellation, and hands a result to the caller's completed callback. Only one transfer
 * can run at a time, and a request made while the worker is busy gets an error at once. Delete and
 * rename run synchronously on the same session, and delete retries once after reconnecting with
 * the saved settings.
 */
using Chilkat;
using System;
using System.ComponentModel;

namespace DnFTPExportTarget
{
    internal class SFTPChilKat : IFtp
    {
        private bool IsConnected;
        private Chilkat.SFtp _sftp { get; set; }
        /// <summary>
        /// The progress callback is wired to the worker once for the object's lifetime. The two
        /// completed callbacks are stored here and attached per transfer by Upload or Download.
        /// Cancellation support must be on for Abort's CancelAsync, and progress reporting must be
        /// on for ReportProgress not to throw.
        /// </summary>
        public SFTPChilKat(Action<object, ProgressChangedEventArgs> progressChanged, System.Action<object, RunWorkerCompletedEventArgs> runWorkerUploadCompleted, System.Action<object, RunWorkerCompletedEventArgs> runWorkerDownloadCompleted)
        {
            _sftp = new Chilkat.SFtp();
            bool unlockedStatus;
            unlockedStatus = _sftp.UnlockComponent("CHILKAT-UNLOCK-CODE-PLACEHOLDER");
            // 21600000 ms is six hours.
            _sftp.IdleTimeoutMs = 21600000;
            bw.WorkerSupportsCancellation = true;
            bw.WorkerReportsProgress = true;
            bw_RunWorkerUploadCompleted = runWorkerUploadCompleted;
            bw_RunWorkerDownloadCompleted = runWorkerDownloadCompleted;
            bw.ProgressChanged += new ProgressChangedEventHandler(progressChanged.Invoke);
        }
        /// <summary>
        /// Every Connect call sets this, so reconnect reuses the most recent settings even if that
        /// attempt failed.
        /// </summary>
        private FTPConnection connectionInfo;//нужно для переподключения в случае обрыва
        public bool Connect(FTPConnection connection)
        {
            connectionInfo = connection;
            // Proxy fields are reset explicitly when no proxy is wanted, so settings from an
            // earlier proxied Connect on this object do not carry over.
            if (connection.ProxyConnection)
            {
                SetProxyConnection(connection);
            }
            else
            {
                SetNoProxyConnection();
            }
            // Each failing step returns false at once, and IsConnected becomes true only after
            // every step has succeeded.
            if (!_sftp.Connect(connection.Login.Address, connection.Login.Port)) return false;

            SshKey puttyKey = new SshKey();
            string options = null;
            if (connection.Login.enPrivateKey)
            {
                puttyKey.Password = connection.Login.PrivateKeyPassword;
                options = connection.Login.PrivateKey;
                if (options == null)
                    return false;

                puttyKey.Password = connection.Login.PrivateKeyPassword;
                // The key text is tried first as a PuTTY key, then as an OpenSSH key, and the
                // method fails only if neither parses.
                if (!puttyKey.FromPuttyPrivateKey(options))
                    if (!puttyKey.FromOpenSshPrivateKey(options))
                        return false;
            }


            // With both flags set, password and key are used together, and with one flag set that
            // method is used alone. With neither set, no authentication call is made before
            // InitializeSftp.
            if ((connection.Login.enPassword) && (connection.Login.enPrivateKey))
            {
                if (!_sftp.AuthenticatePwPk(connection.Login.User, connection.Login.Password, puttyKey)) return false;
            }
            else
            {
                if (connection.Login.enPassword)
                {
                    if (!_sftp.AuthenticatePw(connection.Login.User, connection.Login.Password)) return false;
                }
                else
                {
                    if (connection.Login.enPrivateKey)
                    {
                        if (!_sftp.AuthenticatePk(connection.Login.User, puttyKey)) return false;
                    }
                }
            }

            if (!_sftp.InitializeSftp()) return false;
            IsConnected = true;
            return true;
        }
        private void SetProxyConnection(FTPConnection connection)
        {
            _sftp.HttpProxyDomain = connection.Proxy.Address;
            _sftp.HttpProxyPort = connection.Proxy.Port;
            _sftp.HttpProxyUsername = connection.Proxy.User;
            _sftp.HttpProxyPassword = connection.Proxy.Password;
        }
        private void SetNoProxyConnection()
        {
            _sftp.HttpProxyDomain = null;
            _sftp.HttpProxyPort = 0;
            _sftp.HttpProxyUsername = null;
            _sftp.HttpProxyPassword = null;
        }
        public bool Connected
        {
            get
            {
                return IsConnected;
            }
        }
        /// <summary>
        /// This only signals the worker. The polling loop sees the request within about a second,
        /// cancels the task and sets e.Cancel. It has no effect on DeleteRemoteFile or RenameFile.
        /// </summary>
        public void Abort() { bw.CancelAsync(); }
        public bool Disconnect()
        {
            // Reports success whatever state the session was in.
            _sftp.Disconnect();
            IsConnected = false;
            return true;
        }
        /// <summary>
        /// True from just after a transfer starts until its worker loop ends, and while a delete or
        /// rename call runs.
        /// </summary>
        public bool Busy
        {
            get; private set;
        }
        public void Upload(string localpath, string remotepath, long size)
        {
            if (!bw.IsBusy)
            {
                try
                {
                    // Handlers from any previous transfer are detached first so the shared worker
                    // runs exactly one DoWork handler and one completed callback. The removals
                    // match because each handler wraps the Invoke of the same stored Action.
                    bw.DoWork -= bw_DoWorkDownload;
                    bw.DoWork -= bw_DoWorkUpload;
                    bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bw_RunWorkerDownloadCompleted.Invoke);
                    bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bw_RunWorkerUploadCompleted.Invoke);
                }
                catch { }

                FTPArgument arg = new FTPArgument();
                arg.LocalPath = localpath;
                arg.RemotePath = remotepath;
                // TotalBytes is stored, but progress comes from the task's own PercentDone.
                arg.TotalBytes = size;
                bw.DoWork += bw_DoWorkUpload;
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerUploadCompleted.Invoke);

                bw.RunWorkerAsync(arg);
                // Right after RunWorkerAsync the worker reports busy, so this sets Busy to true.
                Busy = bw.IsBusy;
            }
            else
            {
                // The new request is not queued, and the running transfer continues. The upload
                // callback is invoked asynchronously with a null sender and an error.
                bw_RunWorkerUploadCompleted.BeginInvoke(null, new RunWorkerCompletedEventArgs(false, new Exception("Error!"), false), null, null);
            }
        }
        /// <summary>
        /// Mirrors Upload with the download handler and callback. No size is passed, so TotalBytes
        /// keeps its default.
        /// </summary>
        public void Download(string remotepath, string localpath)
        {
            if (!bw.IsBusy)
            {
                try
                {
                    bw.DoWork -= bw_DoWorkUpload;
                    bw.DoWork -= bw_DoWorkDownload;
                    bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bw_RunWorkerUploadCompleted.Invoke);
                    bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bw_RunWorkerDownloadCompleted.Invoke);
                }
                catch { }

                FTPArgument arg = new FTPArgument();
                arg.LocalPath = localpath;
                arg.RemotePath = remotepath;
                bw.DoWork += bw_DoWorkDownload;
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerDownloadCompleted.Invoke);
                bw.RunWorkerAsync(arg);
                Busy = bw.IsBusy;
            }
            else
            {
                bw_RunWorkerDownloadCompleted.BeginInvoke(null, new RunWorkerCompletedEventArgs(false, new Exception("Error!"), false), null, null);
            }
        }
        private bool reconnect()
        {
            // Returns false when Connect was never called.
            if (connectionInfo != null)
                return Connect(connectionInfo);
            return false;
        }
        public bool DeleteRemoteFile(string remotepath)
        {
            Busy = true;
            var rslt = _sftp.RemoveFile(remotepath);
            // A retry happens only when the failure came with a nonzero DisconnectCode and a fresh
            // Connect succeeds. It is tried once, and its result replaces the first.
            if (!rslt)
                if (_sftp.DisconnectCode != 0)
                    if (reconnect())
                        rslt = _sftp.RemoveFile(remotepath);
            Busy = false;
            return rslt;
        }
        public bool RenameFile(string existingpath, string newpath)
        {
            Busy = true;
            // Unlike DeleteRemoteFile, a failure here is returned without a reconnect attempt.
            var rslt = _sftp.RenameFileOrDir(existingpath, newpath);
            Busy = false;
            return rslt;
        }
        /// <summary>
        /// Uploads and downloads share this one worker, which is what limits the object to one
        /// transfer at a time.
        /// </summary>
        private BackgroundWorker bw = new BackgroundWorker();
        private Action<object, RunWorkerCompletedEventArgs> bw_RunWorkerUploadCompleted;
        private Action<object, RunWorkerCompletedEventArgs> bw_RunWorkerDownloadCompleted;
        // Event handler for the upload worker thread.
        private void bw_DoWorkUpload(object sender,
                                    DoWorkEventArgs e)
        {
            // Get the BackgroundWorker that raised this event.
            BackgroundWorker worker = sender as BackgroundWorker;
            // Busy is set on the worker thread and reset once the transfer fails to start,
            // finishes or is cancelled.
            Busy = true;

            Task task = _sftp.UploadFileByNameAsync(((FTPArgument)e.Argument).RemotePath, ((FTPArgument)e.Argument).LocalPath);

            //  Run the task now.  This does not block and returns immediately.
            bool success = task.Run();
            // When the task cannot start, the result is a plain false rather than error text.
            if (success != true)
            {
                e.Result = false;
                Busy = false;
                return;
            }

            //  Wait for the task to complete.
            while (task.Finished != true)
            {
                //  Check for a cancel
                if (worker.CancellationPending)
                {
                    task.Cancel();
                    e.Cancel = true;
                    break;
                }
                // Report progress to the main thread by
                // calling ReportProgress.
                // Set the argument to the percentage complete.
                worker.ReportProgress(task.PercentDone);
                // Sleep 1 second.
                task.SleepMs(1000);
            }
            Busy = false;
            // e.Result is true only when the task status is 7 and the session has no disconnect
            // code. Otherwise it is LastErrorText, so the completed callback may receive a bool or
            // a string.
            if (task.StatusInt == 7)
            {
                if (_sftp.DisconnectCode == 0)
                    e.Result = true;
                else
                    e.Result = _sftp.LastErrorText;//ошибка соединения     
            }
            else
                e.Result = _sftp.LastErrorText;//ошибка передачи файла     			

        }
        /// <summary>
        /// Follows the upload worker step for step, with DownloadFileByNameAsync taking the remote
        /// path first, as the upload call does.
        /// </summary>
        private void bw_DoWorkDownload(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            Busy = true;
            Task task = _sftp.DownloadFileByNameAsync(((FTPArgument)e.Argument).RemotePath, ((FTPArgument)e.Argument).LocalPath);

            //  Run the task now.  This does not block and returns immediately.
            bool success = task.Run();
            if (success != true)
            {
                e.Result = false;
                Busy = false;
                return;
            }

            //  Wait for the task to complete.
            while (task.Finished != true)
            {
                //  Check for a cancel
                if (worker.CancellationPending)
                {
                    task.Cancel();
                    e.Cancel = true;
                    break;
                }
                // Report progress to the main thread by
                // calling ReportProgress.
                // Set the argument to the percentage complete.
                worker.ReportProgress(task.PercentDone);
                // Sleep 1 second.
                task.SleepMs(1000);
            }
            Busy = false;
            // Same result rule as the upload worker: true, false when the task failed to start, or
            // LastErrorText.
            if (task.StatusInt == 7)
            {
                if (_sftp.DisconnectCode == 0)
                    e.Result = true;
                else
                    e.Result = _sftp.LastErrorText;//ошибка соединения     
            }
            else
                e.Result = _sftp.LastErrorText;//ошибка передачи файла     		
        }
    }
}
