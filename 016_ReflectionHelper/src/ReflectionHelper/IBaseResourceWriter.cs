/*
 * Defines an abstract resource-writer base and a small holder pairing a type name with serialized
 * bytes. Subclasses supply the abstract add and close operations. The two bulk methods,
 * AddBlobData and CopyMissingResourceData, walk a Hashtable or a reader's enumerator and hand each
 * entry to those per-entry methods.
 */
using System.Collections;

namespace ReflectionHelper
{
  public class ResBlobContainer
  {
    public string TypeName;
    public byte[] SerializedData;
  }

  /// <summary>
  /// Common abstract interface supplying IResourceWriter.
  /// The interface is used for resource editing in the Parser, which handles
  /// .resource files directly.
  /// </summary>
  public abstract class IBaseResourceWriter
  {
    public abstract void AddResource(string key, string data);
    public abstract void AddResource(string key, object data);

    public virtual void AddResource(string key, string data, string comment)
    {
      AddResource(key, data);
    }

    /// <summary>
    /// The base body is empty, so AddBlobData drops every blob unless a subclass overrides this
    /// method.
    /// </summary>
    public virtual void AddBlobResource(string key, string typestring, byte[] serializedData)
    {
    }

    public abstract void AddResourceButSkipDuplicates(string key, object data);

    public void AddBlobData(Hashtable blobdata)
    {
      IDictionaryEnumerator editenum = blobdata.GetEnumerator();
      while (editenum.MoveNext())
      {
        string key = editenum.Key as string;
        ResBlobContainer blob = editenum.Value as ResBlobContainer;
        // Entries whose key is not a string, or whose value is not a ResBlobContainer, are skipped
        // without error.
        if (key != null && blob != null)
        {
          AddBlobResource(key, blob.TypeName, blob.SerializedData);
        }
      }
    }

    public void CopyMissingResourceData(IBaseResourceReader reader)
    {
      IDictionaryEnumerator editenum = reader.GetResourceEnumerator();
      while (editenum.MoveNext())
      {
        if (editenum.Key != null && editenum.Value != null)
        {
          AddResourceButSkipDuplicates(editenum.Key as string, editenum.Value);
        }
      }
    }

    public abstract void Close();
  }
}
