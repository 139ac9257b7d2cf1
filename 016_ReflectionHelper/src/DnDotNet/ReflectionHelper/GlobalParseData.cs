/*
 * Holds process-wide parser state behind one lazily created instance: host objects (application
 * tools, add-in, custom file, current parsing action), loaded project and common settings, the
 * property lists derived from them, and a collector for problem-report entries. ParseProps and
 * ParseExclusionProps are assigned only through InitializeParserSettings, so it must run before
 * they are read. The other members are helpers that build shell-link message strings, record the
 * last error, write warnings through AppTools, name or delete temporary build folders, and poll
 * the host for an abort request.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Resources;
using Pass.AddIn.Core;
using DotNetCoreSupport.Common;
using DotNetSetup;

namespace DnDotNet.ReflectionHelper
{
    public sealed class GlobalParseData
    {
        /// <summary>
        /// Created on the first Singleton call and then returned by every later call.
        /// </summary>
        private static GlobalParseData _Instance = null;
        public CPAIApplicationTools AppTools { get; set; }
        public Pass.AddIn.Core.CPAIAddIn AddIn { get; set; }
        public Pass.AddIn.Core.CPAICustomFile CustomFile { get; set; }
        public Pass.AddIn.Core.enmParsingTypes Action { get; set; }
        public DnDotNet.ProblemReport.ParseInfoCollector ParseInfos { get; set; }

        public string Error { get; set; }
        public string DotNetFramework { get; set; }


        public global::ReflectionHelper.ParserPropertyList ParseProps { get; set; }
        public global::ReflectionHelper.ParserPropertyExclusionList ParseExclusionProps { get; set; }

        /// <summary>
        /// Overwritten by each CheckAbortProcessing call, so it reflects only the latest poll.
        /// </summary>
        public bool ProcessingIsAborted;

        public DotNetSetup.ProjectSettings ProjectSettings  { get;  private set; }
        public DotNetSetup.CommonSettings CommonSettings { get; private set; }
        public bool IsSilverLightAssembly { get; set; }
        private GlobalParseData()
        {
            ParseInfos = new DnDotNet.ProblemReport.ParseInfoCollector();
            ProjectSettings = new DotNetSetup.ProjectSettings();
            CommonSettings = new DotNetSetup.CommonSettings();
            IsSilverLightAssembly = false;
        }

        public static GlobalParseData Singleton()
        {
            if (_Instance == null)
            {
                _Instance = new GlobalParseData();
            }

            return _Instance;
        }

        /// <summary>
        /// Rebuilds both lists from ProjectSettings; the excluded properties are removed after the
        /// custom ones are added, and are also fed to the separate exclusion list.
        /// </summary>
        private void InitProperties()
        {
            ParseProps = new global::ReflectionHelper.ParserPropertyList();
            ParseProps.AddCustomProperties(Singleton().ProjectSettings.CustomProperties);
            ParseProps.RemoveProperties(Singleton().ProjectSettings.ExcludedProperties);
            ParseExclusionProps = new global::ReflectionHelper.ParserPropertyExclusionList();
            ParseExclusionProps.AddExclusionProperties(Singleton().ProjectSettings.ExcludedProperties);
        }

        /// <summary>
        /// When project is null, ProjectSettings keeps whatever an earlier load put there, yet
        /// InitProperties still rebuilds both lists from it.
        /// </summary>
        public void InitializeParserSettings(CPAIAddIn addin, CPAIProject project)
        {
            // no project passed if running check command
            if (project != null)
            {
                ProjectSettings.Load(addin, project);
            }
            CommonSettings.Load(addin);

            InitProperties();
        }

        public string FormatLinkedMessage(string message, object[] args, string link)
        {
            string msg = String.Format(message, args);
            // The formatted text goes in slot 0 and the link in slot 1, e.g. message "Open {0}",
            // args {"a.dll"}, link "C:\x" gives "[[shell:C:\x|Open a.dll]]".
            return String.Format("[[shell:{1}|{0}]]", msg, link);
        }

        public string FormatLinkedMessage(string message, object arg, string link)
        {
            var args = new object[] { arg };
            return FormatLinkedMessage(message,args, link);
        }

        public string FormatLinkedMessage(string message, string link)
        {
            var args = new object[] {""}; // make sure string.Format() works as expected
            return FormatLinkedMessage(message, args, link);
        }


    
        /// <summary>
        /// Replaces any earlier Error text and returns a fixed negative status code for the caller
        /// to pass on.
        /// </summary>
        public long LogError(string error)
        {
            Error = error;
            return -2147221203;
        }

        public void ShowWarning(string message)
        {
            AppTools.WriteLog(message, ATLogType.atltWarning);
        }

        /// <summary>
        /// Deletes recursively; any exception, such as for a missing folder, is swallowed, so
        /// cleanup never stops the caller.
        /// </summary>
        public void DeleteFolderWithContent(string folder)
        {
            try
            {
                Directory.Delete(folder, true);
            }
            catch
            {
            }
        }

        public bool IsCheckFile()
        {
            return Action == enmParsingTypes.ptCheckFile;
        }

        public string GetTempFolder(string base_path)
        {
            // Name combines process id and whole seconds from DateTime.Now.Ticks (10,000,000 ticks
            // per second), e.g. pid 4711 gives "__QUAROVIOBuildData4711-63850000000"; two calls in the
            // same process and second return the same path.
            return base_path + "\\__QUAROVIOBuildData" + Process.GetCurrentProcess().Id.ToString() + "-" + (DateTime.Now.Ticks / 10000000).ToString();
        }

        /// <summary>
        /// Asks the host through AppTools with the "CheckAborted" message; only a reply of 2 counts
        /// as aborted, and AppTools must already be set.
        /// </summary>
        public bool CheckAbortProcessing()
        {
            int res = AppTools._InternalMessage("CheckAborted", 0, "");

            ProcessingIsAborted = (res == 2);

            return ProcessingIsAborted;

        }
    }
}

// internal exceptions
namespace DnDotNet.ReflectionHelper
{
    /// <summary>
    /// The text given to the constructor is kept in Reason.
    /// </summary>
    public class UnresolvedTypeException : Exception
    {
        public string Reason { get; private set; }

        public UnresolvedTypeException(string reason)
        {
            Reason = reason;
        }
    }
}
