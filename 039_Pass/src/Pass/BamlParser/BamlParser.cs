using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DotNetCoreSupport.Common;
using Pass.BamlParser.App;

namespace Pass.BamlParser
{
  /// <summary>
  /// Reads a compiled BAML stream into its records and builds the element tree from them: each
  /// element with its properties, content and children; each property keeps the offset of the
  /// record that holds its value, so the records can be changed and written back.
  /// </summary>
  public class BamlParser : IWpfParser
  {
    private const string Signature = "MSBAML";
    private const int FormatVersion = 0x600000;

    /// <summary>
    /// Strings the format knows without a StringInfo record: id -1 is "Name", -2 is "Uid".
    /// </summary>
    private static readonly string[] StaticStrings = new string[] { null, "Name", "Uid" };

    /// <summary>
    /// Known type declarations, shared by all parsers until Init clears them.
    /// </summary>
    private static readonly Dictionary<short, TypeDeclaration> _knownTypes = new Dictionary<short, TypeDeclaration>();

    private readonly Dictionary<short, IAssemblyNameReference> _assemblies = new Dictionary<short, IAssemblyNameReference>();
    private readonly Dictionary<short, BamlRecordTypeInfo> _types = new Dictionary<short, BamlRecordTypeInfo>();
    private readonly Dictionary<short, BamlRecordAttributeInfo> _attributes = new Dictionary<short, BamlRecordAttributeInfo>();
    private readonly Dictionary<short, string> _strings = new Dictionary<short, string>();
    private readonly List<string> _referencedAssemblies = new List<string>();
    private readonly Stack<BamlElement> _elements = new Stack<BamlElement>();
    private readonly Stack<ContextElement> _contexts = new Stack<ContextElement>();
    private BamlElement _root;

    /// <summary>
    /// Content strings of one element, with the offset of the record of each.
    /// </summary>
    internal class ContentList : ArrayList
    {
      public readonly List<long> Offsets = new List<long>();
    }

    public BamlParser(IDotNetStream data)
    {
      Records = ReadRecords(data);
      foreach (BamlRecord record in Records)
      {
        Visit(record);
      }
    }

    public static void Init()
    {
      lock (_knownTypes)
      {
        _knownTypes.Clear();
      }
    }

    internal List<BamlRecord> Records { get; private set; }

    public BamlElement RootElement
    {
      get { return _root; }
    }

    public List<string> ReferencedAssemblies
    {
      get { return _referencedAssemblies; }
    }

    #region Reading and writing records

    /// <summary>
    /// Checks the header (length-prefixed UTF-16 "MSBAML", three version words 0x600000) and
    /// reads every record that follows.
    /// </summary>
    internal static List<BamlRecord> ReadRecords(IDotNetStream stream)
    {
      stream.SetPosition(0);
      IDotNetBinaryReader reader = stream.CreateDotNetBinaryReader(false);
      int signatureLength = reader.ReadInt32();
      if (signatureLength != Signature.Length * 2 || Encoding.Unicode.GetString(reader.ReadBytes(signatureLength)) != Signature)
      {
        throw new NotSupportedException("No BAML stream.");
      }
      for (int i = 0; i < 3; i++)
      {
        if (reader.ReadInt32() != FormatVersion)
        {
          throw new NotSupportedException("Unsupported BAML version.");
        }
      }

      List<BamlRecord> records = new List<BamlRecord>();
      while (reader.Position < reader.Length)
      {
        BamlRecordType type = (BamlRecordType)reader.ReadByte();
        BamlRecord record = BamlRecordFactory.FromType(type);
        if (record == null)
        {
          throw new BamlParseException("Unknown BAML record type " + (int)type + " at " + (reader.Position - 1));
        }
        record.Offset = reader.Position;
        BamlRecordVariableSize variable = record as BamlRecordVariableSize;
        if (variable != null)
        {
          variable.LoadRecordSize(reader);
        }
        record.LoadRecordData(reader);
        if (variable != null && reader.Position != record.Offset + variable.RecordSize)
        {
          throw new BamlParseException("BAML record " + type + " at " + record.Offset + " does not match its size.");
        }
        records.Add(record);
      }
      return records;
    }

