/*
 * Names an element's content property by a 16-bit attribute id. The id is the record's only field,
 * read and written back unchanged.
 */
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents Baml record BamlRecordContentProperty, type 51
  /// </summary>
  internal class BamlRecordContentProperty : BamlRecord
  {
    /// <summary>
    /// Two bytes, the size of the single Int16 attribute id.
    /// </summary>
    public override int RecordSize
    {
      get { return 2; }
    }

    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.ContentProperty; }
    }

    private short _attributeId;
    public short AttributeId
    {
      get { return _attributeId; }
      set { _attributeId = value; }
    }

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
