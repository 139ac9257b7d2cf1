using System;

namespace DnBoxExportTarget
{
    /// <summary>
    /// The signed-in Box account and its OAuth tokens, saved with the per-user settings. Expires holds the
    /// lifetime in seconds and ExpiryDate the moment of expiry in DateTime ticks, both as strings.
    /// </summary>
    [Serializable()]
    public class Account
    {
        public string UserEmailAddress { get; set; }
        public string AuthToken { get; set; }
        public string RefreshToken { get; set; }
        public string RedirectUri { get; set; }
        public string Expires { get; set; }
        public string ExpiryDate { get; set; }
        public string TokenType { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public bool LoggedIn { get; set; }
    }
}