    /// <summary>
    /// Writes the header and the records. Dictionary value positions and deferred content sizes
    /// are relative to the end of the keys, so they are patched once all records are written.
    /// </summary>
    internal static byte[] WriteRecords(IList<BamlRecord> records)
    {
      MemoryStream output = new MemoryStream();
      BamlWriter writer = new BamlWriter(output);
      BamlBinaryWriter headerWriter = new BamlBinaryWriter(output);
      headerWriter.Write(Signature.Length * 2);
      headerWriter.Write(Encoding.Unicode.GetBytes(Signature));
      for (int i = 0; i < 3; i++)
      {
        headerWriter.Write(FormatVersion);
      }
      headerWriter.Flush();

      Dictionary<BamlRecord, long> oldOffsets = new Dictionary<BamlRecord, long>();
      Dictionary<long, long> newPositions = new Dictionary<long, long>();
      foreach (BamlRecord record in records)
      {
        long oldStart = record.Offset - 1;
        oldOffsets[record] = record.Offset;
        newPositions[oldStart] = output.Position;
        record.Offset = output.Position + 1;
        writer.WriteRecord(record);
      }
      output.Flush();

      PatchDeferredContent(records, oldOffsets, newPositions, headerWriter);
      return output.ToArray();
    }

    private static void PatchDeferredContent(IList<BamlRecord> records, Dictionary<BamlRecord, long> oldOffsets, Dictionary<long, long> newPositions, BamlBinaryWriter writer)
    {
      for (int i = 0; i < records.Count; i++)
      {
        BamlRecordDeferableContentStart start = records[i] as BamlRecordDeferableContentStart;
        if (start == null)
          continue;
        long oldContentStart = oldOffsets[start] + start.RecordSize;
        long oldContentEnd = oldContentStart + start.ContentSize;
        long newContentStart = start.Offset + start.RecordSize;

        // the keys come first; the values start at the first record that belongs to no key
        long valuesStartOld = oldContentEnd;
        int depth = 0;
        for (int j = i + 1; j < records.Count; j++)
        {
          BamlRecordType type = records[j].RecordType;
          if (type == BamlRecordType.KeyElementStart || type == BamlRecordType.StaticResourceStart)
            depth++;
          else if (type == BamlRecordType.KeyElementEnd || type == BamlRecordType.StaticResourceEnd)
            depth--;
          else if (depth == 0 && !(records[j] is IValuePositionRecord) && type != BamlRecordType.OptimizedStaticResource
            && type != BamlRecordType.StaticResourceId && type != BamlRecordType.LinePosition && type != BamlRecordType.LineNumberAndPosition)
          {
            valuesStartOld = oldOffsets[records[j]] - 1;
            break;
          }
        }

        long newContentEnd;
        if (!newPositions.TryGetValue(oldContentEnd, out newContentEnd))
        {
          newContentEnd = writer.BaseStream.Length;
        }
        start.ContentSize = (int)(newContentEnd - newContentStart);
        writer.Seek((int)start.ContentSizePosition, SeekOrigin.Begin);
        writer.Write(start.ContentSize);

        long valuesStartNew;
        if (!newPositions.TryGetValue(valuesStartOld, out valuesStartNew))
          continue;
        for (int j = i + 1; j < records.Count && oldOffsets[records[j]] - 1 < valuesStartOld; j++)
        {
          IValuePositionRecord key = records[j] as IValuePositionRecord;
          long newValue;
          if (key != null && newPositions.TryGetValue(valuesStartOld + key.ValuePosition, out newValue))
          {
            key.ValuePosition = (int)(newValue - valuesStartNew);
            writer.Seek(key.ValuePositionPosition, SeekOrigin.Begin);
            writer.Write(key.ValuePosition);
          }
        }
      }
      writer.Flush();
    }

    #endregion

    #region Tree building

    private ContextElement CurrentContext
    {
      get { return _contexts.Count > 0 ? _contexts.Peek() : null; }
    }

    private BamlElement CurrentElement
    {
      get { return _elements.Count > 0 ? _elements.Peek() : null; }
    }

