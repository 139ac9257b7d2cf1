using System;
using System.Text;
using System.IO;
using PassLib;
using Pass.AddIn.Core;

namespace BriteTia
{
    /// <summary>
    /// Contains post processing infrmation for files located in a Help Project
    /// </summary>
    public class CHMTargetOptions
    {
        /// <summary>
        /// Use the source project's settings?
        /// </summary>
        public bool UseSourceOptions { get; set; }

        /// <summary>
        /// Persisted HTML files
        /// </summary>
        public CHMTargetFileMode TargetFileMode { get; set; }

        /// <summary>
        /// Folder for persisted HTML files
        /// </summary>
        public string TargetFileFolder { get; set; }

        /// <summary>
        /// Assemble the Help file?
        /// </summary>
        public bool IsCompileCHM { get; set; }

        /// <summary>
        /// Creates a new object and sets defaults
        /// </summary>
        public CHMTargetOptions() { MakeDefaults(); }

        /// <summary>
        /// Copies all options
        /// </summary>
        public CHMTargetOptions Copy()
        {
            // A shallow copy is enough because every member is a value type or an immutable
            // string.
            return (CHMTargetOptions)MemberwiseClone();
        }

        /// <summary>
        /// Resets all options
        /// </summary>
        public void MakeDefaults()
        {
            // A fresh object follows the source options until a stored string or the caller says
            // otherwise.
            UseSourceOptions = true;
            TargetFileMode = CHMTargetFileMode.DontStore;       // default value
            TargetFileFolder = "";                              // default path
            IsCompileCHM = true;                                // default value (same as in HtmlHelp compiler)
        }

        /// <summary>
        /// Returns the absolute path of the folder to persist post processed files
        /// </summary>
        /// <param name="project">current Project object</param>
        public string GetFullTargetFileFolder(CPAIProject project)
        {
            // An absolute folder is returned unchanged; a relative one, including the empty
            // default, is resolved against the project directory.
            if (PlPath.IsAbsolutePath(TargetFileFolder)) return TargetFileFolder;
            var m_strProjectDir = project.GetProperty(ProjectProperties.PROJECT_DIRECTORY) as String;
            return Path.GetFullPath(Path.Combine(m_strProjectDir, TargetFileFolder));
        }

        /// <summary>
        /// Restores all options from a string
        /// </summary>
        /// <param name="storage">Storage string</param>
        public void ReadStorageString(String storage)
        {
            // Reset first so that keys missing from the string keep their defaults.
            MakeDefaults();

            // Split on '\n' only; a value after '\r\n' keeps a trailing '\r' and numeric values
            // then fail to parse.
            string[] elements = storage.Split('\n');
            foreach (string s in elements)
            {
                int sep = s.IndexOf('=');
                if (sep >= 0)
                {
                    string name = s.Substring(0, sep);
                    string val = s.Substring(sep + 1);

                    if (name == "TargetFileMode")
                    {
                        int m;
                        // A value that does not parse leaves the default; any nonzero integer for
                        // CompileCHM means true.
                        if (Int32.TryParse(val, out m))
                            TargetFileMode = (CHMTargetFileMode)m;
                    }
                    else
                    if (name == "TargetFileFolder")
                    {                        
                        TargetFileFolder = val;
                    }
                    else
                    if (name == "CompileCHM")
                    {
                        int m;
                        if (Int32.TryParse(val, out m))
                            IsCompileCHM = (m != 0);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a string with all current options
        /// </summary>
        public string GetStorageString()
        {
            StringBuilder sb = new StringBuilder();

            // Key names must match those read back in ReadStorageString.
            sb.AppendFormat("TargetFileMode={0}\n", (int)TargetFileMode);
            sb.AppendFormat("TargetFileFolder={0}\n", TargetFileFolder);
            sb.AppendFormat("CompileCHM={0}\n", (IsCompileCHM ? 1 : 0));

            return sb.ToString();
        }
    } // CHMTargetOptions
}
