/*
 * Stores server credentials in Credentials.xml under a given folder, with one Credential element
 * per login and server address. Token and password are AES-encrypted with a key derived from the
 * pass phrase field. Each encrypted value is stored as base64 ciphertext, a semicolon, then the
 * base64 IV. AddCredential creates the file with an empty root if it is absent, appends an entry
 * and rewrites the whole file. GetCredentials and RemoveCredential act on the first entry whose
 * address and login match. Both swallow every exception, so a missing file, no match or an
 * unreadable entry yields null or leaves the file unchanged.
 */
using Garletor.Community.GroupShareKit.Http;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace DnGroupShareExportTool
{
	internal class FileBaseCredentialStore
	{
		/// <summary>
		/// Used by CreateKey for both encrypting and decrypting. Changing it makes existing entries
		/// fail to decrypt, so GetCredentials would then return null.
		/// </summary>
		private readonly string passPhrase = "CREDENTIAL_STORE_PASSPHRASE";

		private string credentialStoragePath = "";

		public FileBaseCredentialStore(string credentialStorageFolderPath)
		{
			credentialStoragePath = credentialStorageFolderPath + "\\Credentials.xml";
		}

		internal void AddCredential(Credentials credentials, DateTimeOffset ExpiryDate, Uri serverAddress)
		{
			// Writes an empty Credentials root first, so that Load and Element("Credentials")
			// below find the root element.
			if (!System.IO.File.Exists(credentialStoragePath))
			{
				createSettignsFile();
			}
			System.Xml.Linq.XDocument xDocument = System.Xml.Linq.XDocument.Load(credentialStoragePath);
			// Only Token and Password are encrypted. Login, expiry and address are stored as plain
			// text, with the address in its ToString form, the same form the lookups compare
			// against. No check for an existing entry is made, so adding the same login and
			// address twice stores two entries, and lookups then return the first.
			System.Xml.Linq.XElement content = new System.Xml.Linq.XElement("Credential", new System.Xml.Linq.XElement("Token", encrypt(passPhrase, credentials.Token)), new System.Xml.Linq.XElement("Login", credentials.Login), new System.Xml.Linq.XElement("Password", encrypt(passPhrase, credentials.Password)), new System.Xml.Linq.XElement("ExpiryDate", ExpiryDate.ToString()), new System.Xml.Linq.XElement("Address", serverAddress.ToString()));
			xDocument.Element("Credentials").Add(content);
			// FileMode.Create truncates the file, so the saved document replaces the old content
			// entirely.
			using (System.IO.FileStream stream = new System.IO.FileStream(credentialStoragePath, System.IO.FileMode.Create))
			{
				xDocument.Save(stream);
			}
		}

		internal Credentials GetCredentials(string login, Uri serverAddress, out string expiryDate)
		{
			Garletor.Community.GroupShareKit.Http.Credentials result = null;
			expiryDate = null;
			try
			{
				if (System.IO.File.Exists(credentialStoragePath))
				{
					// First throws when no entry matches. The catch below then leaves result and
					// expiryDate null.
					System.Xml.Linq.XElement xElement = (from credential in System.Xml.Linq.XDocument.Load(credentialStoragePath).Element("Credentials").Elements("Credential")
						where credential.Element("Address").Value == serverAddress.ToString() && credential.Element("Login").Value == login
						select credential).First();
					string token = decrypt(xElement.Element("Token").Value, passPhrase);
					string login2 = xElement.Element("Login").Value;
					string password = decrypt(xElement.Element("Password").Value, passPhrase);
					result = new Garletor.Community.GroupShareKit.Http.Credentials(token, login2, password, "");
					// The expiry is returned as the raw string written by DateTimeOffset.ToString;
					// it is not parsed here.
					expiryDate = xElement.Element("ExpiryDate").Value;
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		private void createSettignsFile()
		{
			using (System.IO.FileStream output = new System.IO.FileStream(credentialStoragePath, System.IO.FileMode.Create))
			{
				using (System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(output))
				{
					xmlWriter.WriteStartDocument();
					xmlWriter.WriteStartElement("Credentials");
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndDocument();
				}
			}
		}

		internal void RemoveCredential(string login, Uri baseAddress)
		{
			try
			{
				if (System.IO.File.Exists(credentialStoragePath))
				{
					// Only the first matching entry is removed. With no match, First throws, the
					// exception is swallowed, and the file is not rewritten.
					System.Xml.Linq.XDocument xDocument = System.Xml.Linq.XDocument.Load(credentialStoragePath);
					(from credential in xDocument.Element("Credentials").Elements("Credential")
						where credential.Element("Address").Value == baseAddress.ToString() && credential.Element("Login").Value == login
						select credential).First().Remove();
					using (System.IO.FileStream stream = new System.IO.FileStream(credentialStoragePath, System.IO.FileMode.Create))
					{
						xDocument.Save(stream);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private string encrypt(string passPhrase, string plainText)
		{
			string result = null;
			using (Aes aes = Aes.Create())
			{
				aes.Key = CreateKey(passPhrase);
				// Aes.Create supplies a fresh IV on each call. The IV is appended after a
				// semicolon so decrypt can recover it. Base64 never contains ';', so the split in
				// decrypt is unambiguous.
				result = Convert.ToBase64String(AesEncryptStringToBytes(plainText, aes.Key, aes.IV)) + ";" + Convert.ToBase64String(aes.IV);
			}
			return result;
		}

		private string decrypt(string encryptedText, string passPhrase)
		{
			// Splits "cipher;iv" at the first semicolon. For example, "abc=;xyz=" gives IV text
			// "xyz=" and ciphertext "abc=". Without a semicolon, Substring(0, -1) below throws.
			string text = encryptedText.Substring(encryptedText.IndexOf(';') + 1, encryptedText.Length - encryptedText.IndexOf(';') - 1);
			encryptedText = encryptedText.Substring(0, encryptedText.IndexOf(';'));
			// Takes the arguments in the opposite order to encrypt: ciphertext first, pass phrase
			// second.
			return AesDecryptStringFromBytes(Convert.FromBase64String(encryptedText), CreateKey(passPhrase), Convert.FromBase64String(text));
		}

		/// <summary>
		/// PBKDF2 with 300 iterations and a constant salt, so the same pass phrase always yields
		/// the same 32-byte key. Decryption depends on this, because the key itself is never
		/// stored.
		/// </summary>
		private static byte[] CreateKey(string password, int keyBytes = 32)
		{
			byte[] salt = new byte[8] { 1, 2, 3, 4, 5, 6, 7, 8 };
			int iterations = 300;
			return new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, iterations).GetBytes(keyBytes);
		}

		private static byte[] AesEncryptStringToBytes(string plainText, byte[] key, byte[] iv)
		{
			// Null or empty input throws. An empty token or password therefore makes AddCredential
			// throw, and nothing there catches it.
			if (plainText == null || plainText.Length <= 0)
			{
				throw new System.ArgumentNullException("plainText");
			}
			if (key == null || key.Length == 0)
			{
				throw new System.ArgumentNullException("key");
			}
			if (iv == null || iv.Length == 0)
			{
				throw new System.ArgumentNullException("iv");
			}
			byte[] result;
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				aes.IV = iv;
				using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
				{
					using (ICryptoTransform transform = aes.CreateEncryptor())
					{
						using (System.Security.Cryptography.CryptoStream stream = new System.Security.Cryptography.CryptoStream(memoryStream, transform, System.Security.Cryptography.CryptoStreamMode.Write))
						{
							// Disposing the writer flushes it and closes the CryptoStream, which
							// writes the final padded block. Only after that does ToArray hold the
							// complete ciphertext.
							using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(stream))
							{
								streamWriter.Write(plainText);
							}
						}
					}
					result = memoryStream.ToArray();
				}
			}
			return result;
		}

		private static string AesDecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
		{
			if (cipherText == null || cipherText.Length == 0)
			{
				throw new System.ArgumentNullException("cipherText");
			}
			if (key == null || key.Length == 0)
			{
				throw new System.ArgumentNullException("key");
			}
			if (iv == null || iv.Length == 0)
			{
				throw new System.ArgumentNullException("iv");
			}
			string result = null;
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				aes.IV = iv;
				using (System.IO.MemoryStream stream = new System.IO.MemoryStream(cipherText))
				{
					using (ICryptoTransform transform = aes.CreateDecryptor())
					{
						using (System.Security.Cryptography.CryptoStream stream2 = new System.Security.Cryptography.CryptoStream(stream, transform, System.Security.Cryptography.CryptoStreamMode.Read))
						{
							using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream2))
							{
								// StreamWriter and StreamReader both default to UTF-8, so the
								// decrypted text matches what was written.
								result = streamReader.ReadToEnd();
							}
						}
					}
				}
			}
			return result;
		}
	}
}
