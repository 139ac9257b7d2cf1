// Stand-in for the Chilkat library's SFtp class (SFTP client; outside code, not served): the members the add-in
// calls, handing on to SSH.NET. Connect checks that the server answers; the SSH session is opened by the
// Authenticate call, since SSH.NET takes the credentials when it connects. UnlockComponent checks no key and
// unlocks nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using Renci.SshNet;
using Renci.SshNet.Sftp;

namespace Chilkat
{
    public class SFtp
    {
        SftpClient _client;
        string _host;
        int _port;

        public int IdleTimeoutMs { get; set; }
        public string HttpProxyDomain { get; set; }
        public int HttpProxyPort { get; set; }
        public string HttpProxyUsername { get; set; }
        public string HttpProxyPassword { get; set; }
        public string LastErrorText { get; private set; } = "";

        /// <summary>0 while the session is open (or none was opened yet), else 1.</summary>
        public int DisconnectCode => _client == null || _client.IsConnected ? 0 : 1;

        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        public bool Connect(string hostname, int port)
        {
            return Call(() =>
            {
                Disconnect();
                _host = hostname;
                _port = port == 0 ? 22 : port;
                if (string.IsNullOrEmpty(HttpProxyDomain))
                {
                    using (TcpClient probe = new TcpClient())
                        probe.Connect(_host, _port);
                }
                return true;
            });
        }

        public bool AuthenticatePw(string login, string password)
        {
            return Open(login, new PasswordAuthenticationMethod(login, password ?? string.Empty));
        }

        public bool AuthenticatePk(string username, SshKey privateKey)
        {
            return Open(username, new PrivateKeyAuthenticationMethod(username, privateKey.KeyFile));
        }

        public bool AuthenticatePwPk(string username, string password, SshKey privateKey)
        {
            return Open(username, new PrivateKeyAuthenticationMethod(username, privateKey.KeyFile),
                new PasswordAuthenticationMethod(username, password ?? string.Empty));
        }

        bool Open(string user, params AuthenticationMethod[] methods)
        {
            return Call(() =>
            {
                ConnectionInfo info = string.IsNullOrEmpty(HttpProxyDomain)
                    ? new ConnectionInfo(_host, _port, user, methods)
                    : new ConnectionInfo(_host, _port, user, ProxyTypes.Http, HttpProxyDomain, HttpProxyPort,
                        HttpProxyUsername, HttpProxyPassword, methods);
                _client = new SftpClient(info);
                if (IdleTimeoutMs > 0)
                    _client.OperationTimeout = TimeSpan.FromMilliseconds(IdleTimeoutMs);
                _client.Connect();
                return _client.IsConnected;
            });
        }

        public bool InitializeSftp()
        {
            return _client != null && _client.IsConnected;
        }

        public void Disconnect()
        {
            if (_client == null)
                return;
            try
            {
                _client.Disconnect();
            }
            catch (Exception e)
            {
                LastErrorText = e.Message;
            }
            _client.Dispose();
            _client = null;
        }

        public bool RemoveFile(string filename)
        {
            return Call(() => { _client.DeleteFile(filename); return true; });
        }

        public bool RenameFileOrDir(string oldPath, string newPath)
        {
            return Call(() => { _client.RenameFile(oldPath, newPath); return true; });
        }

        public Task UploadFileByNameAsync(string remoteFilePath, string localFilePath)
        {
            SftpUploadAsyncResult running = null;
            return new Task(task => Call(() =>
            {
                using (FileStream input = File.OpenRead(localFilePath))
                {
                    long total = Math.Max(1, input.Length);
                    running = (SftpUploadAsyncResult)_client.BeginUploadFile(input, remoteFilePath, null, null,
                        bytes => task.PercentDone = (int)(100 * (long)bytes / total));
                    _client.EndUploadFile(running);
                    return !running.IsUploadCanceled;
                }
            }), () => { if (running != null) running.IsUploadCanceled = true; });
        }

        public Task DownloadFileByNameAsync(string remoteFilePath, string localFilePath)
        {
            SftpDownloadAsyncResult running = null;
            return new Task(task => Call(() =>
            {
                long total = Math.Max(1, _client.GetAttributes(remoteFilePath).Size);
                using (FileStream output = File.Create(localFilePath))
                {
                    running = (SftpDownloadAsyncResult)_client.BeginDownloadFile(remoteFilePath, output, null, null,
                        bytes => task.PercentDone = (int)(100 * (long)bytes / total));
                    _client.EndDownloadFile(running);
                    return !running.IsDownloadCanceled;
                }
            }), () => { if (running != null) running.IsDownloadCanceled = true; });
        }

        bool Call(Func<bool> method)
        {
            try
            {
                if (method())
                    return true;
                LastErrorText = "Failed";
            }
            catch (Exception e)
            {
                LastErrorText = e.Message;
            }
            return false;
        }
    }
}
