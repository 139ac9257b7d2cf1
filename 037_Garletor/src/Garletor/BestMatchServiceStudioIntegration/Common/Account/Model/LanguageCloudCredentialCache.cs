/*
 * Process-wide holder of one LanguageCloudCredential and of the AES-encrypted XML file that keeps
 * its data. The Credential getter creates the instance on first use and loads it from the
 * credentials file path. Save writes or deletes that file, and Read decrypts and parses it. One
 * lock serializes creation, writes and reads, so they do not interleave within the process.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Linq;
using WelroVex.LC.Base;

namespace Garletor.BestMatchServiceStudioIntegration.Common.Account.Model
{
    public class LanguageCloudCredentialCache
    {
        private static LanguageCloudCredential _credential = null;
        /// <summary>
        /// Key and IV shared by Save and Read; a file written with any other values would fail to
        /// decrypt here.
        /// </summary>
        private static readonly byte[] _Key = new byte[32];
        private static readonly byte[] _Iv = new byte[16];
        private static readonly object _PersistLock = new object();

        public static LanguageCloudCredential Credential
        {
            get
            {
                lock (_PersistLock)
                {
                    if (_credential == null)
                    {
                        // Created with empty data and Persist true before the file is read.
                        _credential = new LanguageCloudCredential(new LanguageCloudCredentialHelper());
                        try
                        {
                            // Any failure while reading, decrypting or parsing is swallowed, and
                            // the credential created above stays cached.
                            XElement element = Read(GlobalServices.GetCredentialsFilePath());
                            if (element != null)
                            {
                                _credential.LoadFrom(element);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    return _credential;
                }
            }
        }

        public static void Clear(string filePath)
        {
            Save(null, filePath);
        }

        internal static void Save(XElement element, string filePath)
        {
            lock (_PersistLock)
            {
                // A null element means delete: Clear relies on this, and a missing file is not an
                // error.
                if (element == null)
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                        return;
                    }
                    return;
                }

                // FileMode.Create truncates any existing file, so each save fully replaces the
                // previous contents.
                using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    AesManaged aesManaged = new AesManaged();
                    aesManaged.Key = _Key;
                    aesManaged.IV = _Iv;
                    using (AesManaged aes = aesManaged)
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(fileStream, aes.CreateEncryptor(aes.Key, aes.IV), CryptoStreamMode.Write))
                        {
                            // Disposing the writer and the crypto stream flushes the final padded
                            // AES block to the file.
                            using (StreamWriter writer = new StreamWriter(cryptoStream))
                            {
                                writer.Write(element.ToString());
                                return;
                            }
                        }
                    }
                }
            }
        }

        internal static XElement Read(string filePath)
        {
            // A missing file yields null, which the Credential getter treats as nothing to load.
            if (!File.Exists(filePath))
            {
                return null;
            }
            lock (_PersistLock)
            {
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    AesManaged aesManaged = new AesManaged();
                    aesManaged.Key = _Key;
                    aesManaged.IV = _Iv;
                    using (Aes aes = aesManaged)
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(fileStream, aes.CreateDecryptor(aes.Key, aes.IV), CryptoStreamMode.Read))
                        {
                            using (StreamReader reader = new StreamReader(cryptoStream))
                            {
                                // The whole file is decrypted and parsed as one XML element;
                                // corrupt data makes the decryptor or the parser throw.
                                return XElement.Parse(reader.ReadToEnd());
                            }
                        }
                    }
                }
            }
        }
    }
}
