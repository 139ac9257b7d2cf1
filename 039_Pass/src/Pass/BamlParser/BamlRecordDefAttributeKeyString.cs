using System.IO;

using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents record type 106
  /// </summary>
  internal class BamlRecordDefAttributeKeyString : BamlRecordStringValue, IValuePositionRecord
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.DefAttributeKeyString; }
    }

    private short _valueId;
    /// <summary>
    /// The value id of the key
    /// </summary>
    public short ValueId
    {
      get { return _valueId; }
      set { _valueId = value; }
    }

    private int _valuePos;
    /// <summary>
    /// The value position of the key
    /// </summary>
    public int ValuePosition
    { 
      get {  return _valuePos; }
      set { _valuePos = value; }
    }

    private int _valuePositionPosition;
    /// <summary>
    /// The position on stream on value pos of the record
    /// </summary>
    public int ValuePositionPosition
    {
      get { return _valuePositionPosition; }
      set { _valuePositionPosition = value; }
    }

    private bool _shared;
    private bool _sharedSet;

    /// <summary>
    /// Layout is the Int16 value id, the four-byte value position, then the two one-byte shared
    /// flags. The write method keeps this order.
    /// </summary>
    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      _valueId = reader.ReadInt16();
      _valuePos = reader.ReadInt32();
      _shared =reader.ReadBoolean();
      _sharedSet =reader.ReadBoolean();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(_valueId);
      // Taken just before the value position is written, so ValuePositionPosition marks where
      // those four bytes sit in the output and they can be located again.
      ValuePositionPosition = (int)writer.Seek(0, SeekOrigin.Current);
      writer.Write(_valuePos);
      writer.Write(_shared);
      writer.Write(_sharedSet);
    }
  }
}
