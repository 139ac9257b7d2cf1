/*
 * Maps Box SDK objects (OAuth sessions, files, folders and mixed item lists) onto the connector's
 * contract types. Exposes the Box OAuth endpoint addresses as static properties. BoxContentService
 * calls these conversions after each SDK request.
 */
using System;
using System.Collections.Generic;
using Box.V2.Auth;
using Box.V2.Models;
using Garletor.Lc.Connector.Common.Contract.Authorization;
using Garletor.Lc.Connector.Common.Contract.ConnectedInfo;

namespace Garletor.Lc.Connector.BoxConnectorService
{
    public static class BoxContentServiceHelper
    {
        public static string DisconnectUrl => null;
        public static string GetAuthorizationCodeUrl => "https://account.box.com/api/oauth2/authorize";
        public static string GetBearerTokenUrl => "https://api.box.com/oauth2/token";

        /// <summary>
        /// ExpiryDate is fixed at conversion time: ExpiresIn 3600 converted at 12:00 UTC gives
        /// 13:00 UTC, regardless of when Box issued the token.
        /// </summary>
        public static OAuthToken Convert(OAuthSession authSession)
        {
            return new OAuthToken
            {
                AccessToken = authSession.AccessToken,
                Expires = authSession.ExpiresIn,
                ExpiryDate = DateTime.UtcNow.AddSeconds(authSession.ExpiresIn),
                RefreshToken = authSession.RefreshToken,
                TokenType = authSession.TokenType,
            };
        }

        /// <summary>
        /// A missing ModifiedAt falls back to the current UTC time and a missing Size to 1.
        /// MimeType receives the Box item type, not a content type.
        /// </summary>
        public static ConnectedFile Convert(BoxFile boxFile)
        {
            var item = new ConnectedFile()
            {
                FullName = boxFile.Name,
                Id = boxFile.Id,
                LastWriteTime = boxFile.ModifiedAt ?? DateTime.UtcNow,
                MimeType = boxFile.Type,
                ParentId = boxFile.Parent?.Id,
                Size = boxFile.Size ?? 1,
            };

            return item;
        }

        /// <summary>
        /// The folder name goes both to the constructor and to FullName. No size is set.
        /// </summary>
        public static ConnectedFolder Convert(BoxFolder folderInfo)
        {
            var result = new ConnectedFolder(folderInfo.Name)
            {
                FullName = folderInfo.Name,
                Id = folderInfo.Id,
                LastWriteTime = folderInfo.ModifiedAt ?? DateTime.UtcNow,
                ParentId = folderInfo.Parent?.Id          
            };

            return result;
        }

        /// <summary>
        /// Keeps the Box order and maps folders and files through the overloads above. Entries of
        /// any other item type are skipped, and a null list throws when enumerated.
        /// </summary>
        public static IList<ConnectedFileSystemEntry> Convert(List<BoxItem> boxItemList)
        {
            IList<ConnectedFileSystemEntry> connectedFileSystem = new List<ConnectedFileSystemEntry>();
            foreach (var item in boxItemList)
            {
                if (item is BoxFolder)
                {
                    var folder = item as BoxFolder;
                    connectedFileSystem.Add(Convert(folder));
                }
                if (item is BoxFile)
                {
                    var file = item as BoxFile;
                    connectedFileSystem.Add(Convert(file));
                }
            }
            return connectedFileSystem;
        }
    }
}
