using System;
using Microsoft.Win32;

namespace BelviVel.Components
{
    /// <summary>
    /// Reads string values from the registry in its 64-bit or its 32-bit view (the WOW64 views of
    /// RegSAM), whatever the bitness of the process.
    /// </summary>
    internal static class RegistryWOW6432
    {
        /// <summary>The value in the 64-bit view; null when the key or the value is missing.</summary>
        public static string GetRegKey64(UIntPtr inHive, string inKeyName, string inPropertyName)
        {
            return GetRegKey(inHive, inKeyName, RegSAM.WOW64_64Key, inPropertyName);
        }

        /// <summary>The value in the 32-bit view; null when the key or the value is missing.</summary>
        public static string GetRegKey32(UIntPtr inHive, string inKeyName, string inPropertyName)
        {
            return GetRegKey(inHive, inKeyName, RegSAM.WOW64_32Key, inPropertyName);
        }

        private static string GetRegKey(UIntPtr inHive, string inKeyName, RegSAM in32or64key, string inPropertyName)
        {
            // The predefined root handles are the values of RegistryHive.
            RegistryView view = in32or64key == RegSAM.WOW64_64Key ? RegistryView.Registry64 : RegistryView.Registry32;
            using (RegistryKey hive = RegistryKey.OpenBaseKey((RegistryHive)unchecked((int)inHive.ToUInt32()), view))
            using (RegistryKey key = hive.OpenSubKey(inKeyName))
            {
                return key == null ? null : key.GetValue(inPropertyName) as string;
            }
        }
    }
}
