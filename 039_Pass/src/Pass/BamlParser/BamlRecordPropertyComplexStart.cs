using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents record BamlRecordPropertyComplexStart type 16
  /// </summary>
  internal class BamlRecordPropertyComplexStart : BamlRecord
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.PropertyComplexStart; }
    }

    /// <summary>
    /// Size of the record
    /// </summary>
    public override int RecordSize
    {
      get { return 2; }
    }

    private short _attributeId;
    /// <summary>
    /// Gets or sets the attribute id of the record, which specifies the name of the property
    /// </summary>
    public short AttributeId
    {
      get { return _attributeId; }
      set { _attributeId = value; }
    }

    /// <summary>
    /// The record holds only the Int16 attribute id, so RecordSize returns 2. Read and write must
    /// stay limited to this one field.
    /// </summary>
    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      _attributeId = reader.ReadInt16();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(_attributeId);
    }
  }
}
