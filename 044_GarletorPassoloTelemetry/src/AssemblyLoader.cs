/*
 * Reports the simple name of the executing assembly and the file version read from its file on
 * disk.
 */
namespace Garletor.Passolo.Telemetry
{
    using System.Diagnostics;
    using System.Reflection;

    public class AssemblyLoader : IAssemblyLoader
    {
        public string AssemblyName => Assembly.GetExecutingAssembly().GetName().Name;

        public string AssemblyVersion => FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
    }
}
