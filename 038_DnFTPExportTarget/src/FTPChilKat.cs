/*
 * Wraps one Chilkat Ftp2 client and one BackgroundWorker behind IFtp. Connect, Disconnect, delete
 * and rename run synchronously on the caller's thread, while uploads and downloads run on the
 * worker. Connect copies the login, proxy and TLS settings from an FTPConnection into the shared
 * client before opening it. Upload and Download each rewire the worker's DoWork and
 * RunWorkerCompleted handlers to their own pair and start it. The worker method starts a Chilkat
 * async task, polls it about once a second for progress and cancellation, and sets e.Result. Busy
 * and the connected flag are plain fields updated around these calls, not queried from the server.
 */
using System;
using System.ComponentModel;
using Chilkat;

namespace DnFTPExportTarget
{
    class FTPChilKat : IFtp
    {        
        /// <summary>
        /// A single client shared by Connect, Disconnect, delete, rename and both worker methods,
        /// so a transfer running on the worker uses the same instance as any call made from the
        /// caller's thread.
        /// </summary>
        Chilkat.Ftp2 _ftp { get; set; }        
        /// <summary>
        /// One worker serves both directions, so at most one transfer runs at a time; its IsBusy is
        /// the gate checked in Upload and Download.
        /// </summary>
        private BackgroundWorker bw = new BackgroundWorker();
        /// <summary>
        /// Holds the result of the last Connect and is cleared by Disconnect; nothing else updates
        /// it.
        /// </summary>
        private bool IsConnected = false;
        /// <summary>
        /// Stored so the same delegate can be attached before an upload and detached again before
        /// the next transfer.
        /// </summary>
        private Action<object, RunWorkerCompletedEventArgs> bw_RunWorkerUploadCompleted = null;
        private Action<object, RunWorkerCompletedEventArgs> bw_RunWorkerDownloadCompleted = null;

        #region Ctors

        /// <summary>
        /// The progress callback is attached once here and serves both directions; the two
        /// completion callbacks are only stored, and each is attached per transfer.
        /// </summary>
        public FTPChilKat(
            Action<object, ProgressChangedEventArgs> progressChanged,
            Action<object, RunWorkerCompletedEventArgs> runWorkerUploadCompleted,
            Action<object, RunWorkerCompletedEventArgs> runWorkerDownloadCompleted)
        {
            _ftp = new Chilkat.Ftp2();
            
            bool success = _ftp.UnlockComponent("CHILKAT_UNLOCK_CODE");

            //Set some properties to tell what kind of FTP connection we want.
            _ftp.AutoFeat = true;
            _ftp.AutoSetUseEpsv = true;

            // Needed for Abort, because BackgroundWorker.CancelAsync throws
            // InvalidOperationException when cancellation support is off; the same holds for
            // ReportProgress and the flag below.
            bw.WorkerSupportsCancellation = true;
            //for displaying up- and download progress
            bw.WorkerReportsProgress = true;

            bw_RunWorkerUploadCompleted = runWorkerUploadCompleted;
            bw_RunWorkerDownloadCompleted = runWorkerDownloadCompleted;


            bw.ProgressChanged += new ProgressChangedEventHandler(progressChanged);         
        }        

        #endregion

        #region Implementation of IFTP

        public bool Connect(FTPConnection connection)
        {
            // Proxy fields are written on every call, either from the connection or reset, so a
            // proxy from an earlier Connect on this instance does not carry over.
            if (connection.ProxyConnection)
            {
                SetProxyConnection(connection);
            }
            else
            {
                SetNoProxyConnection(); 
            }

            // When ExplicitFTPS is false these three properties are left untouched, so values from
            // an earlier call on the same instance remain.
            if (connection.ExplicitFTPS)
            {
                _ftp.AuthTls = false;
                _ftp.AuthSsl = true;
                _ftp.Ssl = true;
            }

            _ftp.Hostname = connection.Login.Address;
            _ftp.Port = connection.Login.Port;

            // Anonymous connections send empty strings for both user and password instead of the
            // stored credentials.
            if (!connection.AnonymousConnection)
            {
                _ftp.Username = connection.Login.User;
                _ftp.Password = connection.Login.Password;
            }
            else
            {
                _ftp.Username = string.Empty;
                _ftp.Password = string.Empty;
            }

            // Blocking call; its boolean becomes both the return value and the Connected state.
            IsConnected = _ftp.Connect();
            return IsConnected;
        }

