/*
 * Extends the string-value record with a 16-bit name id that follows the base data. Load and write
 * both call the base first, so the id sits at the same position on both paths.
 */
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Definition for Baml record BamlRecordDefAttribute type 103
  /// </summary>
  internal class BamlRecordDefAttribute : BamlRecordStringValue
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.DefAttribute; }
    }

    private short _nameId;
    public short NameId
    {
      get { return _nameId; }
      set { _nameId = value; }
    }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      base.LoadRecordData(reader);

      _nameId = reader.ReadInt16();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      base.WriteRecordData(writer);

      writer.Write(_nameId);
    }
  }
}
