/*
 * Wraps the Box SDK client behind the connector contract: OAuth sign-in, token refresh and logout,
 * folder listing and creation, file metadata, upload with a preflight check, download, delete and
 * current-user lookup. Most operations first check the settings dictionary and their ids, then get
 * a client from GetClient, call one Box manager, convert the result through
 * BoxContentServiceHelper and wrap any failure in ConnectorException. The client field is shared
 * between calls. ApplySettings or the first token-bearing GetClient call fills it, and later
 * token-bearing calls reuse it. SDK session events are relayed through AccessTokenExpired and
 * SessionAuthenticated.
 */
using Box.V2;
using Box.V2.Auth;
using Box.V2.Config;
using Box.V2.Exceptions;
using Box.V2.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Garletor.Lc.Connector.BoxConnectorService.Contract;
using Garletor.Lc.Connector.Common.Contract.Authorization;
using Garletor.Lc.Connector.Common.Contract.ConnectedInfo;
using Garletor.Lc.Connector.Common.Contract.Exception;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Garletor.Lc.Connector.BoxConnectorService
{
    public class BoxContentService : IBoxContentService
    {
        /// <summary>
        /// Box identifies the root folder by id "0".
        /// </summary>
        const string RootFolderId = "0";
        /// <summary>
        /// Client shared by all operations. GetClient keeps it while the settings carry tokens, and
        /// replaces it whenever they do not.
        /// </summary>
        BoxClient client;

        /// <summary>
        /// Raised when the SDK reports the session invalidated, through Auth_SessionInvalidated.
        /// </summary>
        public event EventHandler AccessTokenExpired;
        public event EventHandler SessionAuthenticated;
        #region IBoxContentService

        /// <summary>
        /// Exchanges an authorization code for tokens. Both handlers are attached before
        /// AuthenticateAsync runs, so the SessionAuthenticated event fired during the exchange
        /// reaches this class's subscribers.
        /// </summary>
        public async Task<OAuthToken> Authenticate(IDictionary<string, string> settings, string code, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A blank code or empty settings fails before any client is built or any request is
            // sent.
            if (string.IsNullOrWhiteSpace(code) || settings == null || settings.Count == 0)
            {
                throw new ConnectorException(string.Format("Authentication failed code={0}", code));
            }
            try
            {
                BoxClient boxClient = GetClient(settings);
                boxClient.Auth.SessionInvalidated += Auth_SessionInvalidated;
                boxClient.Auth.SessionAuthenticated += Auth_SessionAuthenticated;
                var session = await boxClient.Auth.AuthenticateAsync(code).ConfigureAwait(false);


                // The returned token's ExpiryDate is computed by the helper from the time of
                // conversion.
                return BoxContentServiceHelper.Convert(session);
            }
            catch (Exception ex)
            {
                // Every failure, including missing settings keys and SDK errors, comes out as
                // ConnectorException with the original kept as the inner exception.
                throw new ConnectorException(string.Format("Authenticate code={0}", code), ex);
            }
        }

        private void Auth_SessionAuthenticated(object sender, SessionAuthenticatedEventArgs e)
        {
            SessionAuthenticated?.Invoke(sender, e);
        }

        private void Auth_SessionInvalidated(object sender, EventArgs e)
        {
            AccessTokenExpired?.Invoke(sender, e);
        }

        /// <summary>
        /// Passes the given token to the SDK's RefreshAccessTokenAsync on the client from
        /// GetClient, and converts the new session into an OAuthToken.
        /// </summary>
        public async Task<OAuthToken> RefreshToken(IDictionary<string, string> settings, string accessToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (string.IsNullOrWhiteSpace(accessToken) || settings == null || settings.Count == 0)
            {
                throw new ConnectorException(string.Format("RefreshToken failed: {0}", accessToken));
            }
            try
            {
                var session = await GetClient(settings).Auth.RefreshAccessTokenAsync(accessToken);

                return BoxContentServiceHelper.Convert(session);
            }
            catch (Exception ex)
            {
                throw new ConnectorException("RefreshToken failed: ", ex);
            }

        }

        /// <summary>
        /// Logs out the session held by the client that GetClient returns for these settings.
        /// </summary>
        public async Task Disconnect(IDictionary<string, string> settings, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (settings == null || settings.Count == 0)
            {
                throw new ConnectorException("Disconnect failed settings is null or empty");
            }
            try
            {
                await GetClient(settings).Auth.LogoutAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ConnectorException("Disconnect", ex);
            }

        }

        /// <summary>
        /// Returns the Box download stream to the caller unread, so disposing it is the caller's
        /// job. The ten-hour timeout gives long transfers room to finish.
        /// </summary>
        public async Task<Stream> Download(IDictionary<string, string> settings, string fileId, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (settings == null || settings.Count == 0 || string.IsNullOrWhiteSpace(fileId))
            {
                throw new ConnectorException(string.Format("Download failed settings={0} fileId={1}", settings?.Count, fileId));
            }

            try
            {
                var stream = await GetClient(settings).FilesManager.DownloadStreamAsync(fileId, timeout: TimeSpan.FromHours(10)).ConfigureAwait(false);

                return stream;
            }
            catch (Exception ex)
            {
                throw new ConnectorException(string.Format("Download fileId={0}", fileId), ex);
            }


        }

        /// <summary>
        /// Builds the Box authorization URL locally from client_id, client_secret and the redirect
        /// uri, with no network call. A missing key throws KeyNotFoundException, which is wrapped.
        /// </summary>
        public Task<Uri> GetAuthenticationUrl(IDictionary<string, string> settings, Uri uri, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (settings == null || settings.Count == 0)
            {
                throw new ConnectorException("GetAuthenticationUrl failed settings is null or empty");
            }
            try
            {
                var authUri = new BoxConfig(settings["client_id"],
                    settings["client_secret"],
                    uri
                    ).AuthCodeUri;

                // The work is synchronous, so the result is returned as an already completed task.
                return Task.FromResult(authUri);
            }
            catch (Exception ex)
            {
                throw new ConnectorException(string.Format("GetAuthenticationUrl uri={0}", uri.AbsoluteUri), ex);
            }
        }

        public async Task<ConnectedFile> GetFileInfo(IDictionary<string, string> settings, string fileId)
        {
            if (settings == null || settings.Count == 0 || string.IsNullOrWhiteSpace(fileId))
            {
                throw new ConnectorException(string.Format("GetFileInfo failed settings={0} fileId={1}", settings?.Count, fileId));
            }

            try
            {
                // One metadata request; the response is mapped to a ConnectedFile.
                var filePath = await GetClient(settings).FilesManager.GetInformationAsync(fileId).ConfigureAwait(false);
                return BoxContentServiceHelper.Convert(filePath);
            }
            catch (Exception ex)
            {
                throw new ConnectorException(string.Format("GetFileInfo fileId={0}", fileId), ex);
            }

        }

        /// <summary>
        /// Fetches file metadata and, when the response has no PathCollection, asks again by the id
        /// Box returned. The second response is used as it is, even if it still has none.
        /// </summary>
        public async Task<ConnectedFile> GetFileInfoRecursive(IDictionary<string, string> settings, string fileId)
        {
            if (settings == null || settings.Count == 0 || string.IsNullOrWhiteSpace(fileId))
            {
                throw new ConnectorException(string.Format("GetFileInfoRecursive failed settings={0} fileId={1}", settings?.Count, fileId));
            }

            try
            {
                var client = GetClient(settings);
                var filePath = await client.FilesManager.GetInformationAsync(fileId).ConfigureAwait(false);
                if (filePath.PathCollection == null)
                {
                    filePath = await client.FilesManager.GetInformationAsync(filePath.Id).ConfigureAwait(false);
                }
                return BoxContentServiceHelper.Convert(filePath);
            }
            catch (Exception ex)
            {
                throw new ConnectorException(string.Format("GetFileInfoRecursive fileId={0}", fileId), ex);
            }

        }

        public async Task<ConnectedFolder> GetFolderInfo(IDictionary<string, string> settings, string folderId)
        {
            if (settings == null || settings.Count == 0 || string.IsNullOrWhiteSpace(folderId))
            {
                throw new ConnectorException(string.Format("GetFolderInfo failed settings={0} folderId={1}", settings?.Count, folderId));
            }

            try
            {
                var folder = await GetClient(settings).FoldersManager.GetInformationAsync(folderId).ConfigureAwait(false);
                return BoxContentServiceHelper.Convert(folder);

            }
            catch (Exception ex)
            {
                throw new ConnectorException(string.Format("GetFolderInfo folderId={0}", folderId), ex);
            }

        }

        /// <summary>
        /// Creates a folder named folderName directly under parentId and returns the new folder
        /// mapped to a ConnectedFolder.
        /// </summary>
        public async Task<ConnectedFolder> CreateFolder(IDictionary<string, string> settings, string parentId, string folderName)
        {
            if (settings == null || settings.Count == 0 || string.IsNullOrWhiteSpace(parentId) || string.IsNullOrWhiteSpace(folderName))
            {
                throw new ConnectorException(string.Format("GetFolderInfo failed settings={0} folderId={1}", settings?.Count, parentId));
            }

            try
            {
                var client = GetClient(settings);
                // The parent is typed explicitly as a folder, as the Box create-folder request
                // expects.
                var mySpecialFolder = new BoxFolderRequest()
                {
                    Name = folderName,
                    Parent = new BoxRequestEntity()
                    {
                        Id = parentId,
                        Type = BoxType.folder
                    }
                };
                var folderInfo = await client.FoldersManager.CreateAsync(mySpecialFolder).ConfigureAwait(false);

                return BoxContentServiceHelper.Convert(folderInfo);
            }
            catch (Exception ex)
            {
                throw new ConnectorException(string.Format("CreateFolder parentId={0}", parentId), ex);
            }


        }

        /// <summary>
        /// Lists the children of a folder from the item collection that comes back with the
        /// folder's own information, rather than through a separate listing call.
        /// </summary>
        public async Task<IList<ConnectedFileSystemEntry>> GetFolderOrFileList(
                IDictionary<string, string> settings,
                string folderId,
                CancellationToken cancellationToken = default(CancellationToken))
        {
            if (settings == null || settings.Count == 0 || string.IsNullOrWhiteSpace(folderId))
            {
                throw new ConnectorException(string.Format("GetFolderOrFileList failed settings={0} folderId={1}", settings?.Count, folderId));
            }

            try
            {

                var folder = await GetClient(settings).FoldersManager.GetInformationAsync(string.IsNullOrWhiteSpace(folderId) ? "0" : folderId).ConfigureAwait(false);
                // Only the entries present in this single response are converted. The helper drops
                // any entry that is neither a file nor a folder.
                return BoxContentServiceHelper.Convert(folder.ItemCollection.Entries);
            }
            catch (Exception ex)
            {
                throw new ConnectorException(string.Format("GetFolderOrFileList folderId={0}", folderId), ex);
            }
        }


        /// <summary>
        /// Always reports the connection as valid without contacting Box or checking any token.
        /// </summary>
        public Task<bool> IsConnectionValid(CancellationToken cancellationToken = default(CancellationToken))
        {

            return Task.FromResult(true);

        }

        /// <summary>
        /// Asks Box through a preflight check whether a file with this name could be uploaded into
        /// the parent folder. No content is sent; the answer is the check's Success flag.
        /// </summary>
        public async Task<bool> CanUploadFile(
            IDictionary<string, string> settings,
            string fileName,
            string parentFolderId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (settings == null || settings.Count == 0 || string.IsNullOrWhiteSpace(parentFolderId) || string.IsNullOrWhiteSpace(fileName))
            {
                throw new ConnectorException(string.Format("UploadFile failed settings={0} parentFolderId={1} originalFileName={2}",
                    settings?.Count,
                    parentFolderId, fileName));
            }
            try
            {
                var client = GetClient(settings);
                var newFile = new BoxPreflightCheckRequest()
                {
                    Name = fileName,
                    Parent = new BoxRequestEntity()
                    {
                        Id = parentFolderId
                    }
                };
                var preflight = await client.FilesManager.PreflightCheck(newFile).ConfigureAwait(false);
                return preflight.Success;
            }
            catch (Exception ex)
            {
                // The SDK error text is reduced to its JSON "message" value when it parses as
                // JSON. Unlike the other methods, the original exception is not attached.
                throw new ConnectorException(extractErrorMessageFromException(ex));
            }


        }

        /// <param name="originalFileName">Full path</param>
        public async Task<ConnectedFile> UploadFile(
            IDictionary<string, string> settings,
            string parentFolderId,
            string originalFileName,
            Stream content,
            string cultureCode = "",
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Reading content.Length requires a seekable stream. A non-seekable stream throws
            // NotSupportedException here, outside the try, so it is not wrapped.
            if (settings == null || settings.Count == 0 || string.IsNullOrWhiteSpace(parentFolderId) || string.IsNullOrWhiteSpace(originalFileName) || content == null || content.Length == 0)
            {
                throw new ConnectorException(string.Format("UploadFile failed settings={0} parentFolderId={1} originalFileName={2} cultureCode={3} content is invalid={4}",
                    settings?.Count,
                    parentFolderId, originalFileName, cultureCode, content?.Length == 0));
            }
            try
            {
                var client = GetClient(settings);
                var fileName = originalFileName;
                // With a culture code, the language is inserted before the extension, for example
                // "report.docx" with "de" becomes "report_de.docx".
                if (!string.IsNullOrWhiteSpace(cultureCode))
                {
                    fileName = AddLanguageToFileName(originalFileName, cultureCode);
                }

                // Only the name part of the possibly full path is sent to Box. With
                // setStreamPositionToZero false, the upload starts from the stream's current
                // position, so the caller must position it first.
                var file = await client.FilesManager
                    .UploadAsync(new BoxFileRequest()
                    {
                        Name = Path.GetFileName(fileName),
                        Parent = new BoxRequestEntity() { Id = parentFolderId },
                    }, content, timeout: TimeSpan.FromHours(10), setStreamPositionToZero: false).ConfigureAwait(false);

                return BoxContentServiceHelper.Convert(file);
            }
            catch (Exception ex)
            {
                throw new ConnectorException(string.Format("UploadFile failed settings={0} parentFolderId={1} originalFileName={2} cultureCode={3} content is invalid={4}",
                      settings?.Count,
                      parentFolderId, originalFileName, cultureCode, content?.Length == 0), ex);
            }
        }

        /// <summary>
        /// Deletes by id and returns the SDK's boolean result. Only the settings are checked;
        /// fileId is passed on as given.
        /// </summary>
        public async Task<bool> DeleteFile(string fileId, IDictionary<string, string> settings)
        {
            if (settings == null || settings.Count == 0)
            {
                throw new ConnectorException(string.Format("DeleteFile failed settings={0} ", settings?.Count));
            }

            try
            {
                var file = await GetClient(settings).FilesManager.DeleteAsync(fileId).ConfigureAwait(false);
                return file;
            }
            catch (Exception ex)
            {
                throw new ConnectorException(string.Format("DeleteFile failed settings={0}",
                      settings?.Count), ex);
            }
        }


        /// <summary>
        /// Returns the Box user record for whoever the client is signed in as.
        /// </summary>
        public async Task<BoxUser> GetUserCurrentData(IDictionary<string, string> settings)
        {
            if (settings == null || settings.Count == 0 )
            {
                throw new ConnectorException(string.Format("GetUserCurrentData failed settings={0} ", settings?.Count));
            }

            try
            {
                var user = await GetClient(settings).UsersManager.GetCurrentUserInformationAsync().ConfigureAwait(false);
                return user;
            }
            catch (Exception ex)
            {
                throw new ConnectorException(string.Format("GetUserCurrentData failed settings={0}",
                      settings?.Count), ex);
            }
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Inserts "_" plus the language code between the file's base name and its extension,
        /// keeping the directory part. Trace: "docs/report.docx" with "de-DE" gives fileName
        /// "report.docx" and prefix "docs/", then Path.Combine yields "docs/report_de-DE.docx". A
        /// name with no extension, such as "notes", becomes "notes_de-DE".
        /// </summary>
        private string AddLanguageToFileName(string originalFullName, string languageCode)
        {
            if (string.IsNullOrWhiteSpace(originalFullName))
            {
                throw new ArgumentNullException("originalFullName");
            }
            if (string.IsNullOrWhiteSpace(languageCode))
            {
                throw new ArgumentNullException("languageCode");
            }

            var fileName = Path.GetFileName(originalFullName);
            var path = Path.Combine(originalFullName.Substring(0, originalFullName.Length - fileName.Length), Path.GetFileNameWithoutExtension(fileName) + $"_{languageCode}" + Path.GetExtension(fileName));
            return path;
        }

        /// <summary>
        /// Builds the shared client up front. With stored access and refresh tokens, the client
        /// starts from a session made of them and needs client_id, client_secret, redirect_uri and
        /// token_type. Otherwise the client has no session and no redirect uri. Only
        /// SessionInvalidated is hooked here.
        /// </summary>
        public void ApplySettings(IDictionary<string, string> settings)
        {
            if (settings.ContainsKey("access_token") && settings.ContainsKey("refresh_token"))
            {
                var config = new BoxConfig(settings["client_id"],
                   settings["client_secret"],
                    new Uri(settings["redirect_uri"])
                    );
                // expiry_date is read as DateTime ticks. Without it, expires_in seconds are
                // counted from now: "3600" yields an expiry one hour ahead, and the session gets
                // about 3599 seconds, because the cast to int truncates.
                var expiryDate = settings.ContainsKey("expiry_date") ? new DateTime(long.Parse(settings["expiry_date"])) : DateTime.UtcNow.AddSeconds(long.Parse(settings["expires_in"]));
                OAuthSession initialSession = new OAuthSession(settings["access_token"],
                    settings["refresh_token"],
                    (int)expiryDate.Subtract(DateTime.UtcNow).TotalSeconds,
                      settings["token_type"]);


                client = new BoxClient(config, initialSession);
            }
            else
            {
                var config = new BoxConfig(settings["client_id"],
                  settings["client_secret"],
                   null
                   );
                client = new BoxClient(config);
            }
            client.Auth.SessionInvalidated += Auth_SessionInvalidated;
        }

        /// <summary>
        /// Returns the client for the given settings. With tokens, the settings are still parsed on
        /// every call, so a missing key or a bad number throws even when the cached client is
        /// returned. The session built from them is used only while no client exists yet.
        /// </summary>
        private BoxClient GetClient(IDictionary<string, string> settings)
        {
            if (settings.ContainsKey("access_token") && settings.ContainsKey("refresh_token"))
            {
                var config = new BoxConfig(settings["client_id"],
                    settings["client_secret"],
                    new Uri(settings["redirect_uri"])
                    );
                var expiryDate = settings.ContainsKey("expiry_date") ? new DateTime(long.Parse(settings["expiry_date"])) : DateTime.UtcNow.AddSeconds(long.Parse(settings["expires_in"]));
                OAuthSession initialSession = new OAuthSession(settings["access_token"],
                    settings["refresh_token"],
                    (int)expiryDate.Subtract(DateTime.UtcNow).TotalSeconds,
                    settings["token_type"]);

                // An existing client is kept even when these settings carry different tokens.
                if(client == null) {
                    client = new BoxClient(config, initialSession);
                }

                return client;
            }
            else
            {
                var config = new BoxConfig(settings["client_id"],
                  settings["client_secret"],
                   null
                 );
                // Without tokens, a new session-less client replaces the shared one on every call.
                // Nothing is subscribed to it here, so only Authenticate attaches the event
                // handlers to such a client.
                client = new BoxClient(config);
                return client;
            }

        }
        /// <summary>
        /// Turns an SDK exception message into readable text. If the message parses as a JSON
        /// object, its "message" value is returned, which is null when absent. If it is not JSON,
        /// the raw message is returned unchanged.
        /// </summary>
        private string extractErrorMessageFromException(Exception ex)
        {
            try
            {
                var o = JObject.Parse(ex.Message);
                return (string)o.SelectToken("message");
            }
            catch (JsonReaderException)
            {
                return ex.Message;
            }
        }
        #endregion
    }
}
