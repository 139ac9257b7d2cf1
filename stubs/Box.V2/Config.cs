// Stand-in for the Box SDK's configuration (Box.V2.Config): client id, secret and redirect address of the sign-in.
using System;

namespace Box.V2.Config
{
    public class BoxConfig
    {
        public BoxConfig(string clientId, string clientSecret, Uri redirectUri)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            RedirectUri = redirectUri;
        }

        public string ClientId { get; private set; }
        public string ClientSecret { get; private set; }
        public Uri RedirectUri { get; private set; }

        /// <summary>The authorize address the sign-in window opens.</summary>
        public Uri AuthCodeUri
        {
            get { return new Uri("https://account.box.com/api/oauth2/authorize?response_type=code&client_id=" + Uri.EscapeDataString(ClientId ?? "") + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri?.AbsoluteUri ?? "")); }
        }
    }
}
