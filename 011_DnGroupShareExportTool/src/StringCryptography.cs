using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DnGroupShareExportTool
{
    /// <summary>
    /// Encrypts the passwords kept in the settings with a key derived from a pass phrase. The result is
    /// "cipher;iv", both in base64. Null and empty values are kept as they are.
    /// </summary>
    public static class StringCryptography
    {
        public static string Encrypt(string plainText, string passPhrase)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return plainText;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = CreateKey(passPhrase);
                using (ICryptoTransform transform = aes.CreateEncryptor())
                {
                    byte[] data = Encoding.UTF8.GetBytes(plainText);
                    byte[] cipher = transform.TransformFinalBlock(data, 0, data.Length);
                    return Convert.ToBase64String(cipher) + ";" + Convert.ToBase64String(aes.IV);
                }
            }
        }

        public static string Decrypt(string encryptedText, string passPhrase)
        {
            if (string.IsNullOrEmpty(encryptedText))
            {
                return encryptedText;
            }
            int sep = encryptedText.IndexOf(';');
            byte[] cipher = Convert.FromBase64String(encryptedText.Substring(0, sep));
            using (Aes aes = Aes.Create())
            {
                aes.Key = CreateKey(passPhrase);
                aes.IV = Convert.FromBase64String(encryptedText.Substring(sep + 1));
                using (ICryptoTransform transform = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(transform.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
        }

        private static byte[] CreateKey(string passPhrase)
        {
            byte[] salt = new byte[8] { 1, 2, 3, 4, 5, 6, 7, 8 };
            return new Rfc2898DeriveBytes(passPhrase, salt, 300).GetBytes(32);
        }
    }
}