        private void SetProxyConnection(FTPConnection connection)
        {
            _ftp.HttpProxyDomain = connection.Proxy.Address;
            _ftp.HttpProxyPort = connection.Proxy.Port;
            _ftp.HttpProxyUsername = connection.Proxy.User;
            _ftp.HttpProxyPassword = connection.Proxy.Password;
        }

        private void SetNoProxyConnection()
        {
            _ftp.HttpProxyDomain = null;
            _ftp.HttpProxyPort = 0;
            _ftp.HttpProxyUsername = null;
            _ftp.HttpProxyPassword = null;
        }

        public bool Connected
        {
            get
            {
                return IsConnected;
            }
        }       
        /// <summary>
        /// Only sets CancellationPending; the running worker method notices it on its next poll,
        /// about a second later at most, and then sets AbortCurrent on the client.
        /// </summary>
        public void Abort()
        {
            bw.CancelAsync();
        }
        /// <summary>
        /// Busy brackets the blocking call, and IsConnected is cleared whatever Disconnect returns.
        /// </summary>
        public bool Disconnect()
        {
            Busy = true;
            bool ret = _ftp.Disconnect();
            Busy = false;
            IsConnected = false;
            return ret;
        }

        public bool Busy { get; private set; }
        /// <summary>
        /// Returns at once; the outcome arrives through the upload-completed callback, whose Result
        /// is true only after a task status of 7.
        /// </summary>
        public void Upload(string localpath, string remotepath, long size)
        {
            if (!bw.IsBusy)
            {
                try
                {
                    // Detaches every handler either direction may have left attached, so exactly
                    // one DoWork and one completion handler run; otherwise the handlers of a
                    // previous Download would also fire for this upload.
                    bw.DoWork -= new DoWorkEventHandler(bw_DoWorkDownload);
                    bw.DoWork -= new DoWorkEventHandler(bw_DoWorkUpload);
                    bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bw_RunWorkerUploadCompleted);
                    bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bw_RunWorkerDownloadCompleted);
                }
                catch { }

                FTPArgument arg = new FTPArgument();
                arg.LocalPath = localpath;
                arg.RemotePath = remotepath;
                arg.TotalBytes = size;

                bw.DoWork += new DoWorkEventHandler(bw_DoWorkUpload);
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerUploadCompleted);
               
                //erst  dann
                bw.RunWorkerAsync(arg);

