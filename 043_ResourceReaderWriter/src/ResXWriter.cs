using System;
using System.Collections;
using System.IO;
using System.Resources;

using ReflectionHelper;

namespace ResourceReaderWriter
{
  public class ResXWriter : IBaseResourceWriter
  {
    private ResXResourceWriter _Writer;
    private Hashtable _KeysWritten = new Hashtable();


    public ResXWriter(Stream stream)
    {
      _Writer = new ResXResourceWriter(stream);
    }

    public ResXWriter(String fileName)
    {
      _Writer = new ResXResourceWriter(fileName);
    }

    /// <summary>
    /// Keys are stored lowercased with ToLower, so keys differing only in letter case count as the
    /// same key; a repeat is ignored here rather than thrown.
    /// </summary>
    private void AddKey(String key)
    {
      try
      {
        _KeysWritten.Add(key.ToLower(), null);
      }
      catch (ArgumentException)
      { // A key with the same name has already been added
      }
    }

    private Boolean IsKeyWritten(String key)
    {
      return _KeysWritten.Contains(key.ToLower());
    }

    public override void AddResource(String key, String data)
    {
      AddKey(key);
      _Writer.AddResource(key, data);
    }

    public override void AddResource(String key, String data, String comment)
    {
      AddKey(key);
      ResXDataNode node = new ResXDataNode(key, data);
      // A null or empty comment leaves the node without a comment.
      if (!String.IsNullOrEmpty(comment))
      {
        node.Comment = comment;
      }

      _Writer.AddResource(node);
    }

    public override void AddResource(String key, Object data)
    {
      AddKey(key);
      AddData(key, data);
    }

    /// <summary>
    /// A value whose type the reader could not resolve stays its ResXDataNode: it is written as it was read.
    /// </summary>
    private void AddData(String key, Object data)
    {
      if (data is ResXDataNode node)
      {
        node.Name = key;
        _Writer.AddResource(node);
      }
      else
      {
        _Writer.AddResource(key, data);
      }
    }

    /// <summary>
    /// Only this overload checks the written set; the other AddResource overloads always pass the
    /// entry to the writer even when its key was seen before.
    /// </summary>
    public override void AddResourceButSkipDuplicates(String key, Object data)
    {
      if (!IsKeyWritten(key))
      {
        AddKey(key);
        AddData(key, data);
      }
    }

    public override void Close()
    {
      _Writer.Close();
    }
  }
}
