namespace Garletor.Passolo.Telemetry
{
	/// <summary>
	/// Recives informations from the runing environment
	/// </summary>
	public interface IAssemblyLoader
	{
		string AssemblyName { get; }
		string AssemblyVersion { get; }
	}
}
