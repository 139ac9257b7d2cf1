using System;

namespace Garletor.Lc.Connector.Common.Contract.ConnectedInfo
{
  /// <summary>
  /// Encapsulates the data of a folder that has been retrieved from a remote repository.
  /// </summary>
  public class ConnectedFolder : ConnectedFileSystemEntry
  {
    /// <summary>
    /// Creates a new instance of ConnectedFolder using the file system object.
    /// </summary>
    /// <param name="fullName">The full name of the file system object.</param>
    public ConnectedFolder(string fullName) : base(fullName)
    {
    }
    /// <summary>
    /// Creates a new instance of ConnectedFolder using the input parameters.
    /// </summary>
    /// <param name="fullName">The full name of the file system object.</param>
    /// <param name="id"></param>
    /// <param name="parentId"></param>
    public ConnectedFolder(string fullName, string id, string parentId) : base(fullName, id, parentId)
    {
    }
    /// <summary>
    /// Creates a new instance of ConnectedFolder using the input parameters.
    /// </summary>
    /// <param name="fullName">The full name of the file system object.</param>
    /// <param name="id"></param>
    /// <param name="parentId"></param>
    /// <param name="lastWriteTime"></param>
    public ConnectedFolder(string fullName, string id, string parentId, DateTime lastWriteTime)
      : base(fullName, id, parentId, lastWriteTime)
    {
    }
  }
}
