using System;
using System.Security.Cryptography;
using System.Text;

namespace DrameLio.Data
{
    /// <summary>
    /// Encrypts passwords and tokens for the settings files with the current user's data
    /// protection key. The new mode adds the add-in's entropy; the old mode (files up to version
    /// 115) is read without it.
    /// </summary>
    public static class DataProtector
    {
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("DrameLio.DataProtector");

        public static string EncryptData(string data, bool newMode)
        {
            if (string.IsNullOrEmpty(data))
                return string.Empty;
            byte[] encrypted = ProtectedData.Protect(Encoding.UTF8.GetBytes(data), newMode ? Entropy : null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(encrypted);
        }

        public static string DecryptData(string data, bool newMode)
        {
            if (string.IsNullOrEmpty(data))
                return string.Empty;
            byte[] decrypted = ProtectedData.Unprotect(Convert.FromBase64String(data), newMode ? Entropy : null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(decrypted);
        }
    }
}
