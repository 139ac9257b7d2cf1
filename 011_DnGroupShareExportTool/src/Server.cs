/*
 * Describes one configured GroupShare server with its address, user, encrypted password, bearer id
 * and a bindable Status. Instances are serializable, and ExportedProjects delegates to the User.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace DnGroupShareExportTool
{
    [Serializable]
    public class Server : INotifyPropertyChanged
    {
        /// <summary>
        /// Pass phrase used for both encrypting and decrypting the password, so changing it makes
        /// stored passwords unreadable.
        /// </summary>
        const string encryptionPassPhrase = "ENCRYPTION_PASSPHRASE_PLACEHOLDER";
        public string Address { get; set; }
        public User User { get; set; }

        private string password;

        /// <summary>
        /// OptionalField lets data serialized without BearerId still deserialize, leaving the field
        /// null.
        /// </summary>
        [OptionalField]
        public string BearerId;

        private List<string> exportedProjects;
        public Server()
        {
        }
        public Server(string server_url, string user, string pwd, string bearerId)
        {
            Address = server_url;
            this.User = new User(user);
            Password = pwd;
            BearerId = bearerId;
        }
        /// <summary>
        /// Reads and writes go to the User; with no User the getter returns null and the setter
        /// discards the value.
        /// </summary>
        public List<string> ExportedProjects
        {
            get
            {
                if (this.User != null)
                {
                    return this.User.ExportedProjects;
                }
                return null;
            }
            set
            {
                if (this.User != null)
                {
                    this.User.ExportedProjects = value;
                }
            }
        }

        /// <summary>
        /// Only the encrypted form is held in the field; each get decrypts it again.
        /// </summary>
        public string Password
        {
            get
            {
                return StringCryptography.Decrypt(password, encryptionPassPhrase);
            }
            set
            {
                password = StringCryptography.Encrypt(value, encryptionPassPhrase);
            }
        }

        string status;
        /// <summary>
        /// Each assignment raises PropertyChanged for "Status", even when the value is unchanged.
        /// </summary>
        public string Status
        {
            get
            {
                return status;
            }

            set
            {
                status = value;
                NotifyPropertyChanged("Status");
            }
        }

        /// <summary>
        /// The event's backing field is not serialized, so subscribers are not written with the
        /// server and are absent after deserialization.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string p)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(p));
            }
        }
    }
}