    private void Visit(BamlRecord record)
    {
      switch (record.RecordType)
      {
        case BamlRecordType.AssemblyInfo:
          {
            BamlRecordAssemblyInfo info = (BamlRecordAssemblyInfo)record;
            _assemblies[info.AssemblyId] = BamlHelper.ParseAssemblyNameReference(info.AssemblyFullName);
            _referencedAssemblies.Add(info.AssemblyFullName);
            break;
          }
        case BamlRecordType.TypeInfo:
        case BamlRecordType.TypeSerializerInfo:
          {
            BamlRecordTypeInfo info = (BamlRecordTypeInfo)record;
            _types[info.TypeId] = info;
            break;
          }
        case BamlRecordType.AttributeInfo:
          {
            BamlRecordAttributeInfo info = (BamlRecordAttributeInfo)record;
            _attributes[info.AttributeId] = info;
            break;
          }
        case BamlRecordType.StringInfo:
          {
            BamlRecordStringInfo info = (BamlRecordStringInfo)record;
            _strings[info.StringId] = info.Value;
            break;
          }
        case BamlRecordType.ElementStart:
          StartElement(((BamlRecordElementStart)record).TypeId, record.Offset);
          break;
        case BamlRecordType.NamedElementStart:
          StartElement(((BamlRecordNamedElementStart)record).TypeId, record.Offset);
          break;
        case BamlRecordType.StaticResourceStart:
          StartElement(((BamlRecordStaticResourceStart)record).TypeId, record.Offset);
          break;
        case BamlRecordType.KeyElementStart:
          _contexts.Push(new ContextElement(ContextType.KeyElement));
          StartElement(((BamlRecordKeyElementStart)record).TypeId, record.Offset);
          break;
        case BamlRecordType.ElementEnd:
        case BamlRecordType.StaticResourceEnd:
          EndElement();
          break;
        case BamlRecordType.KeyElementEnd:
          EndElement();
          _contexts.Pop();
          break;
        case BamlRecordType.DefAttribute:
          {
            BamlRecordDefAttribute def = (BamlRecordDefAttribute)record;
            BamlProperty property = new BamlProperty(PropertyType.Declaration, record.Offset);
            property.PropertyDeclaration = new PropertyDeclaration(GetString(def.NameId));
            property.Value = def.Value;
            AddProperty(property);
            break;
          }
        case BamlRecordType.Property:
        case BamlRecordType.PropertyWithConverter:
          {
            BamlRecordProperty prop = (BamlRecordProperty)record;
            BamlProperty property = CreateProperty(PropertyType.Value, prop.AttributeId, record.Offset);
            property.Value = prop.Value;
            BamlRecordPropertyWithConverter withConverter = record as BamlRecordPropertyWithConverter;
            if (withConverter != null)
            {
              property.ConverterType = GetTypeDeclaration(withConverter.ConverterId);
            }
            AddProperty(property);
            break;
          }
        case BamlRecordType.PropertyCustom:
          {
            BamlRecordPropertyCustom custom = (BamlRecordPropertyCustom)record;
            BamlProperty property = CreateProperty(PropertyType.Value, custom.AttributeId, record.Offset);
            property.Value = custom.ValueMemberName ?? custom.Value;
            AddProperty(property);
            break;
          }
        case BamlRecordType.PropertyWithExtension:
          {
            BamlRecordPropertyWithExtension ext = (BamlRecordPropertyWithExtension)record;
            BamlProperty property = CreateProperty(PropertyType.Value, ext.AttributeId, record.Offset);
            BamlElement extension = new BamlElement();
            extension.TypeDeclaration = GetTypeDeclaration((short)-ext.ExtensionTypeId);
            extension.Arguments.Add(ext.IsTypeExtension ? (object)GetTypeDeclaration(ext.ValueId) : ext.IsStaticExtension ? new ResourceName(GetPropertyName(ext.ValueId), ext.ValueId) : (object)GetString(ext.ValueId));
            property.Value = extension;
            AddProperty(property);
            break;
          }
        case BamlRecordType.PropertyTypeReference:
          {
            BamlRecordPropertyTypeReference typeRef = (BamlRecordPropertyTypeReference)record;
            BamlProperty property = CreateProperty(PropertyType.Value, typeRef.AttributeId, record.Offset);
            property.Value = GetTypeDeclaration(typeRef.TypeId);
            AddProperty(property);
            break;
          }
        case BamlRecordType.PropertyStringReference:
          {
            BamlRecordPropertyStringReference stringRef = (BamlRecordPropertyStringReference)record;
            BamlProperty property = CreateProperty(PropertyType.Value, stringRef.AttributeId, record.Offset);
            property.Value = GetString(stringRef.StringId);
            AddProperty(property);
            break;
          }
        case BamlRecordType.PropertyComplexStart:
          StartProperty(PropertyType.Complex, ((BamlRecordPropertyComplexStart)record).AttributeId, record.Offset, ContextType.ComplexProperty);
          break;
        case BamlRecordType.PropertyListStart:
          StartProperty(PropertyType.List, ((BamlRecordPropertyIListStart)record).AttributeId, record.Offset, ContextType.ListProperty);
          break;
        case BamlRecordType.PropertyArrayStart:
          StartProperty(PropertyType.List, ((BamlRecordPropertyArrayStart)record).AttributeId, record.Offset, ContextType.ArrayProperty);
          break;
        case BamlRecordType.PropertyDictionaryStart:
          StartProperty(PropertyType.Dictionary, ((BamlRecordPropertyIDictionaryStart)record).AttributeId, record.Offset, ContextType.DictionaryProperty);
          break;
        case BamlRecordType.PropertyComplexEnd:
        case BamlRecordType.PropertyListEnd:
        case BamlRecordType.PropertyArrayEnd:
        case BamlRecordType.PropertyDictionaryEnd:
          _contexts.Pop();
          break;
        case BamlRecordType.ConstructorParametersStart:
          _contexts.Push(new ContextElement(ContextType.ConstructorParameters));
          break;
        case BamlRecordType.ConstructorParametersEnd:
          _contexts.Pop();
          break;
        case BamlRecordType.Text:
        case BamlRecordType.TextWithConverter:
          AddText(((BamlRecordText)record).Value, record.Offset);
          break;
        case BamlRecordType.TextWithId:
          AddText(GetString(((BamlRecordTextWithId)record).ValueId), record.Offset);
          break;
        case BamlRecordType.LiteralContent:
          {
            BamlProperty property = new BamlProperty(PropertyType.LiteralContent, record.Offset);
            property.Value = ((BamlRecordLiteralContent)record).Value;
            AddProperty(property);
            break;
          }
      }
    }

