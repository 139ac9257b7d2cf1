namespace Garletor.Lc.Connector.BoxConnectorService.Contract
{
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using System.Threading;

    using Garletor.Lc.Connector.Common.Contract.Authorization;
    using Garletor.Lc.Connector.Common.Contract.ConnectedInfo;

    /// <summary>
    /// Interface for box content service.
    /// </summary>
    public interface IBoxContentService
    {
        /// <summary>
        /// Authenticates with box for the specified settings &amp; code token.
        /// </summary>
        /// <param name="settings">The settings containing serviceId, server, and various options.</param>
        /// <param name="code">The auth token as received after browser authentication.</param>
        /// <param name="cancellationToken">The cancellation token</param>
        Task<OAuthToken> Authenticate(IDictionary<string, string> settings, string code, CancellationToken cancellationToken = default(CancellationToken));


        /// <summary>
        /// Refreshes the token.
        /// </summary>
        /// <param name="settings">The settings containing serviceId, server, and various options.</param>
        /// <param name="accessToken">The token to be refreshed</param>
        /// <param name="cancellationToken">The cancellation token</param>
        Task<OAuthToken> RefreshToken(IDictionary<string, string> settings, string accessToken, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Disconnects the connector from box.
        /// </summary>
        /// <param name="settings">The settings containing serviceId, server, and various options.</param>
        /// <param name="cancellationToken">The cancellation token</param>
        Task Disconnect(IDictionary<string, string> settings, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Downloads box file for specified file id.
        /// </summary>
        /// <param name="settings">The settings containing serviceId, server, and various options.</param>
        /// <param name="fileId">The file identifier.</param>
        /// <param name="cancellationToken">The cancellation token</param>
        Task<Stream> Download(IDictionary<string, string> settings, string fileId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Builds oauth authentication request url.
        /// </summary>
        /// <param name="settings">The settings containing serviceId, server, and various options.</param>
        /// <param name="uri">The uri pointing to the location where auth will take place.</param>
        /// <param name="cancellationToken">The cancellation token</param>
        Task<System.Uri> GetAuthenticationUrl(IDictionary<string, string> settings, System.Uri uri, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Get file information for specified file.
        /// </summary>
        /// <param name="settings">The settings containing serviceId, server, and various options.</param>
        /// <param name="fileId">The file identifier.</param>
        Task<ConnectedFile> GetFileInfo(IDictionary<string, string> settings, string fileId);

        /// <summary>
        /// Get file information recursively starting from specified parent file and moving towards root of the file system.
        /// </summary>
        /// <param name="settings">The settings containing serviceId, server, and various options.</param>
        /// <param name="fileId">The file identifier of the element to start.</param>
        Task<ConnectedFile> GetFileInfoRecursive(IDictionary<string, string> settings, string fileId);

        /// <summary>
        /// Gets folder information of specified folder.
        /// </summary>
        /// <param name="settings">The settings containing serviceId, server, and various options.</param>
        /// <param name="folderId">The folder identifier.</param>
        Task<ConnectedFolder> GetFolderInfo(IDictionary<string, string> settings, string folderId);

        /// <summary>
        /// Creates folder with specified name and under specified location.
        /// If folder with specified name already exists, then info for that previous folder will be returned.
        /// </summary>
        /// <param name="settings">The settings containing serviceId, server, and various options.</param>
        /// <param name="parentId">The parent location identifier.</param>
        /// <param name="folderName">Name of the folder.</param>
        Task<ConnectedFolder> CreateFolder(IDictionary<string, string> settings, string parentId, string folderName);

        /// <summary>
        /// Gets list of file &amp; folders belonging to a specified folder.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="folderId">The folder identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IList<ConnectedFileSystemEntry>> GetFolderOrFileList(IDictionary<string, string> settings, string folderId, CancellationToken cancellationToken = default(CancellationToken));


        /// <summary>
        /// Checks if connection is valid.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<bool> IsConnectionValid(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Uploads specified file.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="parentFolderId">The parent folder identifier.</param>
        /// <param name="originalFileName">Original name of the file.</param>
        /// <param name="content">The content.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="cultureCode">Culture codes of the uploaded file.</param>
        Task<ConnectedFile> UploadFile(IDictionary<string, string> settings, string parentFolderId, string originalFileName, Stream content, string cultureCode = "", CancellationToken cancellationToken = default(CancellationToken));
    }
}
