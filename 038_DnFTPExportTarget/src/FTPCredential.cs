/*
 * Holds one set of login data: address, port, user name, a password and a private key with its own
 * password. Both passwords are kept only in encrypted form. Their plain-text properties encrypt on
 * set and decrypt on get through Encryption with a fixed key string.
 */
namespace DnFTPExportTarget
{
    public class FTPCredential
    {
        public string Address { get; set; }
        public int Port;
        public string User { get; set; }

        public string EncryptedPassword { get; set; }
        public bool enPassword { get; set; } //allow password
        /// <summary>
        /// No plain text is stored: every read decrypts EncryptedPassword again, and every write
        /// replaces it.
        /// </summary>
        public string Password
        {
            get { return Encryption.DecryptString(EncryptedPassword, "<encryption-key>"); }
            set { EncryptedPassword = Encryption.EncryptString(value, "<encryption-key>"); }
        }

        public bool enPrivateKey { get; set; } //allow PrivateKey
        public string PrivateKey { get; set; }
        public string PrivateKeyEncPassword { get; set; }
        public string PrivateKeyPassword
        {
            get { return Encryption.DecryptString(PrivateKeyEncPassword, "<encryption-key>"); }
            set { PrivateKeyEncPassword = Encryption.EncryptString(value, "<encryption-key>"); }
        }


        public FTPCredential()
        {
            Address = "";
            Port = 0;
            User = "";

            enPassword = true;
            EncryptedPassword = "";

            enPrivateKey = false;
            PrivateKey = "";
            PrivateKeyEncPassword = "";
        }

        /// <summary>
        /// Copies the encrypted strings directly, so no decrypt and re-encrypt round trip happens,
        /// and every field on the target is overwritten.
        /// </summary>
        public void CopyTo(FTPCredential cr)
        {
            cr.Address = Address;
            cr.Port = Port;
            cr.User = User;

            cr.enPassword = enPassword;
            cr.EncryptedPassword = EncryptedPassword;

            cr.enPrivateKey = enPrivateKey;
            cr.PrivateKey = PrivateKey;
            cr.PrivateKeyEncPassword = PrivateKeyEncPassword;
        }
    }
}
