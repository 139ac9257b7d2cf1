/*
 * Models a record whose data is the base string-value portion followed by a 16-bit name id. Load
 * and write both call the base first, so the id always comes after the inherited fields on both
 * paths.
 */
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Definition for Baml record BamlPresentationOptionsAttribute type 104
  /// </summary>
  internal class BamlPresentationOptionsAttribute : BamlRecordStringValue
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.PresentationOptionsAttribute; }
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
