/*
 * Holds the persisted sign-in state (auth settings, current token, selected account and server
 * URLs) and reads and writes it as JSON in settings.dat. CloudLoginConfig owns one instance of
 * each of the other classes. GetDefault fills in the production auth and server values, and Load
 * overlays the file's values onto the existing object. Save writes back to the path that Load
 * computed, so Load must run before Save. CloudToken decides whether a token is still usable or
 * can be refreshed.
 */
using Newtonsoft.Json;
using System;

namespace CloudAccess {
    public class CloudLoginConfig {
        private const int CurrentVersion = 1;

        public const string ApiPath = "/public-api/v1";
        private const string ConfigFileName = "settings.dat";
        private string ConfigFullPath;

        public int Version { get; set; }    // 1

        public CloudAuth Auth { get; set; }
        public CloudToken Token { get; set; }
        public CloudAccount Account { get; set; }
        public CloudServer Server { get; set; }

        /// <summary>
        /// Per-session tenant override; JsonIgnore keeps it out of the file.
        /// </summary>
        [JsonIgnore]
        public string ForcedLCAccountID;

        public CloudLoginConfig() {
            this.Auth = new CloudAuth();
            this.Token = new CloudToken();
            this.Account = new CloudAccount();
            this.Server = new CloudServer();
        }

        private CloudLoginConfig GetUat() {
            this.Auth.GetUat();
            this.Server.GetUat();
            return this;
        }

        private CloudLoginConfig GetProd() {
            this.Auth.GetProd();
            this.Server.GetProd();
            return this;
        }

        public CloudLoginConfig GetDefault() {
            return this.GetProd();
        }

        /// <summary>
        /// Combines the directory with settings.dat and remembers the full path before the
        /// existence check, so a later Save writes there even when the file did not exist. Returns
        /// false for a missing file, a Version other than 1, or any exception. In the version case
        /// PopulateObject has already copied the file's values in. On success the server URLs lose
        /// their trailing slashes.
        /// </summary>
        public bool Load(string path) {
            try {
                path = System.IO.Path.Combine(path, ConfigFileName);
                this.ConfigFullPath = path;

                if (!System.IO.File.Exists(path)) {
                    return false;
                }

                string json = System.IO.File.ReadAllText(path);
                JsonConvert.PopulateObject(json, this);
                if (this.Version != CurrentVersion) {
                    return false;
                }

                this.Server.FixURL();
                return true;
            } catch {
            }

            return false;
        }

        /// <summary>
        /// Stamps the current version, then writes indented JSON that leaves out null and default
        /// values; for example, a TokenExpiration that was never set is not written. Any exception
        /// is swallowed and nothing is saved, including a null path when Load was never called.
        /// </summary>
        public void Save() {
            try {
                var json = new JsonSerializerSettings {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore,
                    Formatting = Formatting.Indented
                };

                this.Version = CurrentVersion;
                string serializedContent = JsonConvert.SerializeObject(this, json);
                System.IO.File.WriteAllText(this.ConfigFullPath, serializedContent);
            } catch {
            }
        }
    }

    public class CloudAuth {
        public string Domain;
        public string ClientId;
        public string Audience;

        public void GetProd() {
            this.Domain = "auth-prod.example";
            this.Audience = "https://api.example";
            this.ClientId = "YOUR_PROD_CLIENT_ID";
        }

        public void GetUat() {
            this.Domain = "auth-preprod.example";
            this.Audience = "https://api-preprod.example";
            this.ClientId = "YOUR_UAT_CLIENT_ID";
        }
    }

    public class CloudToken : LCResponseError {
        public string Token;
        public DateTime TokenExpiration;
        public string RefreshToken;

        /// <summary>
        /// A token counts as valid only if it is non-empty and expires no earlier than 30 minutes
        /// from now. A token expiring in 20 minutes compares below DateTime.Now plus 30 minutes and
        /// is rejected, so RenewToken refreshes it early.
        /// </summary>
        public bool IsValid() {
            if (String.IsNullOrEmpty(Token)) {
                return false;
            }

            DateTime expirationDate = DateTime.Now.AddMinutes(30);

            int compareResult = TokenExpiration.CompareTo(expirationDate);
            if (compareResult < 0) {
                return false;
            }

            return true;
        }

        public bool CanRefresh() {
            return !String.IsNullOrEmpty(RefreshToken);
        }
    }

    public class CloudAccount {
        public string Name;
        public string LCAccountId;

        /// <summary>
        /// Not persisted; after a restart it stays null until Set is called with a server account.
        /// </summary>
        [JsonIgnore]
        public string BaseURL;

        // Server provided URL
        public void Set(LCAccount account) {
            this.LCAccountId = account.id;
            this.Name = account.name;
            this.BaseURL = account.languageCloudUIBaseUrl;
        }
    }

    public class CloudServer {
        public string ApiServer { get; set; }
        public string WebServer { get; set; }

        public void GetUat() {
            this.ApiServer = "https://uat-lc-api.example";
            this.WebServer = "https://uat-languagecloud.example";
        }

        public void GetProd() {
            this.ApiServer = "https://lc-api.example";
            this.WebServer = "https://languagecloud.example";
        }

        /// <summary>
        /// Removes every trailing slash, so a URL ending in '/' or '//' joins cleanly with the API
        /// path in PrepareRequest.
        /// </summary>
        public void FixURL() {
            char[] charsToTrim = { '/' };
            this.ApiServer = this.ApiServer.TrimEnd(charsToTrim);
            this.WebServer = this.WebServer.TrimEnd(charsToTrim);
        }

    }

}
