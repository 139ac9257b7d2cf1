/*
 * Central access point to the cloud API. It keeps one CloudLoginConfig, signs the user in silently
 * or interactively, picks the account to work in, and sends authorised REST requests to the
 * configured API server. Login renews or obtains a token through CloudLogin, saves it, fetches the
 * account list and selects an account. PrepareRequest then builds an HttpClient carrying the
 * bearer token, tenant id and a trace id. The read and send methods report failures through
 * IsError and Error on the request and log them through CloudLogging. The generated Resources
 * class gives typed access to embedded images and strings.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudAccess
{
    public class LanguageCloudSupport
    {
        /// <summary>
        /// Starts with the production defaults; LoadConfig then overlays the values from the
        /// settings file.
        /// </summary>
        CloudLoginConfig Config = new CloudLoginConfig().GetDefault();
        /// <summary>
        /// When true, PrepareRequest caches its first HttpClient in Client, and later requests
        /// share it with the headers it was built with. New tokens, account switches and tenant
        /// overrides drop the cached client.
        /// </summary>
        public bool ReuseClient = false;
        HttpClient Client;

        public LanguageCloudSupport()
        {
            // Adds TLS 1.2 to whatever protocols the process already allows, without replacing
            // them.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            // Installs the embedded-assembly resolver before any method that needs the bundled
            // libraries runs.
            DllResolver.Init();
        }

        public CloudLoginConfig GetConfig()
        {
            return Config;
        }

        /// <summary>
        /// A missing file, another version or a read error resets auth and server to the defaults
        /// and writes a new file to the path Load computed. Values already copied from a file with
        /// another version stay in place.
        /// </summary>
        public void LoadConfig(string path)
        {
            if ( ! Config.Load(path) )
            {
                Config.GetDefault();
                Config.Save();
            }
        }

        public void SaveConfig()
        {
            Config.Save();
        }

        /// <summary>
        /// Loads the config and blocks until a silent login finishes. Returns null when the login
        /// fails, because Data is set only on success.
        /// </summary>
        public LCValidatedAcount TryLogin(string configPath)
        {
            LoadConfig(configPath);

            var loginTask = Login(false);
            loginTask.Wait();

            return loginTask.Result.Data;
        }

        /// <summary>
        /// The form creates and loads its own LanguageCloudSupport, so this instance's Config does
        /// not see the form's changes unless it reloads the file.
        /// </summary>
        public LCValidatedAcount ShowSetup(string configPath)
        {
            var form = new LanguageCloudSetupForm(configPath);
            return form.RunSetup();
        }
        /// <summary>
        /// With a valid or refreshable token, the stored account is checked first. A silent call
        /// returns that result even when the check failed, while showUI lets a failed check fall
        /// through to the interactive login. Without a usable token, a silent call ends with
        /// 'invalid token'. Sign-in errors and any exception end up in the returned response and
        /// are not thrown.
        /// </summary>
        public async Task<LCResponse<LCValidatedAcount>> Login(bool showUI = true)
        {
            var result = new LCResponse<LCValidatedAcount>();
            try
            {
                var login = new CloudLogin(Config.Auth);
                var newToken = await login.RenewToken(Config.Token);
                if (newToken.IsValid())
                {
                    // Client already logged in
                    var ret = await CheckCurrentAccount(newToken);
                    if (!showUI || !ret.IsError)
                    {
                        return ret;
                    }
                }

                if (!showUI)
                {
                    result.SetError("invalid token");
                    return result;
                }

                newToken = await login.Login();
                if (newToken.IsError)
                {
                    result.SetError(newToken.Error);
                    return result;
                }

                return await CheckCurrentAccount(newToken);
            }
            catch (Exception e)
            {
                result.SetError(e);
            }
            return result;
        }

        /// <summary>
        /// Compares token strings, so an unchanged token does not rewrite the file. A new token is
        /// saved and, with ReuseClient, drops the cached client, whose Authorization header still
        /// holds the old token.
        /// </summary>
        private void SetAndSaveNewToken(CloudToken token)
        {
            if (Config.Token.Token == null || ! Config.Token.Token.Equals(token.Token) )
            {
                Config.Token = token;
                Config.Save();
                if (ReuseClient)
                {
                    Client = null;
                }
            }
        }

        /// <summary>
        /// Clears and saves the token and account whatever the sign-out returns, because
        /// CloudLogin.Logout reports errors only in its result, which is ignored here.
        /// </summary>
        public async Task Logout()
        {
            var login = new CloudLogin(Config.Auth);
            await login.Logout();

            Config.Token = new CloudToken();
            Config.Account = new CloudAccount();
            Config.Save();
        }

        /// <summary>
        /// Saves the token first so the account request is sent with it. The account is chosen by
        /// stored id, or else the first in the list: with stored 'b' and accounts a and b it stays
        /// b, and with stored 'c' it becomes a. An empty list gives 'no accounts'. Once the list is
        /// read, SwitchAccount runs, so an empty list also clears the stored account.
        /// </summary>
        private async Task<LCResponse<LCValidatedAcount>> CheckCurrentAccount(CloudToken newToken)
        {
            SetAndSaveNewToken(newToken);

            var result = new LCResponse<LCValidatedAcount>();
            var accountResponse = await GetAccounts();
            if (accountResponse.IsError)
            {
                result.SetError(accountResponse.Error);
                return result;
            }

            var accounts = accountResponse.Data;
            var configAccount = GetCurrentAccount();

            LCAccount account = null;
            if (!string.IsNullOrEmpty(configAccount.LCAccountId))
            {
                account = accounts.Find(item => item.id.Equals(configAccount.LCAccountId));
            }
            if (account == null)
            {
                if (accounts.Count > 0)
                {
                    account = accounts[0];
                }
            }

            if (account == null)
            {
                result.SetError("no accounts");
            }
            else
            {
                result.SetData(new LCValidatedAcount()
                {
                    Account = account,
                    Accounts = accounts,
                });
            }

            SwitchAccount(account);

            return result;
        }

        public CloudAccount GetCurrentAccount()
        {
            return Config.Account;
        }

        public async Task<LCResponse<List<LCAccount>>> GetAccounts()
        {
            // The stored id is blanked so that PrepareRequest adds no X-LC-Tenant header from it,
            // and it is restored afterwards. A temporary override, or an already cached client,
            // still sends its tenant header.
            var previousId = Config.Account.LCAccountId;
            Config.Account.LCAccountId = null; // don't send the actual id

            var res = await ReadItems<LCAccount>("/accounts?fields=name,languageCloudUIBaseUrl");

            Config.Account.LCAccountId = previousId;

            return res;
        }

        /// <summary>
        /// A null account becomes an empty one, which clears the stored id, name and base URL. The
        /// change is not saved here.
        /// </summary>
        public void SwitchAccount(LCAccount account)
        {
            if (account == null)
            {
                account = new LCAccount();
            }

            Config.Account.Set(account);
            if (ReuseClient)
            {
                Client = null;
            }
        }

        /// <summary>
        /// Sets a tenant override that GetCurrentLCAccountId prefers over the stored account,
        /// without saving it. Passing null clears the override. Nothing happens when there is no
        /// override to clear, or when the id already equals the stored account and no override is set.
        /// </summary>
        public void SwitchAccountTemporary(string accountID = null)
        {
            if (accountID == null && Config.ForcedLCAccountID == null)
            {
                return;
            }

            if (accountID != null && Config.ForcedLCAccountID == null && accountID.Equals(Config.Account.LCAccountId))
            {
                return;
            }

            // The cached client carries the old X-LC-Tenant header, so it is dropped before the
            // override changes.
            if (ReuseClient)
            {
                Client = null;
            }

            Config.ForcedLCAccountID = accountID;
        }

        private string GetCurrentLCAccountId()
        {
            if (Config.ForcedLCAccountID != null)
            {
                return Config.ForcedLCAccountID;
            }

            return Config.Account.LCAccountId;
        }

        /// <summary>
        /// Builds the URL as ApiServer + '/public-api/v1' + request, for example with
        /// '/accounts?fields=...' appended after the API path. Without a token it returns an error
        /// and attaches no client. A new client gets the Bearer header, an X-LC-Tenant header when
        /// an account id is known, and a TR_ID of LoggingAppIdPrefix plus a new GUID; that value is
        /// also stored as uid for log lines. A reused client keeps the headers from its creation
        /// and leaves uid null.
        /// </summary>
        protected LCRequest<T> PrepareRequest<T>(string request)
        {
            var req = new LCRequest<T>()
            {
                request = Config.Server.ApiServer + "/public-api/v1" + request
            };

            var token = Config.Token.Token;
            if (string.IsNullOrEmpty(token))
            {
                req.SetError("Invalid token");
                LogError(req);
                return req;
            }

            var client = Client;
            if (client == null)
            {
                client = new HttpClient();
                req.client = client;
                req.client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                var accountId = GetCurrentLCAccountId();
                if (accountId != null)
                {
                    req.client.DefaultRequestHeaders.Add("X-LC-Tenant", accountId);
                }

                req.uid = $"{CloudLogging.LoggingAppIdPrefix}{Guid.NewGuid()}";
                req.client.DefaultRequestHeaders.Add("TR_ID", req.uid);


                if (ReuseClient)
                {
                    Client = client;
                }

            }
            else
            {
                req.client = client;
            }
            return req;
        }

        /// <summary>
        /// Tries to read the body as an LCError and reports its code and message. If the body is
        /// not JSON, or is empty so that deserialization yields null, the message falls back to the
        /// HTTP status name, for example 'Server returned the following code: NotFound'.
        /// </summary>
        private void RetreiveLCError<T>(LCRequest<T> request, HttpResponseMessage res, string jsonRes)
        {
            try
            {
                var err = JsonConvert.DeserializeObject<LCError>(jsonRes);
                request.SetError("Server returned " + err.errorCode + " code with the following message: " + err.message);
            }
            catch
            {
                request.SetError("Server returned the following code: " + res.StatusCode.ToString());
            }

            LogError(request);
        }

        private void RetrieveException<T>(LCRequest<T> request, Exception ex)
        {
            request.SetError(ex);
            LogError(request);
        }

        /// <summary>
        /// Writes one log entry per failure: the trace id and URL on the first line, then the error
        /// on a tab-indented second line.
        /// </summary>
        private void LogError<T>(LCRequest<T> request)
        {
            CloudLogging.Log($"{request.uid}\t{request.request}\n\t{request.Error}");
        }

        /// <summary>
        /// Sends a message built by the caller. A 200 or 201 body is deserialized into Data, and
        /// any other status becomes an error on request. On failure the default of T is returned,
        /// so callers must check request.IsError.
        /// </summary>
        protected async Task<T> SendRequest<T>(LCRequest<T> request, HttpRequestMessage httpRequest) // when a response is expected back
        {
            try
            {
                var response = await request.client.SendAsync(httpRequest);
                string jsonRes = await response.Content.ReadAsStringAsync();

                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created )
                {
                    var t = JsonConvert.DeserializeObject<T>(jsonRes);
                    request.SetData(t);
                }
                else
                {
                    RetreiveLCError(request, response, jsonRes);
                }
            }
            catch (Exception e)
            {
                RetrieveException(request, e);
            }

            return request.Data;
        }

        /// <summary>
        /// Sends POST or PUT with an empty body, and GET for any other method value, including
        /// lowercase names, because Equals is case-sensitive. Returns the body for 200, 201 or 202;
        /// otherwise it returns null after recording the error on req.
        /// </summary>
        private async Task<string> SendRequest<T>(LCRequest<T> req, string method = "GET") // only send command (result may be ignored)
        {
            try
            {
                HttpResponseMessage res = res = (method.Equals("POST")) ? await req.client.PostAsync(req.request, new StringContent(string.Empty))
                                    : (method.Equals("PUT")) ? await req.client.PutAsync(req.request, new StringContent(string.Empty))
                                    : await req.client.GetAsync(req.request);

                var jsonRes = await res.Content.ReadAsStringAsync();
                if (res.StatusCode == HttpStatusCode.OK || res.StatusCode == HttpStatusCode.Created || res.StatusCode == HttpStatusCode.Accepted)
                {
                    return jsonRes;
                }

                RetreiveLCError(req, res, jsonRes);

            }
            catch (Exception e)
            {
                RetrieveException(req, e);
            }

            return null;
        }

        /// <summary>
        /// Returns the raw body bytes on 200 or 201. For other statuses the body is read as text
        /// only to build the error message.
        /// </summary>
        protected async Task<LCRequest<byte[]>> ReadByteArray(string cmd)
        {
            var req = PrepareRequest<byte[]>(cmd);

            try
            {
                var res = await req.client.GetAsync(req.request);
                string jsonRes;
                if (res.StatusCode == HttpStatusCode.OK || res.StatusCode == HttpStatusCode.Created)
                {
                     var t = await res.Content.ReadAsByteArrayAsync();
                     req.SetData(t);
                     return req;
                }

                jsonRes =  res.Content.ReadAsStringAsync().Result;
                RetreiveLCError(req, res, jsonRes);
            }
            catch (Exception e)
            {
                RetrieveException(req, e);
            }
            return req;
        }

        /// <summary>
        /// Deserializes the whole response body as T. When SendRequest returned null, the error is
        /// already set and Data stays unset.
        /// </summary>
        protected async Task<LCRequest<T>> ReadItem<T>(string cmd, string method = "GET")
        {
            var req = PrepareRequest<T>(cmd);

            try
            {
                string jsonRes = await SendRequest(req, method);
                if (jsonRes != null)
                {
                    var t = JsonConvert.DeserializeObject<T>(jsonRes);
                    req.SetData(t);
                }
            }
            catch (Exception e)
            {
                RetrieveException(req, e);
            }
            return req;
        }
        /// <summary>
        /// Expects a JSON object whose 'items' array maps to List&lt;T&gt;, for example
        /// {"items":[{...}]}. A body without items ends as an error that includes the raw body. A
        /// body that is not a JSON object fails the JObject cast and ends as an error with the cast
        /// message. Options may first append query parameters, and a failed PrepareRequest returns
        /// before anything is sent.
        /// </summary>
        protected async Task<LCRequest<List<T>>> ReadItems<T>(string cmd, LCRequestOptions options = null)
        {
            if (options != null)
            {
                cmd = options.appendParams(cmd);
            }

            var req = PrepareRequest<List<T>>(cmd);
            if (req.IsError)
            {
                return req;
            }

            try
            {
                string jsonRes = await SendRequest(req);
                if (jsonRes == null)
                {
                    return req;
                }

                var allResObj = (JObject)JsonConvert.DeserializeObject(jsonRes);
                if (allResObj != null && allResObj.ContainsKey("items"))
                {
                    var items = (allResObj["items"]).ToObject<List<T>>();
                    if (items != null)
                    {
                        req.SetData(items);
                        return req;
                    }
                }

                throw new Exception($"Bad response, no items found [{jsonRes}]");
            }
            catch (Exception e)
            {
                RetrieveException(req, e);
            }
            return req;
        }
    }
    /// <summary>
    /// Generated, strongly typed accessor for the CloudAccess.Resources resource set.
    /// ResourceManager is created on first use, and a null Culture makes lookups use the current UI
    /// culture.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CloudAccess.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Icon appicon {
            get {
                object obj = ResourceManager.GetObject("appicon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Avatar {
            get {
                object obj = ResourceManager.GetObject("Avatar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bkg {
            get {
                object obj = ResourceManager.GetObject("bkg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string LoggedIn {
            get {
                return ResourceManager.GetString("LoggedIn", resourceCulture);
            }
        }
        
        internal static string notLoggedIn {
            get {
                return ResourceManager.GetString("notLoggedIn", resourceCulture);
            }
        }
        
        internal static string ResourceLangId {
            get {
                return ResourceManager.GetString("ResourceLangId", resourceCulture);
            }
        }
        
        internal static string Wait {
            get {
                return ResourceManager.GetString("Wait", resourceCulture);
            }
        }
    }
}
