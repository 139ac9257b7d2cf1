using System;
using System.IO;
using System.Text;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Record type codes of the WPF BAML format; the numbers are the type byte of each record in a
  /// .baml stream.
  /// </summary>
  internal enum BamlRecordType : byte
  {
    Unknown = 0,
    DocumentStart,
    DocumentEnd,
    ElementStart,
    ElementEnd,
    Property,
    PropertyCustom,
    PropertyComplexStart,
    PropertyComplexEnd,
    PropertyArrayStart,
    PropertyArrayEnd,
    PropertyListStart,
    PropertyListEnd,
    PropertyDictionaryStart,
    PropertyDictionaryEnd,
    LiteralContent,
    Text,
    TextWithConverter,
    RoutedEvent,
    ClrEvent,
    XmlnsProperty,
    XmlAttribute,
    ProcessingInstruction,
    Comment,
    DefTag,
    DefAttribute,
    EndAttributes,
    PIMapping,
    AssemblyInfo,
    TypeInfo,
    TypeSerializerInfo,
    AttributeInfo,
    StringInfo,
    PropertyStringReference,
    PropertyTypeReference,
    PropertyWithExtension,
    PropertyWithConverter,
    DeferableContentStart,
    DefAttributeKeyString,
    DefAttributeKeyType,
    KeyElementStart,
    KeyElementEnd,
    ConstructorParametersStart,
    ConstructorParametersEnd,
    ConstructorParameterType,
    ConnectionId,
    ContentProperty,
    NamedElementStart,
    StaticResourceStart,
    StaticResourceEnd,
    StaticResourceId,
    TextWithId,
    PresentationOptionsAttribute,
    LineNumberAndPosition,
    LinePosition,
    OptimizedStaticResource,
    PropertyWithStaticResourceId,
    LastRecordType
  }

  /// <summary>
  /// A record whose data holds the stream position of a dictionary value; ValuePositionPosition
  /// is where that position was written, so it can be patched after the values are written.
  /// </summary>
  internal interface IValuePositionRecord
  {
    int ValuePosition { get; set; }

    int ValuePositionPosition { get; set; }
  }

  /// <summary>
  /// Base of all BAML records: one type byte followed by the record data.
  /// </summary>
  internal abstract class BamlRecord
  {
    public virtual BamlRecordType RecordType
    {
      get { return BamlRecordType.Unknown; }
    }

    /// <summary>
    /// Size of the data of a fixed-size record.
    /// </summary>
    public virtual int RecordSize
    {
      get { return 0; }
    }

    /// <summary>
    /// Stream position just after the type byte.
    /// </summary>
    public long Offset { get; set; }

    public virtual void LoadRecordData(IDotNetBinaryReader reader)
    {
    }

    public virtual void WriteRecordData(BamlBinaryWriter writer)
    {
    }

    /// <summary>
    /// Writes the type byte and the data.
    /// </summary>
    public virtual void Write(BamlBinaryWriter writer)
    {
      writer.Write((byte)RecordType);
      WriteRecordData(writer);
    }

    public override string ToString()
    {
      return RecordType.ToString();
    }
  }

  /// <summary>
  /// A record whose data is preceded by its size as a 7-bit encoded int. The size counts the size
  /// field itself and the data, not the type byte.
  /// </summary>
  internal abstract class BamlRecordVariableSize : BamlRecord
  {
    private int _recordSize;

    public override int RecordSize
    {
      get { return _recordSize; }
    }

    public void LoadRecordSize(IDotNetBinaryReader reader)
    {
      _recordSize = reader.ReadCompressedInt32();
    }

    public override void Write(BamlBinaryWriter writer)
    {
      writer.Write((byte)RecordType);

      // The data is written to a buffer first, so the size is known before it.
      MemoryStream buffer = new MemoryStream();
      BamlBinaryWriter dataWriter = new BamlBinaryWriter(buffer);
      long dataStart = writer.Seek(0, SeekOrigin.Current);
      WriteRecordData(dataWriter);
      dataWriter.Flush();

      int dataSize = (int)buffer.Length;
      int size = dataSize + 1;
      while (BamlBinaryWriter.SizeOfCompressedInt32(size) + dataSize != size)
      {
        size = BamlBinaryWriter.SizeOfCompressedInt32(size) + dataSize;
      }
      _recordSize = size;
      writer.WriteCompressedInt32(size);
      int headerSize = (int)(writer.Seek(0, SeekOrigin.Current) - dataStart);
      // Positions taken while the data was written are relative to the buffer.
      IValuePositionRecord valuePositionRecord = this as IValuePositionRecord;
      if (valuePositionRecord != null)
      {
        valuePositionRecord.ValuePositionPosition += (int)dataStart + headerSize;
      }
      writer.Write(buffer.ToArray());
    }
  }

  /// <summary>
  /// Binary writer of BAML streams: strings with 7-bit length prefixes in UTF-8, compressed ints.
  /// </summary>
  internal class BamlBinaryWriter : BinaryWriter
  {
    public BamlBinaryWriter(Stream stream)
      : base(stream)
    {
    }

    public BamlBinaryWriter(Stream stream, Encoding encoding)
      : base(stream, encoding)
    {
    }

    public void WriteCompressedInt32(int value)
    {
      Write7BitEncodedInt(value);
    }

    public static int SizeOfCompressedInt32(int value)
    {
      int size = 1;
      uint v = (uint)value;
      while (v >= 0x80)
      {
        v >>= 7;
        size++;
      }
      return size;
    }
  }

  /// <summary>
  /// Declares a type used by the document: its id, the id of its assembly and its full name.
  /// </summary>
  internal class BamlRecordTypeInfo : BamlRecordVariableSize
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.TypeInfo; }
    }

    public short TypeId { get; set; }

    /// <summary>
    /// The low 12 bits are the assembly id, the high bits are flags kept as read.
    /// </summary>
    public short AssemblyIdAndFlags { get; set; }

    public short AssemblyId
    {
      get { return (short)(AssemblyIdAndFlags & 0x0FFF); }
    }

    public string TypeFullName { get; set; }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      TypeId = reader.ReadInt16();
      AssemblyIdAndFlags = reader.ReadInt16();
      TypeFullName = reader.ReadString();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(TypeId);
      writer.Write(AssemblyIdAndFlags);
      writer.Write(TypeFullName);
    }
  }

  /// <summary>
  /// Maps an xmlns prefix to an XML namespace and the assemblies that serve it.
  /// </summary>
  internal class BamlRecordXmlnsProperty : BamlRecordVariableSize
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.XmlnsProperty; }
    }

    public string Prefix { get; set; }

    public string XmlNamespace { get; set; }

    public short[] AssemblyIds { get; set; } = new short[0];

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      Prefix = reader.ReadString();
      XmlNamespace = reader.ReadString();
      short count = reader.ReadInt16();
      AssemblyIds = new short[count];
      for (int i = 0; i < count; i++)
      {
        AssemblyIds[i] = reader.ReadInt16();
      }
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(Prefix);
      writer.Write(XmlNamespace);
      writer.Write((short)AssemblyIds.Length);
      foreach (short id in AssemblyIds)
      {
        writer.Write(id);
      }
    }
  }

  /// <summary>
  /// Line number and position of the next record in the source XAML.
  /// </summary>
  internal class BamlRecordLineAndPosition : BamlRecord
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.LineNumberAndPosition; }
    }

    public override int RecordSize
    {
      get { return 8; }
    }

    public uint LineNumber { get; set; }

    public uint LinePosition { get; set; }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      LineNumber = reader.ReadUInt32();
      LinePosition = reader.ReadUInt32();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(LineNumber);
      writer.Write(LinePosition);
    }
  }

  /// <summary>
  /// A complex property whose value is a string of the string table.
  /// </summary>
  internal class BamlRecordPropertyStringReference : BamlRecordPropertyComplexStart
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.PropertyStringReference; }
    }

    public override int RecordSize
    {
      get { return 4; }
    }

    public short StringId { get; set; }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      base.LoadRecordData(reader);
      StringId = reader.ReadInt16();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      base.WriteRecordData(writer);
      writer.Write(StringId);
    }
  }

  /// <summary>
  /// A property whose value is a type (x:Type).
  /// </summary>
  internal class BamlRecordPropertyTypeReference : BamlRecordPropertyComplexStart
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.PropertyTypeReference; }
    }

    public override int RecordSize
    {
      get { return 4; }
    }

    public short TypeId { get; set; }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      base.LoadRecordData(reader);
      TypeId = reader.ReadInt16();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      base.WriteRecordData(writer);
      writer.Write(TypeId);
    }
  }

  /// <summary>
  /// Starts the deferred values of a resource dictionary; ContentSize is the byte count of the
  /// keys and values that follow.
  /// </summary>
  internal class BamlRecordDeferableContentStart : BamlRecord
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.DeferableContentStart; }
    }

    public override int RecordSize
    {
      get { return 4; }
    }

    public int ContentSize { get; set; }

    /// <summary>
    /// Where ContentSize was written, so it can be patched after the content is written.
    /// </summary>
    public long ContentSizePosition { get; set; }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      ContentSize = reader.ReadInt32();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      ContentSizePosition = writer.Seek(0, SeekOrigin.Current);
      writer.Write(ContentSize);
    }
  }

  /// <summary>
  /// A static resource reference written in place: flags and the id of the key value.
  /// </summary>
  internal class BamlRecordOptimizedStaticResource : BamlRecord
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.OptimizedStaticResource; }
    }

    public override int RecordSize
    {
      get { return 3; }
    }

    public byte Flags { get; set; }

    public short ValueId { get; set; }

    public bool IsKeyStaticExtension
    {
      get { return (Flags & 0x02) != 0; }
    }

    public bool IsKeyTypeExtension
    {
      get { return (Flags & 0x01) != 0; }
    }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      Flags = reader.ReadByte();
      ValueId = reader.ReadInt16();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(Flags);
      writer.Write(ValueId);
    }
  }
}
