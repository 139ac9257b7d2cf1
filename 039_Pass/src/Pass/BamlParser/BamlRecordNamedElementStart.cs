using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents Baml record BamlRecordNamedElementStart type 13
  /// </summary>
  internal class BamlRecordNamedElementStart : BamlRecord
  {
    public override int RecordSize
    {
      get { return 3; }
    }

    public override BamlRecordType RecordType
    {
      get
      {
        return BamlRecordType.NamedElementStart;
      }
    }

    /// <summary>
    /// The object for the element
    /// </summary>
    private short _typeId;
    /// <summary>
    /// The ID of the type of the object for the element
    /// </summary>
    public short TypeId
    {
      get { return _typeId; }
      set { _typeId = value; }
    }

    private string _runtimeName;
    /// <summary>
    /// The runtime name of the elment
    /// </summary>
    public string RuntimeName
    {
      get { return _runtimeName; }
      set { _runtimeName = value; }
    }

    /// <summary>
    /// Layout is the Int16 type id followed by the runtime name string. The write method keeps the
    /// same order.
    /// </summary>
    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      this.TypeId = reader.ReadInt16();
      _runtimeName = reader.ReadString();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(this.TypeId);
      writer.Write(_runtimeName);
    }
  }
}
