/*
 * Plain data types for cloud sign-in: auth endpoint settings, an access token with its expiry and
 * refresh token, the chosen account and the API server address. CloudAuth and CloudServer each
 * offer a production and a pre-production preset that overwrite their fields.
 */
using System;

namespace CloudAccess
{
    public class CloudAuth
    {
        public string Domain;
        public string ClientId;
        public string Audience;


        public void GetProd()
        {
            Domain      = "auth-prod.vendor.example";
            Audience    = "https://api.vendor.example";
            ClientId    = "YOUR_PROD_CLIENT_ID";
        }
        public void GetUat()
        {
            Domain      = "auth-preprod.vendor.example";
            Audience    = "https://api-preprod.vendor.example";
            ClientId    = "YOUR_UAT_CLIENT_ID";
        }

    }

    public class CloudToken : LCResponseError
	{
        public string   Token;
        public DateTime TokenExpiration;
        public string   RefreshToken;

        /// <summary>
        /// A token counts as valid only when it is non-empty and expires at least 30 minutes from
        /// now in local time. For example, a token expiring at 10:20 fails the check at 10:00, so
        /// RenewToken tries a refresh before the token actually runs out.
        /// </summary>
        public bool IsValid()
        {
            if (Token == null || Token.Length == 0)
                return false;

            var cutoff = DateTime.Now.AddMinutes(30);
            // An unset TokenExpiration is DateTime.MinValue, so a token whose expiry was never
            // filled in always fails here.
            if (TokenExpiration.CompareTo(cutoff) < 0)
                return false;

            return true;
        }
        public bool CanRefresh()
        {
            return !string.IsNullOrEmpty(RefreshToken);
        }

    }

    public class CloudAccount
    {
        public string Name;
        public string LCAccountId;

        /// <summary>
        /// Not persisted; it is filled only by Set from an LCAccount.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string BaseURL;

        public void Set(LCAccount account)
        {
            LCAccountId = account.id;
            Name = account.name;
            BaseURL = account.languageCloudUIBaseUrl;
        }

    }

    public class CloudServer
    {
        public string ApiServer { get; set; }

        public void GetUat()
        {
            ApiServer = "https://uat-lc-api.vendor.example";
        }
        public void GetProd()
        {
            ApiServer = "https://lc-api.vendor.example";
        }

        public void FixURL()
        {
            ApiServer = ApiServer.TrimEnd('/');
        }

    }
}
