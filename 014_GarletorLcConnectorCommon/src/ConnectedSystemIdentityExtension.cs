using System.IO;

using Newtonsoft.Json;

using Garletor.Lc.Connector.Common.Contract.ConnectedInfo;

namespace Garletor.Lc.Connector.Common
{
  /// <summary>
  /// Provides extension methods for <see cref="ConnectedFileSystemIdentity"/>.
  /// </summary>
  public static class ConnectedSystemIdentityExtension
  {
    /// <summary>
    /// Extract the Connected instance from json value
    /// </summary>
    /// <param name="connectedIdentityJsonValue">JSON value of a <see cref="ConnectedFileSystemIdentity"/>.</param>
    /// <returns>
    /// Instance of a <see cref="ConnectedFileSystemIdentity"/>.
    /// </returns>
    public static ConnectedFileSystemIdentity Decode(string connectedIdentityJsonValue)
    {
      // Null, empty or whitespace input yields an identity with all fields null rather than a
      // parse error, so callers always get an instance back.
      if (string.IsNullOrWhiteSpace(connectedIdentityJsonValue))
        return new ConnectedFileSystemIdentity();
      return JsonConvert.DeserializeObject<ConnectedFileSystemIdentity>(connectedIdentityJsonValue);
    }
    /// <summary>
    /// Encodes the ID and the reference into a URI string.
    /// </summary>
    /// <param name="id">The UUID of the entity in the remote repository.</param>
    /// <param name="reference">The Reference of the entity in the remote repository, like path.</param>
    /// <param name="name">The name of repository entity.</param>
    /// <param name="parentId">The ParentId of the entity in the remote repository.</param>
    /// <returns>
    /// Encoded JSON string to associate as URI for the <see cref="ConnectedFile"/> or <see cref="ConnectedFolder"/>.
    /// </returns>
    public static string Encode(string id, string reference, string parentId, string name=null)
    {
      // An identity with no id, reference, parent id or name encodes to an empty string, which
      // Decode turns back into an empty identity.
      if ((string.IsNullOrWhiteSpace(id) && string.IsNullOrWhiteSpace(reference) && string.IsNullOrWhiteSpace(parentId) && string.IsNullOrWhiteSpace(name)))
      {
        return string.Empty;
      }      
      return Encode(new ConnectedFileSystemIdentity() {Name = name,Reference = reference,Id = id,ParentId = parentId});
    }
    /// <summary>
    /// Encodes the ID and the reference into a URI string.
    /// </summary>
    /// <param name="connectedIdentity">The instance of <see cref="ConnectedFileSystemIdentity"/>.
    /// </param>
    /// <returns>Encoded URI string for the <see cref="ConnectedFile"/> or <see cref="ConnectedFolder"/>.
    /// </returns>
    public static string Encode(ConnectedFileSystemIdentity connectedIdentity)
    {
      return JsonConvert.SerializeObject(connectedIdentity);
    }
    /// <summary>
    /// Gets the parent folder for given path
    /// </summary>
    /// <param name="path">The path of an entity in repostiory</param>
    /// <returns>Path of parent</returns>
    public static string GetParentFolder(string path)
    {
      var virtualPath = path.Split('/');
      if (virtualPath.Length > 1)
      {
        // Cuts only the last segment and keeps the trailing slash, so "a/b/c.txt" gives "a/b/" and
        // "a/b/" gives itself, because the last segment is empty.
        return path.Substring(0, path.Length - virtualPath[virtualPath.Length - 1].Length);
      }
      // A path with no slash is returned unchanged, so a bare name counts as its own parent.
      return path;
    }
  }
}