    private string GetString(short id)
    {
      if (id < 0)
        return -id < StaticStrings.Length ? StaticStrings[-id] : null;
      string value;
      return _strings.TryGetValue(id, out value) ? value : null;
    }

    private string GetPropertyName(short id)
    {
      PropertyDeclaration declaration = GetPropertyDeclaration(id);
      return declaration != null ? declaration.DeclaringType + "." + declaration.Name : null;
    }

    /// <summary>
    /// A negative id is a type WPF knows (KnownElements), a positive one a TypeInfo record.
    /// </summary>
    internal TypeDeclaration GetTypeDeclaration(short typeId)
    {
      if (typeId < 0)
      {
        return GetKnownTypeDeclaration((short)-typeId);
      }
      BamlRecordTypeInfo info;
      if (!_types.TryGetValue(typeId, out info))
      {
        return null;
      }
      string fullName = info.TypeFullName;
      int dot = fullName.LastIndexOf('.');
      IAssemblyNameReference assembly;
      _assemblies.TryGetValue(info.AssemblyId, out assembly);
      TypeDeclaration declaration = new TypeDeclaration(fullName.Substring(dot + 1), dot > 0 ? fullName.Substring(0, dot) : string.Empty, assembly);
      declaration.IsCustomType = true;
      return declaration;
    }

    private static TypeDeclaration GetKnownTypeDeclaration(short id)
    {
      lock (_knownTypes)
      {
        TypeDeclaration declaration;
        if (_knownTypes.TryGetValue(id, out declaration))
          return declaration;
        KnownElements element = (KnownElements)id;
        string ns = string.Empty;
        IAssemblyNameReference assembly = null;
        try
        {
          Type type = WpfElements.GetKnownType(element);
          if (type != null)
          {
            ns = type.Namespace;
            assembly = BamlHelper.ParseAssemblyNameReference(type.Assembly.FullName);
          }
        }
        catch (Exception)
        {
          // WPF is not loadable here: the name is all that is known
        }
        if (assembly == null)
        {
          assembly = BamlHelper.GetDefaultAssembly(DefaultAssemblyID.PresentationFramework);
        }
        declaration = new TypeDeclaration(element.ToString(), ns, assembly);
        declaration.SetTypeId(id);
        _knownTypes[id] = declaration;
        return declaration;
      }
    }

    /// <summary>
    /// A negative id is a property WPF knows ("Owner_Name"), a positive one an AttributeInfo
    /// record.
    /// </summary>
    internal PropertyDeclaration GetPropertyDeclaration(short attributeId)
    {
      if (attributeId < 0)
      {
        string knownName = WpfElements.GetKnownPropertyName((short)-attributeId);
        if (knownName == null)
          return null;
        int separator = knownName.IndexOf('_');
        KnownElements owner;
        if (separator < 0 || !Enum.TryParse(knownName.Substring(0, separator), out owner))
          return new PropertyDeclaration(knownName);
        return new PropertyDeclaration(knownName.Substring(separator + 1), GetKnownTypeDeclaration((short)owner));
      }
      BamlRecordAttributeInfo info;
      if (!_attributes.TryGetValue(attributeId, out info))
      {
        return null;
      }
      return new PropertyDeclaration(info.Name, GetTypeDeclaration(info.OwnerTypeId));
    }

