using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Parses a BAML stream into its element tree and the tree of localizable resources (one entry
  /// per x:Uid and property), and writes a BAML stream back with the translated texts.
  /// </summary>
  public class BamlProcessing : IBamlProcessing
  {
    private readonly string _fileName;
    private readonly ILocalizabilityResolverEx _resolver;

    public BamlProcessing(string fileName, ILocalizabilityResolverEx resolver)
    {
      _fileName = fileName;
      _resolver = resolver;
    }

    public ParseResultInfo ParseBamlTree(IDotNetStream stream, string name)
    {
      BamlParser parser = new BamlParser(stream);
      BamlElement root = parser.RootElement;
      if (root == null)
      {
        return new ParseResultInfo();
      }
      ResourceTree tree = new ResourceTree();
      string missingUidType = string.Empty;
      bool missingUid = false;
      CollectResources(root, tree, ref missingUid, ref missingUidType);
      tree.IsApplicationDefinition = root.TypeDeclaration != null && _resolver.DerivesFrom(root.TypeDeclaration.Assembly,
        root.CreateFullQualifiedName(), "System.Windows.Application");
      return new ParseResultInfo(root, tree, _resolver.GetElementRootType(root), missingUidType, missingUid);
    }

    /// <summary>
    /// Each localizable property of an element with an x:Uid goes to the resource tree: texts as
    /// entries of their own, other values as properties of the element's entry. A localizable
    /// text on an element without uid marks the tree as missing uids.
    /// </summary>
    private void CollectResources(BamlElement element, ResourceTree tree, ref bool missingUid, ref string missingUidType)
    {
      string uid = GetUid(element);
      List<BamlProperty> properties = new List<BamlProperty>(element.Properties);
      foreach (BamlProperty property in properties)
      {
        foreach (BamlElement child in GetChildren(property.Value))
        {
          CollectResources(child, tree, ref missingUid, ref missingUidType);
        }
        if (property.PropertyType == PropertyType.Declaration || property.PropertyDeclarationName == "Uid")
          continue;

        _resolver.InitializeRequest(element, property);
        if (!_resolver.IsLocalizable)
          continue;

        BamlElement extension = property.Value as BamlElement;
        if (uid == null)
        {
          if (_resolver.IsTextual && (property.Value is string || property.Value is BamlParser.ContentList))
          {
            missingUid = true;
            missingUidType = element.TypeDeclaration != null ? element.TypeDeclaration.Name : string.Empty;
          }
          continue;
        }
        if (property.Value is string)
        {
          if (_resolver.IsTextual)
            tree.AddText(uid, property, null);
          else
            tree.AddProperty(uid, property);
        }
        else if (property.Value is BamlParser.ContentList)
        {
          IList list = (IList)property.Value;
          for (int i = 0; i < list.Count; i++)
          {
            if (list[i] is string)
              tree.AddTextFromList(uid, property, i);
          }
        }
        else if (extension != null && extension.TypeDeclaration != null
          && (extension.TypeDeclaration.KnownElement == KnownElements.StaticResourceExtension || extension.TypeDeclaration.KnownElement == KnownElements.DynamicResourceExtension))
        {
          tree.AddTextFromStaticResource(uid, property, 0, extension.TypeDeclaration.KnownElement == KnownElements.StaticResourceExtension);
        }
        else if (extension == null && !(property.Value is IList))
        {
          tree.AddProperty(uid, property);
        }
      }
    }

    private static IEnumerable<BamlElement> GetChildren(object value)
    {
      BamlElement element = value as BamlElement;
      if (element != null)
      {
        yield return element;
        yield break;
      }
      IList list = value as IList;
      if (list == null)
        yield break;
      foreach (object item in list)
      {
        if (item is BamlElement)
          yield return (BamlElement)item;
      }
    }

    private static string GetUid(BamlElement element)
    {
      foreach (BamlProperty property in element.Properties)
      {
        if (property.PropertyDeclarationName == "Uid" && property.Value is string)
          return (string)property.Value;
      }
      return null;
    }

    /// <summary>
    /// Reads the records again and puts each entry's text, and each changed property value, into
    /// the record at the offset the parse noted; the records are then written back.
    /// </summary>
    public IBamlResultInfo TranslateBamlTree(IDotNetStream stream, IBamlElement parseTree, IResourceTree resTree)
    {
      List<BamlRecord> records = BamlParser.ReadRecords(stream);
      Dictionary<long, BamlRecord> byOffset = new Dictionary<long, BamlRecord>();
      foreach (BamlRecord record in records)
      {
        byOffset[record.Offset] = record;
      }
      List<string> messages = new List<string>();
      ResourceTree tree = resTree as ResourceTree;
      if (tree != null)
      {
        foreach (ResourceElement element in tree.Elements)
        {
          BamlProperty definition = element.ElementDefinition;
          if (definition != null && element.Text != null && element.LinkedResourceName == null)
          {
            long offset = definition.Offset;
            BamlParser.ContentList list = definition.Value as BamlParser.ContentList;
            if (list != null && element.ListIndex.HasValue)
            {
              offset = list.Offsets[element.ListIndex.Value];
            }
            SetRecordValue(byOffset, offset, element.Text, element.DisplayId, messages);
          }
          foreach (BamlProperty property in element.Properties)
          {
            if (property.Value is string)
              SetRecordValue(byOffset, property.Offset, (string)property.Value, element.DisplayId, messages);
          }
        }
      }
      byte[] data = BamlParser.WriteRecords(records);
      return new BamlResultInfo(new DotNetStream(new MemoryStream(data)), messages);
    }

    private static void SetRecordValue(Dictionary<long, BamlRecord> byOffset, long offset, string value, string id, List<string> messages)
    {
      BamlRecord record;
      if (!byOffset.TryGetValue(offset, out record))
      {
        messages.Add("No BAML record for " + id + " at " + offset + ".");
        return;
      }
      BamlRecordStringValue stringRecord = record as BamlRecordStringValue;
      if (stringRecord == null || record is BamlRecordTextWithId || record is BamlRecordDefAttributeKeyString)
      {
        messages.Add("The value of " + id + " is shared and stays untranslated.");
        return;
      }
      stringRecord.Value = value;
    }

    public IBamlProperty GetPropertyFromBinary(byte[] raw)
    {
      return BamlProperty.FromBinary(raw);
    }
  }

  /// <summary>
  /// The translated stream and the messages written while translating.
  /// </summary>
  public class BamlResultInfo : IBamlResultInfo
  {
    private readonly List<string> _messages;

    public BamlResultInfo(IDotNetStream stream, List<string> messages)
    {
      Stream = stream;
      _messages = messages;
    }

    public IDotNetStream Stream { get; private set; }

    /// <summary>
    /// Null past the last message.
    /// </summary>
    public string GetMessage(int idx)
    {
      return idx >= 0 && idx < _messages.Count ? _messages[idx] : null;
    }
  }
}
