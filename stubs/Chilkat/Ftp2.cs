// Stand-in for the Chilkat library's Ftp2 class (FTP and FTPS client; outside code, not served): the members the
// add-in calls, handing on to FluentFTP. UnlockComponent checks no key and unlocks nothing.
using System;
using System.Net;
using System.Threading;
using FluentFTP;
using FluentFTP.Proxy.AsyncProxy;

namespace Chilkat
{
    public class Ftp2
    {
        AsyncFtpClient _client;
        CancellationTokenSource _abort;

        public bool AutoFeat { get; set; } = true;
        public bool AutoSetUseEpsv { get; set; }
        public bool AuthTls { get; set; }
        public bool AuthSsl { get; set; }
        public bool Ssl { get; set; }
        public string Hostname { get; set; }
        public int Port { get; set; } = 21;
        public string Username { get; set; }
        public string Password { get; set; }
        public string HttpProxyDomain { get; set; }
        public int HttpProxyPort { get; set; }
        public string HttpProxyUsername { get; set; }
        public string HttpProxyPassword { get; set; }
        public bool LastMethodSuccess { get; private set; }
        public string LastErrorText { get; private set; } = "";

        /// <summary>Setting it aborts the transfer in progress.</summary>
        public bool AbortCurrent
        {
            get { return _abort != null && _abort.IsCancellationRequested; }
            set { if (value) _abort?.Cancel(); }
        }

        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        public bool Connect()
        {
            return Call(() =>
            {
                string user = string.IsNullOrEmpty(Username) ? "anonymous" : Username;
                NetworkCredential credential = new NetworkCredential(user, Password ?? string.Empty);
                _client?.Dispose();
                if (!string.IsNullOrEmpty(HttpProxyDomain))
                {
                    _client = new AsyncFtpClientHttp11Proxy(new FtpProxyProfile
                    {
                        FtpHost = Hostname, FtpPort = Port, FtpCredentials = credential, ProxyHost = HttpProxyDomain, ProxyPort = HttpProxyPort,
                        ProxyCredentials = new NetworkCredential(HttpProxyUsername ?? string.Empty, HttpProxyPassword ?? string.Empty)
                    });
                }
                else
                {
                    _client = new AsyncFtpClient(Hostname, credential, Port);
                }
                if (Ssl)
                {
                    _client.Config.EncryptionMode = AuthSsl || AuthTls ? FtpEncryptionMode.Explicit : FtpEncryptionMode.Implicit;
                    _client.Config.ValidateAnyCertificate = true;
                }
                _client.Config.DataConnectionType = AutoSetUseEpsv ? FtpDataConnectionType.AutoPassive : FtpDataConnectionType.PASV;
                Wait(() => _client.Connect());
                return _client.IsConnected;
            });
        }

        public bool Disconnect()
        {
            return Call(() =>
            {
                if (_client == null)
                    return false;
                Wait(() => _client.Disconnect());
                return true;
            });
        }

        public bool DeleteRemoteFile(string remotePath)
        {
            return Call(() => { Wait(() => _client.DeleteFile(remotePath)); return true; });
        }

        public bool RenameRemoteFile(string existingPath, string newPath)
        {
            return Call(() => { Wait(() => _client.Rename(existingPath, newPath)); return true; });
        }

        public Task PutFileAsync(string localPath, string remotePath)
        {
            return Transfer(task => Wait(() => _client.UploadFile(localPath, remotePath, FtpRemoteExists.Overwrite, true, FtpVerify.None,
                new Progress(task), _abort.Token)) == FtpStatus.Success);
        }

        public Task GetFileAsync(string remotePath, string localPath)
        {
            return Transfer(task => Wait(() => _client.DownloadFile(localPath, remotePath, FtpLocalExists.Overwrite, FtpVerify.None,
                new Progress(task), _abort.Token)) == FtpStatus.Success);
        }

        Task Transfer(Func<Task, bool> work)
        {
            LastMethodSuccess = _client != null && _client.IsConnected;
            if (!LastMethodSuccess)
            {
                LastErrorText = "Not connected";
                return null;
            }
            _abort = new CancellationTokenSource();
            CancellationTokenSource abort = _abort;
            return new Task(task =>
            {
                try
                {
                    return work(task);
                }
                catch (Exception e)
                {
                    LastErrorText = e.Message;
                    return false;
                }
            }, () => abort.Cancel());
        }

        /// <summary>Waits for FluentFTP's call on the thread pool, away from the caller's synchronization context.</summary>
        static void Wait(Func<System.Threading.Tasks.Task> call)
        {
            System.Threading.Tasks.Task.Run(call).GetAwaiter().GetResult();
        }

        static T Wait<T>(Func<System.Threading.Tasks.Task<T>> call)
        {
            return System.Threading.Tasks.Task.Run(call).GetAwaiter().GetResult();
        }

        bool Call(Func<bool> method)
        {
            try
            {
                LastMethodSuccess = method();
            }
            catch (Exception e)
            {
                LastErrorText = e.Message;
                LastMethodSuccess = false;
            }
            return LastMethodSuccess;
        }

        /// <summary>Hands FluentFTP's progress on to the task's PercentDone.</summary>
        class Progress : IProgress<FtpProgress>
        {
            readonly Task _task;

            public Progress(Task task)
            {
                _task = task;
            }

            public void Report(FtpProgress value)
            {
                if (value.Progress >= 0)
                    _task.PercentDone = (int)value.Progress;
            }
        }
    }
}
