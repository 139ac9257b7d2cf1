using System.IO;

using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents record type 105
  /// </summary>
  internal class BamlRecordDefAttributeKeyType : BamlRecord, IValuePositionRecord
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.DefAttributeKeyType; }
    }

    private short _typeId;
    /// <summary>
    /// The type of the element with the x:Key
    /// </summary>
    public short TypeId
    {
      get { return _typeId; }
      set { _typeId = value; }
    }

    private bool _createWithTypeConverter;
    /// <summary>
    /// For internal use only
    /// </summary>
    public bool CreateWithTypeConverter
    {
      get { return _createWithTypeConverter; }
      set { _createWithTypeConverter = value; }
    }

    private bool _isInjected;
    /// <summary>
    /// For internal use only
    /// </summary>
    public bool IsInjected
    {
      get { return _isInjected; }
      set {  _isInjected = value; }
    }

    private bool _shared;
    private bool _sharedSet;

    private int _valuePos;
    /// <summary>
    /// Offset into the baml stream where the x:Key value is defined
    /// </summary>
    public int ValuePosition
    {
      get { return _valuePos; }
      set { _valuePos = value; }
    }

    private int _valuePositionPosition;
    /// <summary>
    /// Offset of the x:Key value offset itself
    /// </summary>
    public int ValuePositionPosition
    {
      get { return _valuePositionPosition; }
      set { _valuePositionPosition = value; }
    }

    /// <summary>
    /// Holds 3 until LoadRecordData runs, then the number of bytes actually consumed. Example: 2
    /// (type id) + 1 (flags) + 4 (value position) + 1 + 1 (shared flags) = 9.
    /// </summary>
    private int _recordSize = 3;
    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      long startPosition = reader.Position;

      _typeId = reader.ReadInt16();
      // bitfield. set the bits
      byte bits = reader.ReadByte();
      // Bit 0 is CreateWithTypeConverter and bit 1 is IsInjected. Any other bits are dropped, and
      // writing emits them as zero.
      _createWithTypeConverter = (bits & 0x1) != 0;
      _isInjected = (bits & 0x2) != 0;
      _valuePos = reader.ReadInt32();
      _shared = reader.ReadBoolean();
      _sharedSet = reader.ReadBoolean();

      long bytesRead = reader.Position - startPosition;
      _recordSize = (int)bytesRead;
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(_typeId);
      // bitfield. set the bits
      byte bits = (byte)((_createWithTypeConverter ? 1 : 0) | (_isInjected ? 2 : 0));
      writer.Write(bits);
      // Recorded just before the value position is written, so it marks the offset of those four
      // bytes in the output.
      this.ValuePositionPosition = (int)writer.Seek(0, SeekOrigin.Current);
      writer.Write(_valuePos);
      writer.Write(_shared);
      writer.Write(_sharedSet);
    }

    public override int RecordSize
    {
      get { return _recordSize; }
    }
  }
}
