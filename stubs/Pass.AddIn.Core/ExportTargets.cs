// Stand-in for the host application's add-in API (Pass.AddIn.Core): what the host hands to export-target tools
// (tool info, export target data and files, project import, data and temp folders) and the return codes they use.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Pass.AddIn.Core
{
    public static class PAIErrors
    {
        public const int PAI_OK = 0;
        public const int PAI_ERROR_ADDIN_DOESNT_WORK_ON_PERSONAL_VERSION = unchecked((int)0x80040070);
        public const uint PAI_ERROR_ADDIN_NO_TOOLS = 0x80040071;
    }

    public enum ATProperties
    {
        PA_PROPERTY_APP_FULL_VERSION = 1,
    }

    public enum ToolTypes
    {
        enmToolTypeExport = 1,
    }

    [Flags]
    public enum ExpImpFlags
    {
        PA_EXPIMP_FLAG_MARK_ITEM_NOT_EXPORTED = 0x1,
        PA_EXPIMP_FLAG_PROJECT_TARGET_LANGUAGES_ONLY = 0x2,
    }

    [Flags]
    public enum ImportFlags
    {
        PA_IMPORT_FLAG_USE_PROVIDED_FILE = 0x1,
    }

    public class CPAIToolInfo
    {
        public ToolTypes Type { get; set; }
    }

    /// <summary>Filled by a tool that takes an export format: how the host offers the export target.</summary>
    public class CPAIExportTargetData
    {
        public ExpImpFlags Flags { get; set; }
        public enmMultiFileMode MultiFileMode { get; set; }
        public string TargetInfo { get; set; }
        public string TargetName { get; set; }
    }

    /// <summary>One file the host exported for an export target, with the string lists it holds.</summary>
    public class CPAIExportTargetFile
    {
        public string Path { get; set; }
        public string StringListIDs { get; set; }
    }

    /// <summary>One import the host was asked to make.</summary>
    public class ProjectImport
    {
        public string Format { get; set; }
        public string FileName { get; set; }
        public string Content { get; set; }
        public ImportFlags Flags { get; set; }
        public string StringListIDs { get; set; }
    }

    public partial class CPAIProject
    {
        /// <summary>Files imported into the project, with their content at import time.</summary>
        public List<ProjectImport> Imports { get; } = new List<ProjectImport>();

        public int Import(string format, string file, ImportFlags flags, string stringListIds)
        {
            if (!File.Exists(file))
                return unchecked((int)0x80004005);
            Imports.Add(new ProjectImport { Format = format, FileName = file, Content = File.ReadAllText(file), Flags = flags, StringListIDs = stringListIds });
            return PAIErrors.PAI_OK;
        }
    }

    public partial class CPAIAddIn
    {
        /// <summary>Folder of the add-in's own data; by default PassHost/AddIns/&lt;name&gt; in the user's application data.</summary>
        public string DataFolder { get; set; }

        public string GetDataFolder()
        {
            string folder = DataFolder ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PassHost", "AddIns", Name);
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    public partial class CPAIApplicationTools
    {
        /// <summary>The host's edition: the licensing stand-in refuses every licence, so this is never the full version.</summary>
        public object GetProperty(ATProperties property)
        {
            return 0;
        }

        public string GetTempProjectFolder()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PassHost", "project");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Flags are not drawn by the stand-in.</summary>
        public void DrawLanguageFlag(IntPtr hdc, Rectangle bounds, int langId, bool disabled)
        {
        }

        /// <summary>Host-internal messages (such as help requests) are logged only.</summary>
        public int _InternalMessage(string message, int param, string text)
        {
            WriteLog(message + " " + text, ATLogType.enmATLogInformation);
            return 0;
        }
    }
}
