/*
 * Runs a queue of FTP uploads and downloads on one background thread through FtpWebRequest.
 * Callers queue work with AddUploadTask or AddDownloadTask and then call Start. FTPThreadFunction
 * walks Tasks in order and hands each one to UploadFile or DownloadFile. These copy data in
 * 2048-byte chunks and write the status and any error message back onto the task. Progress events
 * fire on the worker thread after each status change and each chunk. The _bAbortThread flag is
 * shared with the caller: Abort sets it, and the worker polls it between tasks and between chunks.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Net;
using System.IO;

namespace DnFTPExportTarget
{
    public class FtpClient
    {
        public FtpClient()
        {
            Tasks = new List<FtpClientTask>();
        }

        /// <summary>
        /// Refused while the worker thread is alive. Otherwise it drops every task and the thread
        /// reference, so GetStatus returns Waiting again and tasks can be added and Start called
        /// anew.
        /// </summary>
        public void Reset()
        {
            if (GetStatus() == FTPStatus.Active)
            {
                throw new Exception("Cannot reset FtpClient while it is active.");
            }

            Tasks.Clear();
            _FTPThread = null;
        }

        /// <summary>
        /// Does nothing before Start. Otherwise it sets the flag and blocks until the worker
        /// returns. The worker only checks the flag between chunks or tasks, so the wait covers at
        /// least the current read or write and its progress event. After the thread has ended, Join
        /// returns at once.
        /// </summary>
        public void Abort()
        {
            if (_FTPThread == null)
            {
                return;
            }

            _bAbortThread = true;
            _FTPThread.Join();
        }

        public delegate void ProgressHandler(object sender, FtpProgressArgs e);
        /// <summary>
        /// Handlers run on the FTP worker thread, not on the thread that called Start, so a handler
        /// that updates controls has to marshal the call itself.
        /// </summary>
        public event ProgressHandler Progress;

        
        /// <summary>
        /// Does nothing when no handler is attached; otherwise it builds the arguments from the
        /// shared progress object together with the message.
        /// </summary>
        private void RaiseProgressEvent(FtpProgress progress, string message)
        {
            if (this.Progress == null)
            {
                return;
            }

            FtpProgressArgs pargs = progress.MakeArgs(message);
            this.Progress(this, pargs);
        }


        private void RaiseProgressEvent(FtpProgress progress)
        {
            RaiseProgressEvent(progress, "");
        }


        /// <summary>
        /// Marks the end of a run with a null Task and TotalProgress 100. It also fires when the
        /// queue was empty, but not when the worker returns early because of an abort.
        /// </summary>
        private void RaiseProgressFinishedEvent()
        {
            if (this.Progress == null)
            {
                return;
            }

            FtpProgressArgs pargs = new FtpProgressArgs();
            pargs.Task = null;
            pargs.TotalProgress = 100;
            Progress(this, pargs);
        }



        /// <summary>
        /// Non-null from Start until Reset; while it is set, adding tasks and a second Start both
        /// throw.
        /// </summary>
        Thread _FTPThread;
        /// <summary>
        /// Written by the caller's thread in Start and Abort, and read by the worker inside its
        /// loops.
        /// </summary>
        bool _bAbortThread = false;

        /// <summary>
        /// Processed in insertion order. The setter is private, but the list itself can still be
        /// changed from outside.
        /// </summary>
        public List<FtpClientTask> Tasks
        {
            get;
            private set;
        }

        /// <summary>
        /// Allowed only before Start. A null remotepath becomes the local file name, e.g.
        /// C:\out\a.zip is uploaded as a.zip into the connection's remote folder.
        /// </summary>
        public FtpClientTask AddUploadTask(FTPConnection connection, string localpath, string remotepath)
        {
            if (_FTPThread != null)
            {
                throw new Exception("Cannot add tasks after file transfer has been started.");
            }

            if (remotepath == null)
            {
                remotepath = Path.GetFileName(localpath);
            }

            FtpClientTask task = new FtpClientTask(FTPDirection.Upload, connection, localpath, remotepath);
            Tasks.Add(task);
            return task;
        }

        /// <summary>
        /// Same rules as uploads: allowed only before Start, and a null remotepath takes the file
        /// name of localpath, so one path names both ends.
        /// </summary>
        public FtpClientTask AddDownloadTask(FTPConnection connection, string localpath, string remotepath)
        {
            if (_FTPThread != null)
            {
                throw new Exception("Cannot add tasks after file transfer has been started.");
            }

            if (remotepath == null)
            {
                remotepath = Path.GetFileName(localpath);
            }

            FtpClientTask task = new FtpClientTask(FTPDirection.Download, connection, localpath, remotepath);
            Tasks.Add(task);
            return task;
        }

        public void Start()
        {
            if (_FTPThread != null)
            {
                throw new Exception("FtpClient.Start() cannot be called twice");
            }

            // Cleared here because Reset does not clear it, so an Abort from an earlier run would
            // otherwise stop this run at its first task.
            _bAbortThread = false;
            _FTPThread = new Thread(FTPThreadFunction);
            _FTPThread.Start();
        }

        /// <summary>
        /// Waiting before Start and Active while the thread is alive. After the thread ends, it is
        /// Error if any task failed and OK otherwise. Tasks skipped by an abort keep their earlier
        /// status and do not turn the result into Error.
        /// </summary>
        public FTPStatus GetStatus()
        {
            if (_FTPThread == null)
            {
                return FTPStatus.Waiting;
            }

            if (_FTPThread.IsAlive)
            {
                return FTPStatus.Active;
            }

            for (int i = 0; i < Tasks.Count; i++)
            {
                if (Tasks[i].Status == FTPStatus.Error)
                {
                    return FTPStatus.Error;
                }
            }

            return FTPStatus.OK;
        }


        /// <summary>
        /// Opens the local file first, then fetches the remote file in binary mode chunk by chunk.
        /// Any exception, including an abort, is caught here: the partial local file is closed and
        /// deleted, and the task records Error and the message. The worker then goes on to the next
        /// task.
        /// </summary>
        private void DownloadFile(FtpProgress progress, FtpClientTask task)
        {
            FileStream outputFileStream = null;

            try
            {
                task.Status = FTPStatus.Connecting;
                RaiseProgressEvent(progress);

                // FileMode.Create truncates an existing local file before any connection is tried;
                // if the request then fails, the catch block deletes that file.
                outputFileStream = new FileStream(task.LocalPath, FileMode.Create);
                string uri = task.Connection.Login.Address + "/";
                if (!String.IsNullOrEmpty(task.Connection.RemoteFolder))
                {
                    uri += task.Connection.RemoteFolder;
                    uri += "/";
                }
                uri += task.RemotePath;

                FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(new Uri(uri));
                ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;
                ftpRequest.UseBinary = true;
                ftpRequest.Credentials = new NetworkCredential(task.Connection.Login.User, task.Connection.Login.Password);

                FtpWebResponse response = (FtpWebResponse)ftpRequest.GetResponse();

                Stream ftpStream = response.GetResponseStream();

                int bufferSize = 2048;
                int readCount;
                byte[] buffer = new byte[bufferSize];

                task.Status = FTPStatus.Connecting;
                RaiseProgressEvent(progress);

                // The first read happens before the loop, and a read count of zero marks the end
                // of the remote stream.
                readCount = ftpStream.Read(buffer, 0, bufferSize);
                while (readCount > 0)
                {
                    // Only the network side is closed here; the local file is closed and deleted
                    // by the catch block.
                    if (_bAbortThread)
                    {
                        ftpStream.Close();
                        response.Close();
                        throw new Exception("Download aborted.");
                    }

                    outputFileStream.Write(buffer, 0, readCount);
                    readCount = ftpStream.Read(buffer, 0, bufferSize);


                    // Status becomes Active only after the first chunk is written, and then one
                    // event is raised for every chunk of at most 2048 bytes.
                    task.Status = FTPStatus.Active;
                    RaiseProgressEvent(progress);
                }

                ftpStream.Close();
                outputFileStream.Close();
                response.Close();

                task.Status = FTPStatus.OK;
                RaiseProgressEvent(progress);
            }
            catch (Exception exc)
            {
                // Still null if the FileStream constructor threw, and in that case there is no
                // partial file to delete.
                if (outputFileStream != null)
                {
                    string name = outputFileStream.Name;
                    outputFileStream.Close();
                    File.Delete(name);
                }

                task.Status = FTPStatus.Error;
                task.ErrorMessage = exc.Message;
                RaiseProgressEvent(progress);
            }
        }


        /// <summary>
        /// Body of the worker thread. An abort returns before the next task and skips the finished
        /// event. Failures inside a task do not stop the loop, because both transfer methods catch
        /// their own exceptions.
        /// </summary>
        private void FTPThreadFunction()
        {
            FtpProgress progress = new FtpProgress();

            foreach (FtpClientTask task in Tasks)
            {
                if (_bAbortThread)
                {
                    return;
                }
                progress.SetCurrentTask(task);

                // A direction other than Upload or Download is passed over without changing the
                // task's status.
                switch (task.Direction)
                {
                    case FTPDirection.Upload:
                        UploadFile(progress, task);
                        break;
                    case FTPDirection.Download:
                        DownloadFile(progress, task);
                        break;
                }
            }
            RaiseProgressFinishedEvent();
        }


        /// <summary>
        /// Streams the local file to the built URI with ContentLength set to the file size, and
        /// KeepAlive off so the control connection is not reused. Failures and aborts end up in the
        /// catch block, which marks the task Error and keeps the message; no remote cleanup is
        /// attempted.
        /// </summary>
        private void UploadFile(FtpProgress progress, FtpClientTask task)
        {
            try
            {
                System.IO.FileInfo fileInf = new System.IO.FileInfo(task.LocalPath);
                string uri = task.Connection.Login.Address + "/";
                if (!String.IsNullOrEmpty(task.Connection.RemoteFolder))
                {
                    uri += task.Connection.RemoteFolder;
                    uri += "/";
                }
                uri += task.RemotePath;

                task.Status = FTPStatus.Connecting;
                RaiseProgressEvent(progress);

                // create the request
                FtpWebRequest ftpRequest;
                ftpRequest = (FtpWebRequest)WebRequest.Create(new Uri(uri));
                ftpRequest.Credentials = new NetworkCredential(task.Connection.Login.User, task.Connection.Login.Password);
                ftpRequest.KeepAlive = false;
                ftpRequest.Method = WebRequestMethods.Ftp.UploadFile;
                ftpRequest.UseBinary = true;
                // Reading Length throws if the local file does not exist, and the catch block
                // turns that into the task's error message.
                ftpRequest.ContentLength = fileInf.Length;

                // setup the buffer for file transfer
                int bufferSize = 2048;
                byte[] buffer = new byte[bufferSize];
                int readCount;
                FileStream fs = fileInf.OpenRead();
                // The request stream is opened before the first read, so an empty local file still
                // goes through the upload with no bytes written.
                Stream strm = ftpRequest.GetRequestStream();
                readCount = fs.Read(buffer, 0, buffer.Length);

                while (readCount != 0)
                {
                    if (_bAbortThread)
                    {
                        // Cancels the pending FTP request; the exception thrown next becomes the
                        // task's error message.
                        ftpRequest.Abort();
                        fs.Close();
                        throw new Exception("Upload aborted.");
                    }

                    strm.Write(buffer, 0, readCount);

                    task.Status = FTPStatus.Active;
                    RaiseProgressEvent(progress);

                    readCount = fs.Read(buffer, 0, bufferSize);
                }

                strm.Close();
                fs.Close();

                task.Status = FTPStatus.OK;
                RaiseProgressEvent(progress);
            }
            catch (Exception exc)
            {
                task.Status = FTPStatus.Error;
                task.ErrorMessage = exc.Message;
                RaiseProgressEvent(progress);
            }
        }
    }
}
