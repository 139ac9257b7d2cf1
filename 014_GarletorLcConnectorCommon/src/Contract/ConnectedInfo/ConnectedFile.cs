using System;

namespace Garletor.Lc.Connector.Common.Contract.ConnectedInfo
{
  /// <summary>
  /// Encapsulates the data of a file that has been retrieved from a remote CMH System.
  /// </summary>
  public class ConnectedFile : ConnectedFileSystemEntry
  {
    /// <summary>
    /// Gets or sets the MIME type of this file.
    /// </summary>
    public string MimeType { get; set; } = string.Empty;
    /// <summary>
    /// default Ctor
    /// </summary>
    public ConnectedFile()
    {      
    }
    /// <summary>
    /// constructor sets the base name
    /// </summary>
    /// <param name="fullName"></param>
    public ConnectedFile(string fullName) : base(fullName)
    {
    }
    /// <summary>
    /// constructor set current name and parameter id and parentid
    /// </summary>
    /// <param name="fullName"></param>
    /// <param name="id"></param>
    /// <param name="parentId"></param>
    public ConnectedFile(string fullName, string id, string parentId) : base(fullName, id, parentId)
    {
    }
    /// <summary>
    ///  constructor set current name and parameter id, parentid, size and mimetype
    /// </summary>
    /// <param name="fullName"></param>
    /// <param name="id"></param>
    /// <param name="parentId"></param>
    /// <param name="size"></param>
    /// <param name="mimeType"></param>
    public ConnectedFile(string fullName, string id, string parentId, long size, string mimeType)
      : base(fullName, id, parentId)
    {
      Size = size;
      MimeType = mimeType;
    }
    /// <summary>
    /// constructor set current name and parameter id, parentid, size, mimetype and lastWriteTime
    /// </summary>
    /// <param name="fullName"></param>
    /// <param name="id"></param>
    /// <param name="parentId"></param>
    /// <param name="size"></param>
    /// <param name="mimeType"></param>
    /// <param name="lastWriteTime"></param>
    public ConnectedFile(string fullName, string id, string parentId, long size, string mimeType,
      DateTime lastWriteTime)
      : base(fullName, id, parentId, lastWriteTime)
    {
      Size = size;
      MimeType = mimeType;
    }
    /// <summary>
    /// Name of cms system, basically the connector name
    /// </summary>
    public string ProviderName { get; set; }
    /// <summary>
    /// Size of current file
    /// </summary>
    public long Size { get; set; }
    /// <summary>
    /// returns whether the current object is same other or not.
    /// </summary>
    /// <param name="other">compared object</param>
    /// <returns>Equal or not</returns>
    public override bool Equals(ConnectedFileSystemEntry other)
    {
      // Any entry that is not a ConnectedFile, including a folder with the same fields, is never
      // equal to a file.
      var file = other as ConnectedFile;
      if (file == null)
        return false;
      if (!base.Equals(other))
        return false;
      // ProviderName takes no part in equality, so files differing only in provider compare equal.
      return string.Equals(MimeType, file.MimeType) && Equals(Size, file.Size);
    }
    
    /// <summary>
    /// Get Hashcode based on size and MimeType
    /// </summary>
    /// <returns>Hashcode of current object</returns>
    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = base.GetHashCode();
        // A null MIME type hashes as zero so it matches Equals, which treats two null MIME types
        // as equal.
        hashCode = (hashCode * 397) ^ (MimeType?.GetHashCode() ?? 0);
        hashCode = (hashCode * 397) ^ Size.GetHashCode();
        return hashCode;
      }
    }
  }
}
