/*
 * Prepares the parser for one resource. It resets the shared GlobalParseData state and the
 * reflection helper, registers the folders searched for referenced assemblies, and picks a
 * framework description from the file's extension. InitializeDotNetFramework is the entry point:
 * it calls ResetAssemblyPaths, then PrepareFramework for .exe and .dll files. PrepareFramework
 * keeps the last Mono.Cecil assembly it read in a static field, so consecutive resources from the
 * same assembly reuse one loaded definition.
 */
using DnDotNet.Parser.WPFParser;
using DnDotNet.Parser;
using DnDotNet.ProblemReport;

using DnDotNet.ReflectionHelper;

using Pass.AddIn.Core;

using System;
using System.Collections.Generic;

using System.IO;
using ReflectionHelper;

using DotNetCoreSupport.Common;


namespace DnDotNet
{
    /// <summary>
    /// Result of InitializeDotNetFramework: the source file path, the resource's original name and
    /// the prepared framework.
    /// </summary>
    public class DotNetFrameworkInfo
    {
        public string FileName;
        public string ResourceName;

        public FrameworkVersion Framework;
    };

    class DotNetParser
    {
        private const int RESINTERN_ORIGINALNAME = -3;

        /// <summary>
        /// Shared across all calls, and replaced and disposed only when a different main assembly
        /// file is requested.
        /// </summary>
        private static Mono.Cecil.AssemblyDefinition LastAssemblyDefinition;

        public static DotNetFrameworkInfo InitializeDotNetFramework(CPAIResource resource, CPAIAddIn addin)
        {
            GlobalParseData parseData = GlobalParseData.Singleton();

            parseData.AppTools.WriteLog(null, ATLogType.LogWriteEmptyLine);
            parseData.ParseInfos.Reset();

            parseData.InitializeParserSettings(addin,resource.GetProject());
            
            global::ReflectionHelper.DotNetHelper.Reset(resource);

            // The original file path comes from the string list property, not from the resource
            // itself, and it drives both the search paths and the extension check.
            string filename = resource.GetStringList().GetProperty( StringListProperties.STRINGLIST_ORIGINALFILENAME) as string;

            ResetAssemblyPaths(filename, resource);

            string resourceName = resource.GetProperty(RESINTERN_ORIGINALNAME) as string;
            // GetExtension returns only the last suffix, so a satellite named App.resources.dll
            // reports .dll and goes through PrepareFramework.
            string extension = System.IO.Path.GetExtension(filename);

            extension = extension.ToLower();
            
            // Any other extension returns this default FrameworkVersion.
            FrameworkVersion framework = new FrameworkVersion();

            if (extension == ".exe" || extension == ".dll")
            {
                framework = PrepareFramework(filename, resource);
            }
            else if (extension == ".resources")
            {
                framework = global::ReflectionHelper.DotNetHelper.PrepareFrameworkForResource(filename);
            }

            DotNetFrameworkInfo info = new DotNetFrameworkInfo();
            info.FileName = filename;
            info.ResourceName = resourceName;
            info.Framework = framework;
            return info;
        }

        private static FrameworkVersion PrepareFramework(string fileName, CPAIResource resource)
        {
            string assemblyFileName = fileName;

            // Satellite assemblies are mapped to their main assembly. If none is found, the
            // satellite itself is read, and a missing-main-assembly error and warning are issued.
            if (fileName.EndsWith(".resources.dll", System.StringComparison.OrdinalIgnoreCase))
            {
                assemblyFileName = global::ReflectionHelper.DotNetHelper.GetBaseFileNameFromSatelliteFileName(fileName);
                if (assemblyFileName == null)
                {
                    assemblyFileName = fileName;
                    DotNetLog.Error(Messages.MissingMainAssembly, true);
                    GlobalParseData.Singleton().ShowWarning(Messages.MissingMainAssembly);
                }
            }

            // Reloads only when no definition is cached or when the cached module's file name
            // differs by an exact, case-sensitive string comparison.
            if (LastAssemblyDefinition == null || !LastAssemblyDefinition.MainModule.FileName.Equals(assemblyFileName))
            {
                if (LastAssemblyDefinition != null)
                {
                    LastAssemblyDefinition.Dispose();
                    LastAssemblyDefinition = null;
                }
                // When the file does not exist, the cache stays null and the version store is
                // built from null.
                if (File.Exists(assemblyFileName))
                {
                    LastAssemblyDefinition = Mono.Cecil.AssemblyDefinition.ReadAssembly(assemblyFileName);
                }
            }
            var versionStore = new FrameworkVersionStore(LastAssemblyDefinition, resource);

            // The original fileName is passed on here, not the mapped main assembly name.
            return global::ReflectionHelper.DotNetHelper.PrepareFramework(fileName, BamlManager.GetInstance(), versionStore);
        }

        internal static void ResetAssemblyPaths(string sourceFile, CPAIResource resource)
        {           
            if (sourceFile == null)
            {
                sourceFile = resource.GetStringList().GetProperty(StringListProperties.STRINGLIST_ORIGINALFILENAME) as string;
            }

            GlobalParseData parseData = GlobalParseData.Singleton();

            string sourceDir = Path.GetDirectoryName(sourceFile);

            // reset original locations of the file
            string projectPath = GetProjectPath(resource);

            // Collect the additional reference paths.
            List<string> commonReferencedPaths = parseData.CommonSettings.ExternalReferencesPaths;
            List<string> resourceReferencePaths = parseData.ProjectSettings.ExternalReferencesPaths;

            global::ReflectionHelper.DotNetHelper.Reset(resource);

            // For a satellite, the parent of its folder is added first, for example bin for
            // bin\de\App.resources.dll.
            if (sourceFile.ToLower().EndsWith(".resources.dll"))
            {
                AddAssemblyPath(Path.GetDirectoryName(sourceDir));
            }

            AddAssemblyPath(sourceDir);

            AddAssemblyPath(projectPath);
            AddAssemblyPath(projectPath + "\\Referenced Assemblies");

            AddAssemblyPaths(resourceReferencePaths);
            AddAssemblyPaths(commonReferencedPaths);
        }

        static void AddAssemblyPaths(List<string> paths)
        {
            foreach (string path in paths)
            {
                AddAssemblyPath(path);
            }
        }

        static string GetProjectPath(CPAIResource resource)
        {
            CPAIProject pro = GetProject(resource);
            if (pro != null)
            {
                return pro.GetProperty(ProjectProperties.PROJECT_DIRECTORY) as string;
            }
            return "";
        }

        /// <summary>
        /// With no resource, the project comes from the global CustomFile.
        /// </summary>
        static CPAIProject GetProject(CPAIResource resource)
        {
            if (resource != null)
            {
                return resource.GetProject();
            }
            else
            {
                return GlobalParseData.Singleton().CustomFile.GetProject();
            }
        }

        public static void AddAssemblyPath(string path)
        {

            global::ReflectionHelper.Assembly.DotNetAssemblyManager.Definitions.AddAssemblyPath(path);

        }
    }
}
