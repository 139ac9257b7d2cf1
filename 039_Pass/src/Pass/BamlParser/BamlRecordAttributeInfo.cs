/*
 * Holds one attribute definition: a 16-bit attribute id, the 16-bit id of its owning type, a
 * one-byte usage code and a name string. Load and write use that same order, so the two methods
 * must change together.
 */
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents BamlRecordAttributeInfo record
  /// </summary>
  internal class BamlRecordAttributeInfo : BamlRecordVariableSize
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.AttributeInfo; }
    }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      this.AttributeId = reader.ReadInt16();
      this.OwnerTypeId = reader.ReadInt16();
      // Any byte value is cast to the enum without checking that it is defined. The write casts it
      // back to a byte, so an unknown code such as 200 survives a load and a write unchanged.
      this.AttributeUsage = (BamlAttributeUsage)reader.ReadByte();
      this.Name = reader.ReadString();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(this.AttributeId);
      writer.Write(this.OwnerTypeId);
      writer.Write((byte)AttributeUsage);
      writer.Write(this.Name);
    }

    private string _name;
    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    private short _attributeId;
    public short AttributeId
    {
      get { return _attributeId; }
      set { _attributeId = value; }
    }

    private short _ownerTypeId;
    public short OwnerTypeId
    {
      get { return _ownerTypeId; }
      set { _ownerTypeId = value; }
    }

    private BamlAttributeUsage _attributeUsage;
    public BamlAttributeUsage AttributeUsage
    {
      get { return _attributeUsage; }
      set { _attributeUsage = value; }
    }
  }
}
