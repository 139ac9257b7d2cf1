using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
  /// <summary>
  /// Represents BamlRecordAssemblyInfo record
  /// </summary>
  internal class BamlRecordAssemblyInfo : BamlRecordVariableSize
  {
    public override BamlRecordType RecordType
    {
      get { return BamlRecordType.AssemblyInfo; }
    }

    public override void LoadRecordData(IDotNetBinaryReader reader)
    {
      this.AssemblyId = reader.ReadInt16();
      this.AssemblyFullName = reader.ReadString();
    }

    public override void WriteRecordData(BamlBinaryWriter writer)
    {
      writer.Write(this.AssemblyId);
      writer.Write(this.AssemblyFullName);
    }

    private short _assemblyId;
    public short AssemblyId
    {
      get { return _assemblyId; }
      set { _assemblyId = value; }
    }

    private string _assemblyFullName;
    public string AssemblyFullName
    {
      get { return _assemblyFullName; }
      set { _assemblyFullName = value; }
    }
  }
}
