/*
 * Closes a key element and declares only its record type.
 */
namespace Pass.BamlParser
{
  internal class BamlRecordKeyElementEnd : BamlRecord
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.KeyElementEnd; }
    }
  }
}
