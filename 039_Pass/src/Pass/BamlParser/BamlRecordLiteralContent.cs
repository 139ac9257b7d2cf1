/*
 * Literal content: the base string value followed by two 32-bit fields.
 */
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  internal class BamlRecordLiteralContent : BamlRecordStringValue
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.LiteralContent; }
    }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      base.LoadRecordData(reader);
      // Both Int32 values are read only to advance past them and are not stored. The write emits 0
      // in each place.
      reader.ReadInt32();
      reader.ReadInt32();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      base.WriteRecordData(writer);
      writer.Write(0); // converterType
      writer.Write(0); // converterArguments
    }
  }
}
