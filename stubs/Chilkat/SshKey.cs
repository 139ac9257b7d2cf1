// Stand-in for the Chilkat library's SshKey class (outside code, not served): a private key read from its text,
// handed on to SSH.NET's PrivateKeyFile.
using System;
using System.IO;
using System.Text;
using Renci.SshNet;

namespace Chilkat
{
    public class SshKey
    {
        public string Password { get; set; }
        internal PrivateKeyFile KeyFile { get; private set; }

        public bool FromPuttyPrivateKey(string keyStr)
        {
            return keyStr.StartsWith("PuTTY-User-Key-File", StringComparison.Ordinal) && Load(keyStr);
        }

        public bool FromOpenSshPrivateKey(string keyStr)
        {
            return keyStr.StartsWith("-----BEGIN", StringComparison.Ordinal) && Load(keyStr);
        }

        bool Load(string keyStr)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(Encoding.ASCII.GetBytes(keyStr)))
                    KeyFile = string.IsNullOrEmpty(Password) ? new PrivateKeyFile(stream) : new PrivateKeyFile(stream, Password);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
