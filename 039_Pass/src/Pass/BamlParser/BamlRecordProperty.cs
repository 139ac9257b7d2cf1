using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Definition for Baml record BamlRecordProperty type 3
  /// </summary>
  internal class BamlRecordProperty : BamlRecordStringValue
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.Property; }
    }

    private short _attribId;
    /// <summary>
    /// ID number of the type and property for the record
    /// </summary>
    public short AttributeId
    {
      get { return _attribId; }
      set { _attribId = value; }
    }

    /// <summary>
    /// Unlike DefAttribute, the attribute id comes before the string value here, so base loading is
    /// not called and both fields are read directly.
    /// </summary>
    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      _attribId = reader.ReadInt16();
      Value = reader.ReadString();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(_attribId);
      writer.Write(Value);
    }
  }
}
