using System;
using System.IO;

namespace Garletor.Lc.Connector.Common.Contract.ConnectedInfo
{
  /// <summary>
  /// Abstract class which encapsulates the data of a file system entry (file or folder) that has
  /// been retrieved from a remote CMS repository.
  /// </summary>
  public abstract class ConnectedFileSystemEntry
  {
    /// <summary>
    /// Id of the current connected file system entry, null is also valid value
    /// </summary>
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// ParentId of the current connected file system entry, null is also valid value
    /// </summary>
    public string ParentId { get; set; } = string.Empty;
    /// <summary>
    /// default Ctor
    /// </summary>
    protected ConnectedFileSystemEntry()
    {
    }
    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="fullName"></param>
    protected ConnectedFileSystemEntry(string fullName)
    {
      // Whitespace-only names are rejected too, although the exception type says null.
      if (string.IsNullOrWhiteSpace(fullName))
        throw new ArgumentNullException("fullName");
      // Backslashes are stored as forward slashes so Windows-style and remote paths compare equal.
      FullName = fullName.Replace('\\', '/');
    }
    /// <summary>
    /// Ctor setting current id and parentid
    /// </summary>
    /// <param name="fullName"></param>
    /// <param name="id"></param>
    /// <param name="parentId"></param>
    protected ConnectedFileSystemEntry(string fullName, string id, string parentId)
      : this(fullName)
    {
      Id = id;
      ParentId = parentId;
    }
    /// <summary>
    /// Ctor setting current id, parentid and lastwritetime
    /// </summary>
    /// <param name="fullName"></param>
    /// <param name="id"></param>
    /// <param name="parentId"></param>
    /// <param name="lastWriteTime"></param>
    protected ConnectedFileSystemEntry(string fullName, string id, string parentId, DateTime lastWriteTime)
      : this(fullName, id, parentId)
    {
      LastWriteTime = lastWriteTime;
    }
    /// <summary>
    /// Full name of remote file in remote repository. It uses "/" as separator.
    /// </summary>
    public string FullName { get; set; }

    /// <summary>
    /// The time this file was last changed.
    /// </summary>
    public DateTime LastWriteTime { get; set; }

    /// <summary>
    /// The name of this file.
    /// </summary>
    public string Name
    {
      get
      {
        try
        {
          // Path.GetFileName throws on invalid path characters, so such names skip the check and
          // are returned whole.
          if (FullName.IndexOfAny(Path.GetInvalidPathChars()) == -1)
          {
            // Assume name is virtual path
            if (string.IsNullOrWhiteSpace(Path.GetFileName(FullName)))
            {
              // For a name ending in a separator, such as "a/b/", this returns the directory part,
              // with separators as Path.GetDirectoryName returns them.
              return Path.GetDirectoryName(FullName);
            }
            return Path.GetFileName(FullName);
          }
        }
        catch (System.Exception)
        {
          // Any failure while working out the name falls back to the full name instead of throwing
          // from a getter.
          return FullName;
        }
        return FullName;
      }
    }
    /// <summary>
    /// Returns whether the current object is same as the passed object or not.(Cast to 
    /// ConnectedFileSystemEntry should pass for this check to execute). If the passed object cannot 
    /// be cast into ConnectedFileSystemEntry, it will return false. If the object can be cast, 
    /// it will further compare all other properties to decide the return value.
    /// </summary>
    /// <param name="obj">Compared Object</param>
    /// <returns>Is Same</returns>
    public override bool Equals(object obj)
    {
      var entry = obj as ConnectedFileSystemEntry;
      if (entry == null)
        return false;
      return Equals(entry);
    }

    /// <summary>
    /// Returns whether the current object is same as the passed object or not. Same references are equal,
    /// otherwise all properties are compared.
    /// </summary>
    /// <param name="other">Compared object</param>
    /// <returns>Is Same</returns>
    public virtual bool Equals(ConnectedFileSystemEntry other)
    {
      if (other == null)
      {
        return false;
      }
      if (ReferenceEquals(this, other))
        return true;

      // Every field must match, so the same Id with a different LastWriteTime or path is a
      // different entry.
      if (string.Equals(Id, other.Id))
        if (LastWriteTime.Equals(other.LastWriteTime))
          if (string.Equals(Name, other.Name))
            if (string.Equals(ParentId, other.ParentId))
              if (string.Equals(FullName, other.FullName))
                return true;
      return false;
    }
    /// <summary>
    /// Hash generation based on object's most unique properties
    /// </summary>
    /// <returns>Hashcode of current object</returns>
    public override int GetHashCode()
    {
      unchecked
      {
        return ((((((Id?.GetHashCode() ?? 0) * 397) ^ LastWriteTime.GetHashCode()) * 397)
                ^ (Name?.GetHashCode() ?? 0)) * 397 ^ (ParentId?.GetHashCode() ?? 0)) * 397 ^ (FullName?.GetHashCode() ?? 0);
      }
    }
    /// <summary>
    /// Equality operator based on <see cref="Equals(object)"/>.
    /// </summary>
    /// <param name="left">Left Operand</param>
    /// <param name="right">Right Operand</param>
    /// <returns>Equal Or not</returns>
    public static bool operator ==(ConnectedFileSystemEntry left, ConnectedFileSystemEntry right)
    {
      // object.Equals(left, right) handles null operands first and then calls the virtual Equals,
      // so subclass rules such as ConnectedFile's apply.
      return Equals(left, right);
    }

    /// <summary>
    /// Inequality operator based on <see cref="Equals(object)"/>.
    /// </summary>
    /// <param name="left">Left Operand</param>
    /// <param name="right">Right Operand</param>
    /// <returns>Equal Or not</returns>
    public static bool operator !=(ConnectedFileSystemEntry left, ConnectedFileSystemEntry right)
    {
      return !Equals(left, right);
    }

    private static readonly char[] SeparatorChars = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
  }
}