                // True once RunWorkerAsync has started; the worker method sets it back to false
                // when it ends.
                Busy = bw.IsBusy;
            }
            else            
            {
                // While a transfer runs, a second one is refused: the upload callback is invoked
                // asynchronously with sender null, an error built from the strError resource and
                // Cancelled false.
                bw_RunWorkerUploadCompleted.BeginInvoke(
                    null,
                    new RunWorkerCompletedEventArgs(false, new Exception(Properties.Resources.strError), false),
                    null,
                    null);               
            }
        }
        /// <summary>
        /// Mirrors Upload, but with the download handler pair and the download-completed callback.
        /// </summary>
        public void Download(string remotepath, string localpath)
        {
            if (!bw.IsBusy)
            {
                try
                {
                    bw.DoWork -= new DoWorkEventHandler(bw_DoWorkUpload);
                    bw.DoWork -= new DoWorkEventHandler(bw_DoWorkDownload);
                    bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bw_RunWorkerUploadCompleted);
                    bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(bw_RunWorkerDownloadCompleted);
                }
                catch { }

                FTPArgument arg = new FTPArgument();
                arg.LocalPath = localpath;
                arg.RemotePath = remotepath;

                // DoWork has to be attached before RunWorkerAsync, because the worker raises it as
                // soon as it starts.
                bw.DoWork += new DoWorkEventHandler(bw_DoWorkDownload);

                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerDownloadCompleted);

                //erst  dann
                bw.RunWorkerAsync(arg);

                Busy = bw.IsBusy;
            }
            else
            {
                bw_RunWorkerDownloadCompleted.BeginInvoke(
                    null,
                    new RunWorkerCompletedEventArgs(false, new Exception(Properties.Resources.strError), false),
                    null,
                    null);               
            }
        }
        /// <summary>
        /// Synchronous, with Busy true only for the duration of the call.
        /// </summary>
        public bool DeleteRemoteFile(string remotepath)
        {
            Busy = true;
            bool ft = _ftp.DeleteRemoteFile(remotepath);
            Busy = false;
            return ft;
        }
        public bool RenameFile(string existingpath, string newpath)
        {
            Busy = true;
            bool ft =_ftp.RenameRemoteFile(existingpath, newpath);
            Busy = false;
            return ft;
        }      
        #region asynchon hochladen
        private void bw_DoWorkUpload(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Creates the Chilkat task without starting it; LastMethodSuccess below reports
            // whether creating it worked.
            Task tsk = _ftp.PutFileAsync(((FTPArgument)e.Argument).LocalPath, ((FTPArgument)e.Argument).RemotePath);          
           
            // Default outcome; every early return and the cancel path leave it false.
            e.Result = false;

            if (!_ftp.LastMethodSuccess)
            {
                //gab einen Fehler
                Busy = false;
                return;
            }           

            // Start the background task.
            // It runs on a background worker thread managed by the Task object.
            if (!tsk.Run())
            {
                //gab einen Fehler
                Busy = false;
                return;
            }

            // Starts at -1 so the first poll always reports, even at 0%. Example: polled values 0,
            // 0, 15, 40, 40 produce the reports 0, 15 and 40.
            int percentDone = -1;
            // Do something while the task is running in the background...
            while (!tsk.Finished)
            {
                if (worker.CancellationPending)
                {
                    //Abortcurrent unter Umständen client.Close() nötig da Chilkat nicht Thread safe
                    _ftp.AbortCurrent = true;         
                    // With e.Cancel set, the completion callback sees Cancelled true, and reading
                    // its Result then throws InvalidOperationException; the loop exits without
                    // waiting for the task to finish.
                    e.Cancel = true;

                    break;
                }
                else
                { 
                    if (tsk.PercentDone != percentDone)
                    { 
                        //progress verlauf(neuer wert check) weil sonst freezing gui
                        // und das nervige flackern und springende Laufbalken                       
                        percentDone = tsk.PercentDone;
                        worker.ReportProgress(percentDone);
                    }
                    // A 1000 ms poll interval limits both progress updates and the response to
                    // cancellation to about once a second.
                    tsk.SleepMs(1000);
                }
            }

            // Reached after normal completion and after a cancel break alike, so the status check
            // below runs in both cases.
            Busy = false;
            
            // Check Task.StatusCode to determine if the background task succeeded.
            //nicht canceled
            if (tsk.StatusInt == 7)
            {
                // Only StatusInt 7 sets true; any other status leaves the false set earlier.
                e.Result = true;
            }
        }

        #endregion

        #region asynchon downloaden
        /// <summary>
        /// Same flow as the upload worker, except that GetFileAsync takes the remote path first and
        /// the local path second.
        /// </summary>
        private void bw_DoWorkDownload(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;                               
            Task tsk = _ftp.GetFileAsync(
                ((FTPArgument)e.Argument).RemotePath,
                ((FTPArgument)e.Argument).LocalPath);          

            e.Result = false;

            if (!_ftp.LastMethodSuccess)
            {
                //gab einen Fehler
                Busy = false;
                return;
            }

            // Start the background task.
            // It runs on a background worker thread managed by the Task object.
            if (!tsk.Run())
            {
                //gab einen Fehler
                Busy = false;
                return;
            }

            int percentDone = -1;
            // Do something while the task is running in the background...
            while (!tsk.Finished)
            {
                if (worker.CancellationPending)
                {
                    //Abortcurrent unter Umständen client.Close() nötig da Chilkat nicht Thread safe
                    _ftp.AbortCurrent = true;
                    e.Cancel = true;

                    break;
                }
                else
                {
                    if (tsk.PercentDone != percentDone)
                    {
                        percentDone = tsk.PercentDone;
                        worker.ReportProgress(percentDone);
                    }

                    tsk.SleepMs(1000);
                }                
            }

            Busy = false;

            // Check Task.StatusCode to determine if the background task succeeded.
            //nicht canceled
            if (tsk.StatusInt == 7)
            {
                e.Result = true;
            }
        }  
        #endregion
     
        #endregion
    }    
}
