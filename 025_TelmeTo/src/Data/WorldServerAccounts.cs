namespace TelmeTo.Data
{
    public interface IXMLSerialize
    {
        void SerializeAttributes(XMLArchive ar);
        void SerializeData(XMLArchive ar);
        bool ReadXmlChildElement(string name, XMLArchive ar);
    }

    /// <summary>
    ///     A container for the accounts settings in memory.
    /// </summary>
    public class WorldServerAccounts : System.Collections.Generic.List<AccountSettings>, IXMLSerialize
    {
		private const string SERVER = "server";

		/// <summary>
		///     Generates a complex hash code from all the settings.
		/// </summary>
		/// <returns>A hash code that can be used to verify if the configuration has changed.</returns>
		public override int GetHashCode()
		{
			int hashCode = base.GetHashCode();
			foreach (AccountSettings account in this)
			{
				hashCode += account.GetHashCode() + (account.UserName + "\n" + account.Password + "\n" + account.ServerURI).GetHashCode();
			}
			return hashCode;
		}

		/// <summary>
		///     Resets all the connection statuses so that they are no longer shown.
		/// </summary>
		public void ResetConnectionStatuses()
		{
			foreach (var settings in this)
			{
				settings.ConnectionStatus = WorldServerConnectionStatus.NotConnected;
			}
		}

		/// <summary>
		///     Finds an account respecting to an ID field.
		/// </summary>
		/// <param name="id">The ID to search for.</param>
		/// <returns>Null if the ID was not found, otherwise an account is returned.</returns>
		public AccountSettings FindAccountByID(string id)
		{
			foreach (var settings in this)
			{
				if (settings.ID == id)
					return settings;
			}
			return null;
		}

		public void SerializeAttributes(XMLArchive ar) {}
		public void SerializeData(XMLArchive ar)
		{
			if (ar.IsStoring())
			{
				foreach (var settings in this)
				{
					ar.WriteObject(settings, SERVER);
				} 
			}
			else
			{
				ar.ReadChildElements(this);
			}
		}      

		public bool ReadXmlChildElement(string name, XMLArchive ar)
		{
			if (name == SERVER)
			{
				var settings = new AccountSettings();
				ar.ReadObject(settings);
			    Add(settings);
				return true;
			}
			return false;
		}
    }

    /// <summary>
    ///     Represents the status of the server.
    /// </summary>
    public enum WorldServerConnectionStatus
    {
        /// <summary>
        ///     The world server is connected.
        /// </summary>
        Connected = 0,

        /// <summary>
        ///     The server connection failed since the authentication failed.
        /// </summary>
        AuthenticationFailed = 1,

        /// <summary>
        ///     The connection has not been checked.
        /// </summary>
        NotConnected = 2,
    };
}
