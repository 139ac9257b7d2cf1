/*
 * Signs in to a cloud service and calls its public REST API on behalf of a saved configuration.
 * Login first renews the stored token. If that fails and showUI is true, it falls back to an
 * interactive login. CheckCurrentAccount then saves the token, fetches the account list and
 * selects the saved account or the first one. Requests go through PrepareRequest, which builds the
 * URL and an HttpClient carrying the bearer token, tenant and trace headers. ReadItem, ReadItems
 * and ReadByteArray send the request, deserialize the result and record and log any failure on the
 * request object. When ReuseClient is true, one HttpClient is cached and dropped whenever the
 * token or account changes, because its headers are fixed when it is built.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using Microsoft.Win32;
using System.Windows.Forms;

namespace CloudAccess
{
    public class LanguageCloudSupport
    {
        /// <summary>
        /// Shared state for every method: token, account, server, auth settings and the forced
        /// tenant id all live here.
        /// </summary>
        CloudLoginConfig Config;

        /// <summary>
        /// When true, PrepareRequest caches the first client it builds, so all later requests share
        /// its bearer token, tenant header and TR_ID until something resets Client to null.
        /// </summary>
        public bool ReuseClient = false;
        HttpClient Client = null;

        public LanguageCloudSupport(string cloudConfigPath)
        {
            // Config takes whatever GetDefault returns; reading the saved file is left to
            // LoadConfig, which both TryLogin methods call first.
            Config = new CloudLoginConfig(cloudConfigPath).GetDefault();

            // The |= adds TLS 1.2 while keeping whatever protocols were already enabled.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            DllResolver.Init();
        }

        public CloudLoginConfig GetConfig()
        {
            return Config;
        }

        public void LoadConfig()
        {
            // When loading fails, GetDefault is applied to the existing object and the result is
            // saved, so a config file exists on the next run.
            if (!Config.Load())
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
        /// Silent login: showUI is false, so no window opens and an unrenewable token yields the
        /// error "invalid token".
        /// </summary>
        public async Task<LCResponse<LCValidatedAcount>> TryLoginAsync()
        {
            LoadConfig();
            return await Login(false);
        }

        /// <summary>
        /// Blocks on the task and returns only Data, so the caller cannot tell an error apart from
        /// the value Data holds after a failure.
        /// </summary>
        public LCValidatedAcount TryLogin()
        {
            LoadConfig();
            var t = Login(false);
            t.Wait();
            return t.Result.Data;
        }


        public LCValidatedAcount ShowSetup()
        {
            LanguageCloudSetupForm setup = new LanguageCloudSetupForm(Config.CloudConfigPath);
            return setup.RunSetup();
        }

        /// <summary>
        /// With showUI false, the result of checking a renewed valid token is returned whether it
        /// succeeded or not. With showUI true, only a success returns early; anything else falls
        /// through to the interactive login. Exceptions thrown anywhere become the result's error.
        /// </summary>
        public async Task<LCResponse<LCValidatedAcount>> Login(bool showUI = true)
        {
            LCResponse<LCValidatedAcount> result = new LCResponse<LCValidatedAcount>();
            try
            {
                CloudLogin login = new CloudLogin(Config.Auth, Config.CloudConfigPath);

                CloudToken token = await login.RenewToken(Config.Token);
                if (token.IsValid())
                {
                    var res = await CheckCurrentAccount(token);
                    // For example, with showUI true, a valid token whose account list cannot be
                    // fetched still leads to an interactive login.
                    if (!showUI || !res.IsError)
                        return res;
                }

                if (!showUI)
                {
                    result.SetError("invalid token");
                    return result;
                }

                token = await login.Login();

                if (token.IsError)
                {
                    result.SetError(token.Error);
                    return result;
                }

                return await CheckCurrentAccount(token);

            }
            catch (Exception ex)
            {
                result.SetError(ex);
            }
            return result;
        }

        /// <summary>
        /// Saves only when the token string changed, and a null stored token always counts as
        /// changed. The cached client is dropped because it still carries the old bearer header.
        /// </summary>
        private void SetAndSaveNewToken(CloudToken token)
        {
            if (Config.Token.Token == null || !Config.Token.Token.Equals(token.Token))
            {
                Config.Token = token;
                Config.Save();
                if (ReuseClient)
                    Client = null;
            }
        }

        /// <summary>
        /// After the remote logout, token and account are replaced with empty objects and written
        /// to disk.
        /// </summary>
        public async Task Logout()
        {
            CloudLogin login = new CloudLogin(Config.Auth, Config.CloudConfigPath);
            await login.Logout();

            Config.Token = new CloudToken();
            Config.Account = new CloudAccount();
            Config.Save();
        }



        /// <summary>
        /// The token must be stored first because GetAccounts builds its request from Config.Token.
        /// Account choice follows this order: the saved id if it is still listed, otherwise the
        /// first account, otherwise the error "no accounts".
        /// </summary>
        private async Task<LCResponse<LCValidatedAcount>> CheckCurrentAccount(CloudToken newToken)
        {
            SetAndSaveNewToken(newToken);

            LCResponse<LCValidatedAcount> result = new LCResponse<LCValidatedAcount>();

            var req = await GetAccounts();
            if (req.IsError)
            {
                result.SetError(req.Error);
                return result;
            }

            List<LCAccount> accounts = req.Data;

            CloudAccount configAccount = GetCurrentAccount();

            LCAccount account = null;

            if (!string.IsNullOrEmpty(configAccount.LCAccountId))
            {
                // Find returns null when the saved id is no longer listed, and then the first
                // account is used instead.
                account = accounts.Find(item => item.id.Equals(configAccount.LCAccountId));
            }

            if (account == null && accounts.Count > 0)
            {
                account = accounts[0];
            }

            if (account == null)
                result.SetError("no accounts");
            else
            {
                result.SetData(new LCValidatedAcount() { Account = account, Accounts = accounts });
            }


            // Runs even when no account was found; SwitchAccount then stores an empty LCAccount.
            SwitchAccount(account);
            return result;
        }

        public CloudAccount GetCurrentAccount()
        {
            return Config.Account;
        }

        /// <summary>
        /// The saved id is blanked while the request is built, so a new client gets no X-LC-Tenant
        /// header from it, though a forced tenant id still applies. The id is restored afterwards.
        /// ReadItems catches its own exceptions, so the restore line is reached.
        /// </summary>
        public async Task<LCResponse<List<LCAccount>>> GetAccounts()
        {
            string save = Config.Account.LCAccountId;
            Config.Account.LCAccountId = null;
            var req = await ReadItems<LCAccount>("/accounts?fields=name,languageCloudUIBaseUrl");
            Config.Account.LCAccountId = save;
            return req;
        }

        /// <summary>
        /// Null is replaced by an empty account, which clears the saved account data. The cached
        /// client is dropped so the next request carries the new tenant.
        /// </summary>
        public void SwitchAccount(LCAccount account)
        {
            if (account == null)
                account = new LCAccount();

            Config.Account.Set(account);
            if (ReuseClient)
                Client = null;
        }

        /// <summary>
        /// Sets an override tenant used by later requests without changing the saved account.
        /// Passing null, or the saved account's id, clears an existing override; it returns early
        /// when there is nothing to clear.
        /// </summary>
        public void SwitchAccountTemporary(string accountID = null)
        {
            if (accountID == null)
            {
                if (Config.ForcedLCAccountID == null)
                {
                    return;
                }
            }
            else if (accountID.Equals(Config.Account.LCAccountId))
            {
                if (Config.ForcedLCAccountID == null)
                {
                    return;
                }
                accountID = null;
            }

            // The cached client's tenant header was fixed when it was built, so it must be rebuilt
            // for the new override to take effect.
            if (ReuseClient)
                Client = null;
            Config.ForcedLCAccountID = accountID;
        }

        /// <summary>
        /// A forced tenant id takes precedence over the saved account's id.
        /// </summary>
        private string GetCurrentLCAccountId()
        {
            if (Config.ForcedLCAccountID != null)
                return Config.ForcedLCAccountID;

            return Config.Account.LCAccountId;
        }

        #region Language Cloud
        /// <summary>
        /// For example, "/accounts?x" becomes ApiServer + "/public-api/v1/accounts?x". With no
        /// token, the result carries the error "Invalid token" and no client, which is why
        /// ReadItems checks IsError before sending.
        /// </summary>
        protected LCRequest<T> PrepareRequest<T>(string request)
        {
            LCRequest<T> result = new LCRequest<T>();
            result.request = Config.Server.ApiServer + "/public-api/v1" + request;

            string token = Config.Token.Token;
            if (string.IsNullOrEmpty(token))
            {
                result.SetError("Invalid token");
                LogError(result);
                return result;
            }
            HttpClient client = Client;

            if (client == null)
            {
                client = new HttpClient();
                result.client = client;

                result.client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                
                string current = GetCurrentLCAccountId();
                if (current != null)
                    result.client.DefaultRequestHeaders.Add("X-LC-Tenant", current);

                // A fresh trace id is made per new client and printed by LogError, so log lines
                // can be tied to the TR_ID header sent. A reused client keeps its first id.
                result.uid = $"{CloudLogging.LoggingAppIdPrefix}{Guid.NewGuid()}";
                result.client.DefaultRequestHeaders.Add("TR_ID", result.uid);

                if (ReuseClient)
                    Client = client;
            }
            else
                result.client = client;

            return result;
        }

        /// <summary>
        /// Reads the server's JSON error body into a message carrying its errorCode. If the body
        /// cannot be parsed, or has no details list so that the foreach throws, the catch falls
        /// back to the HTTP status code. Either way the error is logged.
        /// </summary>
        private void RetreiveLCError<T>(LCRequest<T> request, HttpResponseMessage res, string jsonRes)
        {
            try
            {
                LCError lcError = JsonConvert.DeserializeObject<LCError>(jsonRes);
                string details = GetErrorDetails(lcError);
                request.SetError($"Server returned {lcError.errorCode} code with the following message: {lcError.message}\n{details}", lcError.errorCode);
            }
            catch
            {
                request.SetError($"Server returned the following code: {res.StatusCode.ToString()}");
            }

            LogError(request);
        }

        /// <summary>
        /// Produces one line per detail, for example "name: a code: b value: c\n". An empty list
        /// gives "".
        /// </summary>
        private string GetErrorDetails(LCError error)
        {
            string details = "";
            foreach (var item in error.details)
            {
                details += "name: " + item.name + " code: " + item.code + " value: " + item.value + "\n";
            }
            return details;
        }

        private void RetrieveException<T>(LCRequest<T> request, Exception ex)
        {
            request.SetError(ex);
            LogError(request);
        }

        private void LogError<T>(LCRequest<T> request)
        {
            CloudLogging.Log($"{request.uid}\t{request.request}\n\t" + request.Error);
        }

        /// <summary>
        /// Sends a caller-built message. On 200 or 201 the body is deserialized into T; otherwise,
        /// or on exception, the error is recorded on request. It returns request.Data in every
        /// case.
        /// </summary>
        protected async Task<T> SendRequest<T>(LCRequest<T> request, HttpRequestMessage httpRequest)
        {
            try
            {
                var res = await request.client.SendAsync(httpRequest);
                string jsonRes = await res.Content.ReadAsStringAsync();
                if (res.StatusCode == HttpStatusCode.OK || res.StatusCode == HttpStatusCode.Created)
                {
                    T data = JsonConvert.DeserializeObject<T>(jsonRes);
                    request.SetData(data);
                }
                else
                {
                    RetreiveLCError(request, res, jsonRes);
                }
            }
            catch (Exception ex)
            {
                RetrieveException(request, ex);
            }
            return request.Data;
        }

        /// <summary>
        /// "POST" and "PUT" send an empty string body, and any other method string performs a GET.
        /// It returns the raw body on 200, 201 or 202; otherwise it records the error and returns
        /// null.
        /// </summary>
        private async Task<string> SendRequest<T>(LCRequest<T> req, string method = "GET")
        {
            try
            {
                HttpResponseMessage res;
                if (method.Equals("POST"))
                {
                    res = await req.client.PostAsync(req.request, new StringContent(string.Empty));
                }
                else if (method.Equals("PUT"))
                {
                    res = await req.client.PutAsync(req.request, new StringContent(string.Empty));
                }
                else
                {
                    res = await req.client.GetAsync(req.request);
                }

                string jsonRes = await res.Content.ReadAsStringAsync();

                if (res.StatusCode == HttpStatusCode.OK || res.StatusCode == HttpStatusCode.Created || res.StatusCode == HttpStatusCode.Accepted)
                {
                    return jsonRes;
                }

                RetreiveLCError(req, res, jsonRes);

            }
            catch (Exception ex)
            {
                RetrieveException(req, ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the raw response bytes on success. On failure the error body is read
        /// synchronously through .Result before being parsed.
        /// </summary>
        protected async Task<LCRequest<byte[]>> ReadByteArray(string cmd)
        {
            var req = PrepareRequest<byte[]>(cmd);
            try
            {
                var res = await req.client.GetAsync(req.request);
                if (res.StatusCode == HttpStatusCode.OK || res.StatusCode == HttpStatusCode.Created)
                {
                    byte[] data = await res.Content.ReadAsByteArrayAsync();
                    req.SetData(data);
                }
                else
                {
                    string jsonRes = res.Content.ReadAsStringAsync().Result;
                    RetreiveLCError(req, res, jsonRes);
                }
            }
            catch (Exception ex)
            {
                RetrieveException(req, ex);
            }
            return req;
        }


        /// <summary>
        /// A null body means SendRequest has already recorded the error. Deserialization failures
        /// are caught and recorded as well.
        /// </summary>
        protected async Task<LCRequest<T>> ReadItem<T>(string cmd, string method = "GET")
        {
            var req = PrepareRequest<T>(cmd);
            try
            {
                string jsonRes = await SendRequest(req, method);
                if (jsonRes != null)
                {
                    T data = JsonConvert.DeserializeObject<T>(jsonRes);
                    req.SetData(data);
                }
            }
            catch (Exception ex)
            {
                RetrieveException(req, ex);
            }
            return req;
        }

        /// <summary>
        /// The response must be a JSON object holding an "items" array, for example
        /// {"items":[...]}. Options are appended to cmd before the URL is built.
        /// </summary>
        protected async Task<LCRequest<List<T>>> ReadItems<T>(string cmd, LCRequestOptions options = null)
        {
            if (options != null) cmd = options.appendParams(cmd);

            var req = PrepareRequest<List<T>>(cmd);
            if (req.IsError)
                return req;

            try
            {
                string jsonRes = await SendRequest(req);
                if (jsonRes != null)
                {

                    // A top-level JSON array makes this cast throw, and the catch records that as
                    // the error.
                    JObject pr = (JObject)JsonConvert.DeserializeObject(jsonRes);

                    if (pr != null)
                    {
                        if (pr.ContainsKey("items"))
                        {
                            List<T> data = pr["items"].ToObject<List<T>>();

                            if (data != null)
                            {
                                req.SetData(data);
                                return req;
                            }
                        }

                    }

                    // Reached when the body parses to null, lacks "items" or converts to null. The
                    // raw body is included in the message, and the exception is caught below.
                    throw new Exception($"Bad response, no items found [{jsonRes}]");
                }
            }
            catch (Exception ex)
            {
                RetrieveException(req, ex);
            }
            return req;
        }

        #endregion
    }
}
