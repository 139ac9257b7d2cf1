// Stand-in for the host application's add-in API (Pass.AddIn.Core): what the host hands to export-target tools
// (project import) and the return codes they use.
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

    [Flags]
    public enum ImportFlags
    {
        PA_IMPORT_FLAG_USE_PROVIDED_FILE = 0x1,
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
}
