/*
 * Carries one 32-bit connection id. Load reads it and write emits it back unchanged.
 */
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents Baml record BamlRecordConnectionId, type 64
  /// </summary>
  internal class BamlRecordConnectionId : BamlRecord
  {
    private int _connectionId;
    public int ConnectionId
    {
      get { return _connectionId; }
      set { _connectionId = value; }
    }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      _connectionId = reader.ReadInt32();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(_connectionId);
    }

    /// <summary>
    /// Four bytes, matching the single Int32 that LoadRecordData reads. This value must change if
    /// more fields are added.
    /// </summary>
    public override int RecordSize
    {
      get { return 4; }
    }

    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.ConnectionId; }
    }
  }
}
