/*
 * The record BamlRecordFactory creates for PresentationOptionsAttribute: the base string-value
 * data followed by a 16-bit name id. Load and write both call the base first, so the id always
 * stays last.
 */
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Definition for Baml record BamlPresentationOptionsAttribute type 104
  /// </summary>
  internal class BamlRecordPresentaionOptionsAttribute : BamlRecordStringValue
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

      this.NameId = reader.ReadInt16();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      base.WriteRecordData(writer);

      writer.Write(this.NameId);
    }
  }
}
