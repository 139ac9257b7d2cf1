/*
 * Wraps the Box SDK client in a connector service that creates, reads, edits, lists and removes
 * collaborations on Box items. The service owns one BoxClient, built from a settings dictionary by
 * the settings constructor or ApplySetting, or passed in directly. The default constructor leaves
 * that client null, so ApplySetting must run before any operation. Each operation calls a Box
 * manager and rethrows any failure as a ConnectorException, either with the original as inner
 * exception or with a field parsed from the exception message. SDK session invalidation is
 * forwarded to callers through AccessTokenExpired.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Box.V2;
using Box.V2.Exceptions;
using Box.V2.Models;
using Newtonsoft.Json.Linq;
using Garletor.Lc.Connector.Common.Contract.Exception;
using Box.V2.Auth;
using Box.V2.Config;

namespace Garletor.Lc.Connector.BoxCollaborationService
{
    /// <summary>
    /// Represents Box collaboration service
    /// </summary>
    public class CollaborationService
    {
        /// <summary>
        /// Box client instance
        /// </summary>
        private BoxClient client;

        /// <summary>
        /// AccessTokenExpired event handler
        /// </summary>
        public event EventHandler AccessTokenExpired;

        /// <summary>
        /// Constructor
        /// </summary>
        public CollaborationService()
        {           
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="settings">Collaboration settings</param>
        public CollaborationService(IDictionary<string, string> settings)
        {
            // With both tokens present, an OAuth session is rebuilt, which also needs client_id,
            // client_secret, redirect_uri, token_type and either expiry_date or expires_in; a
            // missing key makes the indexer throw. Without both tokens, only client_id and
            // client_secret are read.
            if (settings.ContainsKey("access_token") && settings.ContainsKey("refresh_token"))
            {
                BoxConfig config = new BoxConfig(settings["client_id"], settings["client_secret"], new Uri(settings["redirect_uri"]));
                // expiry_date is read as a count of DateTime ticks; otherwise expires_in is taken
                // as seconds from now. For example, expires_in "3600" gives now plus 3600 seconds.
                DateTime expiryDate = settings.ContainsKey("expiry_date") ? new DateTime(Int64.Parse(settings["expiry_date"])) : DateTime.UtcNow.AddSeconds(Int64.Parse(settings["expires_in"]));
                // The session wants seconds remaining, so the expiry is turned back into a span
                // from the current time and truncated to int; the 3600 example ends up as about
                // 3599. An expiry_date already past gives a negative count.
                OAuthSession session = new OAuthSession(settings["access_token"], settings["refresh_token"], (int)expiryDate.Subtract(DateTime.UtcNow).TotalSeconds, settings["token_type"]);
                client = new BoxClient(config, session);
            }
            else {
                // No redirect URI and no session: this client starts unauthenticated.
                BoxConfig config = new BoxConfig(settings["client_id"], settings["client_secret"], null);
                client = new BoxClient(config);
            }

            // Forwarding starts here; a client given to the BoxClient constructor is not
            // subscribed, so its invalidations never raise AccessTokenExpired.
            client.Auth.SessionInvalidated += Auth_SessionInvalidated;
        }

        /// <summary>
        /// Handles session invalidated event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auth_SessionInvalidated(object sender, EventArgs e)
        {
            // The null-conditional call makes the event safe with no subscribers; the sender
            // passed on is the SDK's auth object, not this service.
            AccessTokenExpired?.Invoke(sender, e);
        }

        /// <summary>
        /// Apply settings for the service
        /// </summary>
        /// <param name="settings">Collaboration settings</param>
        public void ApplySetting(IDictionary<string, string> settings)
        {
            // Builds a fresh client with the same rules as the settings constructor and replaces
            // the current one, so later calls use the new credentials.
            if (settings.ContainsKey("access_token") && settings.ContainsKey("refresh_token"))
            {
                BoxConfig config = new BoxConfig(settings["client_id"], settings["client_secret"], new Uri(settings["redirect_uri"]));
                DateTime expiryDate = settings.ContainsKey("expiry_date") ? new DateTime(Int64.Parse(settings["expiry_date"])) : DateTime.UtcNow.AddSeconds(Int64.Parse(settings["expires_in"]));
                OAuthSession session = new OAuthSession(settings["access_token"], settings["refresh_token"], (int)expiryDate.Subtract(DateTime.UtcNow).TotalSeconds, settings["token_type"]);
                client = new BoxClient(config, session);
            }
            else
            {
                BoxConfig config = new BoxConfig(settings["client_id"], settings["client_secret"], null);
                client = new BoxClient(config);
            }
            // The replacement client gets its own subscription so expiry keeps reaching
            // AccessTokenExpired.
            client.Auth.SessionInvalidated += Auth_SessionInvalidated;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="client">BoxClient instance</param>
        public CollaborationService(BoxClient client)
        {
            // Used as given; no SessionInvalidated handler is attached here.
            this.client = client;
        }

        /// <summary>
        /// Create a collaboration
        /// </summary>
        /// <param name="itemId">The item id </param>
        /// <param name="itemType">The item type, box.file or box.folder</param>
        /// <param name="invitedUserMail">The user email of the person you are collaborating with</param>
        /// <returns>Box collaboration instance</returns>
        public async Task<BoxCollaboration> CreateCollaboration(string itemId, BoxType itemType, string invitedUserMail)
        {
            // Any SDK or network failure becomes a ConnectorException whose text carries the
            // "code" field parsed from the exception message.
            try
            {
                BoxCollaborationRequest collabRequest = new BoxCollaborationRequest();
                BoxRequestEntity item = new BoxRequestEntity();
                item.Id = itemId;
                // itemType says whether itemId names a file or a folder.
                item.Type = itemType;
                collabRequest.Item = item;
                BoxCollaborationUserRequest accessibleBy = new BoxCollaborationUserRequest();
                // The invitee is identified by login, so invitedUserMail must be the Box account's
                // email address rather than a user id.
                accessibleBy.Type = BoxType.user;
                accessibleBy.Login = invitedUserMail; 
                collabRequest.AccessibleBy = accessibleBy;
                // Every collaboration made here has the fixed role "editor"; callers cannot choose
                // another role.
                collabRequest.Role = "editor";
                var result = await client.CollaborationsManager.AddCollaborationAsync(collabRequest).ConfigureAwait(false);
                return result;
            }               
            catch (Exception ex)
            {
                throw new Common.Contract.Exception.ConnectorException("CreateCollaboration failed:"+ extracErrorCodeFromException(ex));
            }
        }

        /// <summary>
        /// Get a collaboration information
        /// </summary>
        /// <param name="collaborationId">Collaboration Id</param>
        /// <returns>A Box Collaboration instance</returns>
        public async Task<BoxCollaboration> GetCollaboration(string collaborationId)
        {
            try
            {
                var result = await client.CollaborationsManager.GetCollaborationAsync(collaborationId).ConfigureAwait(false);
                return result;
            }               
            catch (Exception ex)
            {
                // Unlike CreateCollaboration, the error text here uses the "message" field of the
                // parsed exception message.
                throw new Common.Contract.Exception.ConnectorException("GetCollaboration failed: "+ extractErrorMessageFromException(ex));
            }
        }

        /// <summary>
        /// Remove a collaboration
        /// </summary>
        /// <param name="collaborationId">Collaboration Id</param>
        public async Task RemoveCollaboration(string collaborationId)
        {
            try
            {
                // Success has no result; only failure is visible, as a ConnectorException wrapping
                // the original.
                await client.CollaborationsManager.RemoveCollaborationAsync(collaborationId);
            }               
            catch (Exception ex)
            {
                throw new Common.Contract.Exception.ConnectorException("RemoveCollaboration failed: ", ex);
            }
        }

        /// <summary>
        /// Get pending collaborations
        /// </summary>
        /// <returns></returns>
        public async Task<BoxCollection<BoxCollaboration>> GetPendingCollaborations()
        {
            try
            {
                var result = await client.CollaborationsManager.GetPendingCollaborationAsync().ConfigureAwait(false);
                return result;
            }               
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception rather than parsed.
                throw new Common.Contract.Exception.ConnectorException("GetPendingCollaborations failed: ", ex);
            }
        }

        /// <summary>
        /// Get collaboration list under the folder
        /// </summary>
        /// <param name="folderId">Folder Id</param>
        /// <returns>The collaboration lists under this folder</returns>
        public async Task<BoxCollection<BoxCollaboration>> GetCollaborations(string folderId)
        {
            try
            {
                // Entries is set up front so a folder with no files returns an empty list instead
                // of null; other collection fields stay at their defaults.
                BoxCollection<BoxCollaboration> allCollaborations = new BoxCollection<BoxCollaboration>();
                allCollaborations.Entries = new List<BoxCollaboration>();

                // Asks for at most 100 items of the folder in a single request.
                var folderItems = await client.FoldersManager.GetFolderItemsAsync(folderId, 100);

                foreach (var item in folderItems.Entries)
                {
                    // Only items whose type is "file" are looked at; subfolders and their contents
                    // add nothing to the result.
                    if (item.Type.Equals("file"))
                    {
                        // One request per file, awaited one after another, so the time grows with
                        // the number of files; the first failure aborts the whole listing.
                        var collaborations = await client.FilesManager.GetCollaborationsAsync(item.Id);
                        foreach (var c in collaborations.Entries)
                        {
                            allCollaborations.Entries.Add(c);
                        }
                    }
                }
                return allCollaborations;
            }               
            catch (Exception ex)
            {
                throw new Common.Contract.Exception.ConnectorException("GetCollaborations failed: ", ex);
            }
        }

        /// <summary>
        /// Update collaboration
        /// </summary>
        /// <param name="collaborationId">Collaboration Id</param>
        /// <param name="collaborationStatus">collaboration status: The role may be "accepted" , "rejected" , or "pending"</param>
        /// <returns>A Box Collaboration instance</returns>
        public async Task<BoxCollaboration> UpdateCollaboration(string collaborationId, string collaborationStatus)
        {
            try
            {
                BoxCollaborationRequest newCollabRequest = new BoxCollaborationRequest();
                // Only Id and Status are set, so this call changes the collaboration's status,
                // such as accepting or rejecting an invitation, and leaves the role as it is.
                newCollabRequest.Id = collaborationId;
                newCollabRequest.Status = collaborationStatus;
                
                var result = await client.CollaborationsManager.EditCollaborationAsync(newCollabRequest).ConfigureAwait(false);
                return result;
            }               
            catch (Exception ex)
            {
                throw new Common.Contract.Exception.ConnectorException("UpdateCollaboration failed: ", ex);
            }
        }

        /// <summary>
        /// Parse error message from the exception
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <returns>Error details</returns>
        private string extractErrorMessageFromException(Exception ex)
        {
            // Treats the exception message as a JSON object holding Box's error body.
            JObject jObject = JObject.Parse(ex.Message);
            // If there is no "message" token, the result is null and the caller's text ends with
            // its prefix alone.
            return (string)jObject.SelectToken("message");
        }

        /// <summary>
        /// Parse error code from the exception
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <returns>Error code</returns>
        private string extracErrorCodeFromException(Exception ex)
        {
            JObject jObject = JObject.Parse(ex.Message);
            // Reads the "code" token in the same way; null when that token is absent.
            return (string)jObject.SelectToken("code");
        }
    }
}
