using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents Baml record BamlRecordElementStart type 1
  /// </summary>
  internal class BamlRecordElementStart : BamlRecord
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.ElementStart; }
    }

    /// <summary>
    /// Three bytes: two for the Int16 type id and one for the flag byte.
    /// </summary>
    public override int RecordSize
    {
      get
      {
        return 3;
      }
    }

    private short _typeId;
    /// <summary>
    /// Information about the type of the next element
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
      set { _isInjected = value; }
    }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      this.TypeId = reader.ReadInt16();
      // bitfield. set the bits
      byte bits = reader.ReadByte();
      // Bit 0 holds CreateWithTypeConverter and bit 1 holds IsInjected. Other bits are ignored on
      // read.
      this.CreateWithTypeConverter = (bits & 0x1) != 0;
      this.IsInjected = (bits & 0x2) != 0;
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(this.TypeId);
      // bitfield. set the bits
      byte bits = (byte)((this.CreateWithTypeConverter ? 1 : 0) | (this.IsInjected ? 2 : 0));
      writer.Write(bits);
    }
  }
}
