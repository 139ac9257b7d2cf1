/*
 * Maps an XML namespace to a CLR namespace and a 16-bit assembly id. The XML namespace string
 * comes first, then the CLR namespace, then the id, on both load and write.
 */
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents record type for BamlRecordPIMapping
  /// </summary>
  internal class BamlRecordPIMapping : BamlRecordVariableSize
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.PIMapping; }
    }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      this.XmlNamespace = reader.ReadString();
      this.ClrNamespace = reader.ReadString();
      this.AssemblyId = reader.ReadInt16();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(this.XmlNamespace);
      writer.Write(this.ClrNamespace);
      writer.Write(this.AssemblyId);
    }

    /// <summary>
    /// The fields are declared in a different order from the stream. Serialization order comes only
    /// from the two methods above.
    /// </summary>
    private string _clrNs;
    public string ClrNamespace
    {
      get { return _clrNs; }
      set { _clrNs = value; }
    }

    private string _xmlNs;
    public string XmlNamespace
    {
      get { return _xmlNs; }
      set { _xmlNs = value; }
    }

    private short _assemblyId;
    public short AssemblyId
    {
      get { return _assemblyId; }
      set { _assemblyId = value; }
    }
  }
}