    private BamlProperty CreateProperty(PropertyType type, short attributeId, long offset)
    {
      BamlProperty property = new BamlProperty(type, offset);
      property.PropertyId = attributeId;
      property.PropertyDeclaration = GetPropertyDeclaration(attributeId);
      BamlElement element = CurrentElement;
      if (property.PropertyDeclaration != null && property.PropertyDeclaration.DeclaringType != null && element != null && element.TypeDeclaration != null
        && property.PropertyDeclaration.DeclaringType.Name != element.TypeDeclaration.Name)
      {
        // Grid.Row on a Button and the like
        property.IsAttachedProperty = true;
      }
      return property;
    }

    private void StartElement(short typeId, long offset)
    {
      BamlElement element = new BamlElement();
      element.TypeDeclaration = GetTypeDeclaration(typeId);
      if (_root == null)
      {
        _root = element;
      }
      else
      {
        AddValue(element, offset);
      }
      _elements.Push(element);
      _contexts.Push(new ContextElement(ContextType.Element));
    }

    private void EndElement()
    {
      _contexts.Pop();
      _elements.Pop();
    }

    private void StartProperty(PropertyType type, short attributeId, long offset, ContextType context)
    {
      BamlProperty property = CreateProperty(type, attributeId, offset);
      if (type != PropertyType.Complex)
      {
        property.Value = new ArrayList();
      }
      AddProperty(property);
      _contexts.Push(new ContextElement(context, property));
    }

    private void AddProperty(BamlProperty property)
    {
      BamlElement element = CurrentElement;
      if (element != null)
      {
        element.Properties.Add(property);
      }
    }

    /// <summary>
    /// Text is the value of the open complex property or list, an argument of the element, or
    /// else the element's content.
    /// </summary>
    private void AddText(string text, long offset)
    {
      ContextElement context = CurrentContext;
      if (context != null && context.Type == ContextType.ComplexProperty && context.Property.Value == null)
      {
        context.Property.Value = text;
        context.Property.Offset = offset;
        return;
      }
      if (context != null && context.Type == ContextType.ConstructorParameters)
      {
        CurrentElement.Arguments.Add(text);
        return;
      }
      if (context != null && context.Type != ContextType.Element)
      {
        AddValue(text, offset);
        return;
      }
      BamlElement element = CurrentElement;
      if (element == null)
        return;
      foreach (BamlProperty existing in element.Properties)
      {
        if (existing.PropertyType == PropertyType.Content)
        {
          ContentList list = existing.Value as ContentList;
          if (list == null)
          {
            list = new ContentList();
            list.Add(existing.Value);
            list.Offsets.Add(existing.Offset);
            existing.Value = list;
          }
          list.Add(text);
          list.Offsets.Add(offset);
          return;
        }
      }
      BamlProperty content = new BamlProperty(PropertyType.Content, offset);
      content.Value = text;
      element.Properties.Add(content);
    }

    /// <summary>
    /// Hands a child element or text to the open property, or makes it content of the element.
    /// </summary>
    private void AddValue(object value, long offset)
    {
      ContextElement context = CurrentContext;
      if (context == null)
        return;
      switch (context.Type)
      {
        case ContextType.ComplexProperty:
          if (context.Property.Value == null)
          {
            context.Property.Value = value;
          }
          else
          {
            IList list = context.Property.Value as IList;
            if (list == null)
            {
              list = new ArrayList();
              list.Add(context.Property.Value);
              context.Property.Value = list;
            }
            list.Add(value);
          }
          break;
        case ContextType.ListProperty:
        case ContextType.ArrayProperty:
        case ContextType.DictionaryProperty:
          ((IList)context.Property.Value).Add(value);
          break;
        case ContextType.ConstructorParameters:
          CurrentElement.Arguments.Add(value);
          break;
        case ContextType.Element:
          {
            BamlElement parent = CurrentElement;
            BamlProperty content = null;
            foreach (BamlProperty existing in parent.Properties)
            {
              if (existing.PropertyType == PropertyType.Content)
                content = existing;
            }
            if (content == null)
            {
              content = new BamlProperty(PropertyType.Content, offset);
              content.Value = new ArrayList();
              parent.Properties.Add(content);
            }
            IList children = content.Value as IList;
            if (children == null)
            {
              children = new ArrayList();
              children.Add(content.Value);
              content.Value = children;
            }
            children.Add(value);
            break;
          }
      }
    }

    #endregion
  }
}
