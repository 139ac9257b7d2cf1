using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents Baml record BamlRecordConstructorParameterType, type 31
  /// </summary>
  internal class BamlRecordConstructorParameterType : BamlRecord
  {
    /// <summary>
    /// Two bytes, the size of the single Int16 type id. This must stay equal to what LoadRecordData
    /// reads and WriteRecordData writes.
    /// </summary>
    public override int RecordSize
    {
      get { return 2; }
    }

    public override BamlRecordType RecordType
    {
      get
      {
        return BamlRecordType.ConstructorParameterType;
      }
    }

    /// <summary>
    /// The type of the constructor parameter
    /// </summary>
    private short _typeId;
    /// <summary>
    /// The type ID of the constructor parameter
    /// </summary>
    public short TypeId
    {
      get { return _typeId; }
      set { _typeId = value; }
    }

    /// <summary>
    /// Initialize the type of the object with the content of record
    /// </summary>
    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      // The id is stored as read and is not resolved to a type here.
      _typeId = reader.ReadInt16();
    }

    /// <summary>
    /// Write out the content of the record
    /// </summary>
    /// <param name="writer"></param>
    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(_typeId);
    }
  }
}
