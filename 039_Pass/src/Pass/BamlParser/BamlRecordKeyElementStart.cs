using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents the key element start record.  This is used by ResourceDictionary
  /// </summary>
  internal class BamlRecordKeyElementStart : BamlRecord, IValuePositionRecord
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.KeyElementStart; }
    }

    /// <summary>
    /// Information about the type of the next element
    /// </summary> 
    private short _typeId;
    public short TypeId
    {
      get { return _typeId; }
      set { _typeId = value; }
    }

    /// <summary>
    /// For internal use only
    /// </summary>
    private bool _createWithTypeConverter;
    public bool CreateWithTypeConverter
    {
      get { return _createWithTypeConverter; }
      set { _createWithTypeConverter = value; }
    }

    /// <summary>
    /// For internal use only
    /// </summary>
    private bool _isInjected;
    public bool IsInjected
    {
      get { return _isInjected; }
      set { _isInjected = value; }
    }

    private bool _shared;
    private bool _sharedSet;

    private int _valuePos;
    /// <summary>
    /// Read after the key string in resource dictionary, position
    /// of the value
    /// </summary>
    public int ValuePosition
    {
      get { return _valuePos; }
      set { _valuePos = value; }
    }

    private int _valuePositionPosition;
    /// <summary>
    /// Position of the value position in the stream
    /// </summary>
    public int ValuePositionPosition
    {
      get { return _valuePositionPosition; }
      set { _valuePositionPosition = value; }
    }

    /// <summary>
    /// Holds 3 until LoadRecordData runs, then the bytes actually read. A complete record gives 2
    /// (type id) + 1 (flags) + 4 (value position) + 1 + 1 (shared flags) = 9.
    /// </summary>
    private int _recordSize = 3;

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      long startPosition = reader.Position;

      this.TypeId = reader.ReadInt16();
      // bitfield. set the bits
      byte bits = reader.ReadByte();
      // Bit 0 maps to CreateWithTypeConverter and bit 1 to IsInjected. Other bits are not kept,
      // and WriteRecordData writes them as zero.
      this.CreateWithTypeConverter = (bits & 0x1) != 0;
      this.IsInjected = (bits & 0x2) != 0;
      _valuePos = reader.ReadInt32();
      _shared = reader.ReadBoolean();
      _sharedSet = reader.ReadBoolean();

      long bytesRead = reader.Position - startPosition;
      _recordSize = (int)bytesRead;
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(this.TypeId);
      // bitfield. set the bits
      byte bits = (byte)((this.CreateWithTypeConverter ? 1 : 0) | (this.IsInjected ? 2 : 0));
      writer.Write(bits);
      // Taken immediately before the four-byte value position, so ValuePositionPosition locates
      // those bytes in the written stream. Keep this call directly ahead of writing _valuePos.
      this.ValuePositionPosition = (int)writer.Seek(0, System.IO.SeekOrigin.Current);
      writer.Write(_valuePos);
      writer.Write(_shared);
      writer.Write(_sharedSet);
    }
    public override int RecordSize
    {
      get { return this._recordSize; }
    }
  }
}
