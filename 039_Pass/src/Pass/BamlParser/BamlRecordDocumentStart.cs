/*
 * Reads and writes the document header: an async-load flag, a 32-bit maximum async record count
 * and a debug flag, in that order on both paths.
 */
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents BamlRecordDocumentStart record
  /// </summary>
  internal class BamlRecordDocumentStart : BamlRecord
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.DocumentStart; }
    }

    /// <summary>
    /// Six bytes fits the header when each Boolean takes one byte: 1 + 4 + 1.
    /// </summary>
    public override int RecordSize
    {
      get { return 6; }
    }


    private bool _debug;
    public bool IsDebugBaml
    {
      get { return _debug; }
      set { _debug = value; }
    }

    private int _maxAsyncRecords;
    public int MaxAsyncRecords
    {
      get { return _maxAsyncRecords; }
      set { _maxAsyncRecords = value; }
    }

    private bool _loadAsync;
    public bool LoadAsync
    {
      get { return _loadAsync; }
      set { _loadAsync = value; }
    }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      // This order must match WriteRecordData exactly. Swapping two reads would shift the Int32
      // across the flag bytes.
      this.LoadAsync = reader.ReadBoolean();
      this.MaxAsyncRecords = reader.ReadInt32();
      this.IsDebugBaml = reader.ReadBoolean();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(this.LoadAsync);
      writer.Write(this.MaxAsyncRecords);
      writer.Write(this.IsDebugBaml);
    }
  }
}
