using System;
using Com.Idiominc.Webservices.Client;
using DnFTPExportTarget;

namespace TelmeTo.Data
{
    /// <summary>
    ///     Stores the account settings in memory.
    /// </summary>
	public class AccountSettings : IXMLSerialize
	{
		private string _EncryptedPassword;

		/// <summary>
		///     The user account name. Typically an e-mail address.
		/// </summary>
		public string UserName { get; set; }

	    /// <summary>
	    ///     The password is encrypted/decrypted implicitly when accessed by this property.
	    /// </summary>
	    public string Password
		{
			get { return Encryption.DecryptString(_EncryptedPassword, "wspsl"); }
            set { _EncryptedPassword = Encryption.EncryptString(value, "wspsl"); }
		}

		/// <summary>
		///     The URI for the world server. i.e. http://server.example:8080/WorldServer/
		/// </summary>
	    public Uri ServerURI { get; set; }

		/// <summary>
		///     An ID for the server settings.
		/// </summary>
	    public string ID { get; private set; }

		/// <summary>
		///     The connection status. This is updated when "Test Settings" is used.
		/// </summary>
	    public WorldServerConnectionStatus ConnectionStatus { get; set; }

		internal AccountSettings()
		{
			ServerURI = null;
			UserName = "";
			_EncryptedPassword = "";
			ConnectionStatus = WorldServerConnectionStatus.NotConnected;
		}

		private AccountSettings(Uri serverUri, string username, string password)
		{
		    if (serverUri == null)
		        throw new ArgumentNullException("serverUri");

			ServerURI = serverUri;
			UserName = username;
			Password = password;
			ConnectionStatus = WorldServerConnectionStatus.NotConnected;
		}

		/// <summary>
		///     Creates an empty account that can be filled in.
		/// </summary>
		/// <returns>An account that has been created empty.</returns>
		public static AccountSettings CreateNewAccount()
		{
			return new AccountSettings {ID = Guid.NewGuid().ToString()};
		}

		/// <summary>
		///     Tries to create a new server setting.
		/// </summary>
		/// <param name="serverUri">The URI of the world server.</param>
		/// <param name="username">The user name. This is usually an e-mail address.</param>
		/// <param name="password">The password associated with the user account.</param>
		/// <param name="account">The output of the server settings.</param>
		/// <returns>True if the account was created.</returns>
		public static bool TryCreate(Uri serverUri, string username, string password, out AccountSettings account)
		{
			try
			{
				account = new AccountSettings(serverUri, username, password);
				account.GetContext();
			}
			catch (Exception)
			{
				account = null;
			}
			return account != null;
		}
		
        /// <summary>
        ///     Creates a context given the user account/password and URI to the world server.
        /// </summary>
        /// <returns>A valid WSContext.</returns>
        public WSContext GetContext()
        {
            var uri = ServerURI.ToString();

            return new WSContext(UserName, Password, uri);
        }

        /// <summary>
        ///     Checks the connection status to the world server.
        /// </summary>
        /// <returns>Null if the connection was successful, otherwise the exception that occurred.</returns>
        public Exception CheckConnectionStatus()
        {
            try
            {
                GetContext();
                ConnectionStatus = WorldServerConnectionStatus.Connected;
                return null;
            }
            catch (Exception e)
            {
                ConnectionStatus = WorldServerConnectionStatus.AuthenticationFailed;
                return e;
            }
        }

        public void SerializeAttributes(XMLArchive ar)
        {
            ID = ar.SerializeAttributeR(ID, "id");
            UserName = ar.SerializeAttributeR(UserName, "user");
            _EncryptedPassword = ar.SerializeAttributeR(_EncryptedPassword, "password");

            if (ar.IsStoring())
            {
                ar.WriteAttribute(ServerURI.ToString(), "address");
            }
            else
            {
                var data = "";
                ar.ReadAttribute(ref data, "address");

                Uri uri;
                if (Uri.TryCreate(data, UriKind.Absolute, out uri))
                {
                    ServerURI = uri;
                }
            }
        }

        public void SerializeData(XMLArchive ar) {}

        public bool ReadXmlChildElement(string name, XMLArchive ar)
        {
            return false;
        }

        /// <summary>
        ///     Outputs to a simple string of the URI the way it's to be displayed in the ListView.
        /// </summary>
        /// <returns>A string showing just the URI to the world server.</returns>
        public override string ToString()
        {
            return string.Format("{0}://{1}:{2}{3}", ServerURI.Scheme, ServerURI.Host,
                ServerURI.Port, ServerURI.LocalPath);
        }
    }
}
