using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents record BamlRecordPropertyArrayStart type 14
  /// </summary>
  internal class BamlRecordPropertyArrayStart : BamlRecord
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.PropertyArrayStart; }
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
    /// The record holds only the Int16 attribute id, which is why RecordSize returns 2. Adding a
    /// field means raising that size too.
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
