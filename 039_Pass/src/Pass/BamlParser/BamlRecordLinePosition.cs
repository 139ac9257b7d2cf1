/*
 * Carries a single line position as a 32-bit value.
 */
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents record BamlRecordLinePosition type 15
  /// </summary>
  internal class BamlRecordLinePosition : BamlRecord
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.LinePosition; }
    }

    /// <summary>
    /// Four bytes, the single value read.
    /// </summary>
    public override int RecordSize
    {
      get { return 4; }
    }

    private uint _linePos;
    public uint LinePosition
    {
      get { return _linePos; }
      set { _linePos = value; }
    }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      // The Int32 read is cast to uint, so in the default unchecked context bits that read as -1
      // become 4294967295.
      _linePos = (uint)reader.ReadInt32();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(_linePos);
    }
  }
}
