using System;
using System.Security.Cryptography;
using System.IO;

namespace DnFTPExportTarget
{
  /// <summary>
  /// This class uses a symmetric key algorithm (Rijndael or AES) to encrypt and 
  /// decrypt data. As long as encryption and decryption routines use the same key,
  /// where do not have any issues.
  /// </summary>
  class Encryption
  {

    /// <summary>
    /// Encrypts specified bytes using Rijndael symmetric key algorithm.
    /// </summary>
    /// <param name="clearText">
    /// Data to be encrypted.
    /// </param>
    /// <returns>
    /// Encrypted bytes.
    /// </returns>
    static private byte[] EncryptString(byte[] clearText, byte[] Key, byte[] IV)
    {
      // Create a memory stream.
      MemoryStream MemStream = new MemoryStream();

      // Create Rijndael encryptor object.
      Rijndael Symmetric = Rijndael.Create();
      Symmetric.Key = Key;
      Symmetric.IV = IV;

      // Define cryptographic stream (always use Write mode for encryption).
      CryptoStream CryptoStream = new CryptoStream(MemStream, Symmetric.CreateEncryptor(), CryptoStreamMode.Write);
      // Start encrypting.
      CryptoStream.Write(clearText, 0, clearText.Length);
      // Finish encrypting.
      CryptoStream.Close();

      // Return the encrypted data.
      return MemStream.ToArray();
    }

    /// <summary>
    /// Encrypts text with a key derived from Password and returns Base64. Only DecryptString with
    /// the same password turns it back into the text.
    /// </summary>
    static public string EncryptString(string clearText, string Password)
    {
      // Null and empty input both map to an empty string and are never encrypted. DecryptString
      // maps empty input back to empty in the same way.
      if (string.IsNullOrEmpty(clearText))
        return "";
      // UTF-16 bytes. DecryptString must decode with the same encoding.
      byte[] cipherIn = System.Text.Encoding.Unicode.GetBytes(clearText);
      // Must be identical to the salt in DecryptString. Any change alters the derived key and IV,
      // so existing ciphertext can no longer be read.
      byte[] salt = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D };
      // Derive key and IV from the password.
      PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, salt);

      // The key is read before the IV from one PasswordDeriveBytes stream. Each GetBytes call
      // continues that stream, so the order and the lengths (32 then 16) must match DecryptString.
      return Convert.ToBase64String(EncryptString(cipherIn, SecretKey.GetBytes(32), SecretKey.GetBytes(16)));
    }

    /// <summary>
    /// Decrypts data that has been encrypted using the Rijndael algorithm.
    /// The data must have been encrypted using the EncryptString method in this class.
    /// </summary>
    /// <param name="cipherData">
    /// Encrypted data that needs to be decrypted.
    /// </param>
    /// <returns>
    /// Decrypted bytes.
    /// </returns>
    static private byte[] DecryptString(byte[] cipherData, byte[] Key, byte[] IV)
    {
      // Create a memory stream to accept the encrypted bytes.
      MemoryStream MemStream = new MemoryStream();

      // Create Rijndael decryptor object.
      Rijndael Symmetric = Rijndael.Create();
      Symmetric.Key = Key;
      Symmetric.IV = IV;

      // Define cryptographic stream.
      CryptoStream CryptoStream = new CryptoStream(MemStream, Symmetric.CreateDecryptor(), CryptoStreamMode.Write);

      // Start decrypting.
      CryptoStream.Write(cipherData, 0, cipherData.Length);
      // Finish decrypting.
      CryptoStream.Close();

      // Return the decrypted data.
      return MemStream.ToArray();
    }

    static public string DecryptString(string cipherText, string Password)
    {
      if (string.IsNullOrEmpty(cipherText))
        return "";
      // Throws FormatException if the input is not valid Base64.
      byte[] cipherIn = Convert.FromBase64String(cipherText);
      byte[] salt = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D };
      PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, salt);

      // With a different password or salt, the padding check usually fails and throws a
      // CryptographicException.
      byte[] clearBytes = DecryptString(cipherIn, SecretKey.GetBytes(32), SecretKey.GetBytes(16));
      return System.Text.Encoding.Unicode.GetString(clearBytes);
    }
  }
}
