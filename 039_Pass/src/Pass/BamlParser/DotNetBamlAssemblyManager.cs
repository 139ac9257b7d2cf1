/*
 * Wraps an assembly loader and the path of a main assembly file. The main assembly stays null
 * until LoadMainAssembly loads that file and stores its Assembly. Members that read it (full name,
 * manifest resource names and streams, referenced assemblies) therefore need LoadMainAssembly
 * called first, which HaveMainAssembly lets callers check. Type resolution and loading by name or
 * file go straight to the loader.
 */
using System.Reflection;
using DotNetCoreSupport.Common;
namespace Pass.BamlParser
{
    public class DotNetBamlAssemblyManager : IDotNetBamlAssemblyManager
    {
        private DotNetXAssemblyLoader Loader;
        private Assembly MainAssembly = (null);
        private string MainAssemblyFile;
        public DotNetBamlAssemblyManager(string mainAssemblyFile, IDotNetXAssemblyLoader loader)
        {
            MainAssemblyFile = mainAssemblyFile;
            // Only a DotNetXAssemblyLoader works here: any other IDotNetXAssemblyLoader becomes
            // null through the 'as' cast, and every loading call would then fail.
            Loader = loader as DotNetXAssemblyLoader;
        }

        public bool HaveMainAssembly()
        {
            return (MainAssembly != (null));
        }
        internal Assembly GetMainAssembly()
        {
            return MainAssembly;
        }
        internal string GetMainAssemblyFile()
        {
            return MainAssemblyFile;
        }

        public string GetMainAssemblyFullName()
        {
            return MainAssembly.FullName;
        }

        public string[] GetMainAssemblyManifestResourceNames()
        {
            return MainAssembly.GetManifestResourceNames();
        }

        public IDotNetStream GetMainAssemblyManifestResourceStream(string resource)
        {
            // The manifest stream is wrapped in a DotNetStream so it can be handed out as
            // IDotNetStream.
            return new DotNetStream(MainAssembly.GetManifestResourceStream(resource));
        }

        public DotNetXAssembly LoadAssemblyByName(string fullName)
        {
            return Loader.LoadAssemblyByName(fullName);
        }

        public DotNetXType ResolveType(string assemblyName, string typeName)
        {
            return Loader.ResolveType(assemblyName, typeName);
        }
        public DotNetXAssembly LoadAssemblyFile(string file)
        {
            return Loader.LoadAssemblyFile(file, false);
        }
        public DotNetXAssembly LoadMainAssembly()
        {
            DotNetXAssembly dotAss = Loader.LoadAssemblyFile(MainAssemblyFile, false);
            MainAssembly = dotAss.Assembly;
            return dotAss;
        }

        /// <summary>
        /// Loads each assembly that the main assembly references, by full name, and adds every
        /// failed load to errors rather than stopping, so one missing reference does not block the
        /// rest.
        /// </summary>
        public void ResolveMainReferencedAssemblies(IDotNetErrors errors)
        {
            AssemblyName[] names = MainAssembly.GetReferencedAssemblies();
            foreach (AssemblyName n in names)
            {
                string name = n.FullName;
                DotNetXAssembly dotAss = LoadAssemblyByName(name);
                if (dotAss.IsError())
                {
                    errors.AddError(dotAss.Error);
                }
            }
        }
    }
  
}
