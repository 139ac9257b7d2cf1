using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using Pass.AddIn.Core;
using PassLib;

namespace BriteTia
{
    /// <summary>
    /// Contains information about parsing a Help Project file
    /// </summary>
    public class CHMSourceOptions
    {
        /// <summary>
        /// Usage of Help Project files
        /// </summary>
        public CHMProjectFileMode ProjectFileMode { get; set; }

        /// <summary>
        /// Current Help Project file
        /// </summary>
        public String ProjectFile { get; set; }

        /// <summary>
        /// Files in this Help Project
        /// </summary>
        public List<String> Files = new List<string>();

        /// <summary>
        /// Global target options
        /// Since they are also used for each individual file they are of type <c>CHMTargetOptions</c>
        /// </summary>
        public CHMTargetOptions TargetDefaults { get; set; }

        /// <summary>
        /// Creates a new CHMSourceOptions object
        /// </summary>
        public CHMSourceOptions()
        {
            // The defaults object is owned by this instance and is reset in place by MakeDefaults,
            // so it has to exist before any read or reset.
            TargetDefaults = new CHMTargetOptions();
        }

        /// <summary>
        /// Resets all options
        /// </summary>
        public void MakeDefaults()
        {
            // Files is cleared here because ReadStorageString appends to it; without this a second
            // read would duplicate every entry.
            Files.Clear();
            // ProjectFile is not reset, so a storage string without a ProjectFile line keeps the
            // previous value.
            ProjectFileMode = CHMProjectFileMode.AutoCreate;
            TargetDefaults.MakeDefaults();
        }

        /// <summary>
        /// Returns the absolute path of the Help Project file
        /// </summary>
        /// <param name="project">current Project object</param>
        public String GetFullProjectFile(CPAIProject project)
        {
            // An absolute ProjectFile is returned unchanged; a relative one is resolved against
            // the project directory, e.g. "help\a.hhp" under "C:\prj" gives "C:\prj\help\a.hhp".
            if (PlPath.IsAbsolutePath(ProjectFile)) return ProjectFile;
            var m_strProjectDir = project.GetProperty(ProjectProperties.PROJECT_DIRECTORY) as String;
            return Path.GetFullPath(Path.Combine(m_strProjectDir, ProjectFile));
        }

        /// <summary>
        /// Restores all options from a string
        /// </summary>
        /// <param name="storage">Storage string</param>
        public void ReadStorageString(String storage)
        {
            // Reset first so that keys absent from the storage string fall back to defaults
            // instead of keeping old values.
            MakeDefaults();

            // Lines are split on '\n' only, so a "\r\n" string leaves '\r' at the end of each
            // value and TryParse rejects the numeric ones.
            string[] lines = storage.Split('\n');
            foreach (string s in lines)
            {
                // Only the first '=' separates name and value, so a folder or file path may itself
                // contain '='.
                int sep = s.IndexOf('=');
                if (sep >= 0)
                {
                    string name = s.Substring(0, sep);
                    string val = s.Substring(sep + 1);

                    if (name == "PrjMode")
                    {
                        int m;
                        // A value that does not parse leaves the default; any integer is cast to
                        // the enum, even one with no named member.
                        if (Int32.TryParse(val, out m))
                            ProjectFileMode = (CHMProjectFileMode)m;
                    }
                    else
                    if (name == "TargetFileMode")
                    {
                        int m;
                        if (Int32.TryParse(val, out m))
                            TargetDefaults.TargetFileMode = (CHMTargetFileMode)m;
                    }
                    else
                    if (name == "TargetFileFolder")
                    {                        
                        TargetDefaults.TargetFileFolder = val;
                    }
                    else
                    if (name == "CompileCHM")
                    {
                        int m;
                        if (Int32.TryParse(val, out m))
                            TargetDefaults.IsCompileCHM = (m != 0);
                    }
                    else
                    if (name == "ProjectFile")
                    {
                        ProjectFile = val;
                    }
                    else
                    if (name == "File")
                    {
                        // File entries repeat, one per line, and their order is kept as written.
                        Files.Add(val);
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
            
            // The key names written here must match those read in ReadStorageString, or the value
            // is lost on the round trip.
            sb.AppendFormat("PrjMode={0}\n", (int)ProjectFileMode);
            sb.AppendFormat("TargetFileMode={0}\n", (int)TargetDefaults.TargetFileMode);
            sb.AppendFormat("TargetFileFolder={0}\n", TargetDefaults.TargetFileFolder);
            sb.AppendFormat("CompileCHM={0}\n", (TargetDefaults.IsCompileCHM ? 1 : 0));
            sb.AppendFormat("ProjectFile={0}\n", ProjectFile);
            // Each file gets its own line, so a file name containing '\n' would be split into two
            // entries on reading.
            foreach (var fn in Files)
                sb.AppendFormat("File={0}\n", fn);

            return sb.ToString();
        }
    } // CHMSourceOptions
}
