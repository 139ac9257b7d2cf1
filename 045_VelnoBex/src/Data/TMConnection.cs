/*
 * Describes one translation memory connection, either a glossary file or a project, and works out
 * the folder where its search index lives. A constructor fills the fields from a host glossary or
 * project object. One of the index path methods then sets TMPath from FilePath, Name and constants
 * held in GlobalVariables. ParseLanguage reads the source and target languages from the file at
 * FilePath.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Pass.AddIn.Core;

using VelnoBex.Data;
using VelnoBex.Tools;
using VelnoBex.Interfaces;

namespace VelnoBex.Data
{
    public class TMConnection : ITMConnection
    {
        private TMType m_Type;
        private bool m_bActive;
        private string m_sName;
        private string m_sFilePath;
        private string m_sTMPath;
        private int m_nProjectId;
        /// <summary>
        /// Starts as NoIndex, and each constructor leaves it there; the parameterless constructor
        /// also leaves Type at its default value, GlossaryTM.
        /// </summary>
        private TMState m_State = TMState.NoIndex;
        private string m_LastError;
        private TMGlossaryType m_GlossaryType;
        private GlossaryContext m_GlossaryContext;
        //For glossary only
        private PLanguage m_SrcLanguage;
        private List<PLanguage> m_TrgLanguages;

        public TMConnection()
        {}

        /// <summary>
        /// Name and FilePath both take the glossary path, so path lookups in the connection list
        /// find this entry by that path. TransType is cast straight to the flags enum, so its bits
        /// are read as TMGlossaryType values. ProjectId stays 0.
        /// </summary>
        public TMConnection(CPAIGlossary glossary)
        {
            m_State = TMState.NoIndex;
            Type = TMType.GlossaryTM;
            Active = glossary.Enabled;
            Name = glossary.Path;
            FilePath = glossary.Path;
            State = TMState.NoIndex;

            GlossaryType = (TMGlossaryType)glossary.TransType;
            GlossaryContext = glossary.Context;
        }

        /// <summary>
        /// Name and Path are read with as string, which gives null when a property is not a string;
        /// IsValid then rejects the connection. The Id property is unboxed with a cast, which
        /// throws if it is null or not an int.
        /// </summary>
        public TMConnection(CPAIProject project)
        {
            Type = TMType.ProjectTM;
            Active = true;
            Name = project.GetProperty(ProjectProperties.Name) as string;
            FilePath = project.GetProperty(ProjectProperties.Path) as string;
            State = TMState.NoIndex;

            ProjectId = (int)project.GetProperty(ProjectProperties.Id);
        }

        /// <summary>
        /// A connection is valid only when Name and FilePath are both non-null and non-empty;
        /// nothing on disk is checked.
        /// </summary>
        public bool IsValid()
        {
            if (String.IsNullOrEmpty(Name) || string.IsNullOrEmpty(FilePath))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds &lt;prjPath&gt;/&lt;prjName + IndexFilePathExt&gt;/&lt;glossary file name +
        /// GlossaryIndexFolderName&gt;. For glossaryPath D:/g/terms.txt the last folder name starts
        /// with terms.txt, because GetFileName keeps the extension.
        /// </summary>
        public static string GetGlossaryIndexPathAtProject(string prjPath, string prjName, string glossaryPath)
        {
            string prjIndexPath = Path.Combine(prjPath, prjName + GlobalVariables.IndexFilePathExt);
            string glossaryName = Path.GetFileName(glossaryPath) + GlobalVariables.GlossaryIndexFolderName;

            return Path.Combine(prjIndexPath, glossaryName);
        }

        /// <summary>
        /// Puts the index folder in the same directory as the glossary file, named after the file
        /// plus GlossaryIndexFolderName.
        /// </summary>
        public static string GetGlossaryIndexPathAtGlossary(string glossaryPath)
        {
            string glossaryName = Path.GetFileName(glossaryPath) + GlobalVariables.GlossaryIndexFolderName;
            return Path.Combine(Path.GetDirectoryName(glossaryPath), glossaryName);
        }

        public void CreateCommonGlossaryIndexPath()
        {
            // A common glossary always keeps its index beside the glossary file.
            TMPath = GetGlossaryIndexPathAtGlossary(m_sFilePath);
        }

        public void CreateProjectGlossaryIndexPath(string prjPath, string prjName)
        {
            // Glossaries in the Project context keep their index beside the file; any other
            // context puts it under the project's index folder.
            if (m_GlossaryContext == GlossaryContext.Project)
            {
                TMPath = GetGlossaryIndexPathAtGlossary(m_sFilePath);
                // When no index folder exists beside the file but one exists under the project
                // index folder, that folder is moved beside the file so TMPath points at it. A
                // failed move is ignored, and TMPath keeps the beside-file location even though
                // that folder does not exist.
                if (!Directory.Exists(TMPath))
                {
                    string parentPath = GetGlossaryIndexPathAtProject(prjPath, prjName, m_sFilePath);
                    if (Directory.Exists(parentPath))
                    {
                        try
                        {
                            Directory.Move(parentPath, TMPath);
                        }
                        catch (Exception)
                        { }
                    }
                }
            }
            else
            {
                TMPath = GetGlossaryIndexPathAtProject(prjPath, prjName, m_sFilePath);
            }
        }

        /// <summary>
        /// Uses this connection's own FilePath and Name, as set by the project constructor, to
        /// build &lt;FilePath&gt;/&lt;Name + IndexFilePathExt&gt;/&lt;ProjectIndexFolderName&gt;.
        /// The overload below builds the same shape from explicit arguments.
        /// </summary>
        public void CreateProjectIndexPath()
        {
            string prjIndexPath = Path.Combine(m_sFilePath, m_sName + GlobalVariables.IndexFilePathExt);
            TMPath = Path.Combine(prjIndexPath, GlobalVariables.ProjectIndexFolderName);
        }

        public void CreateProjectIndexPath(string prjPath, string prjName)
        {
            string prjIndexPath = Path.Combine(prjPath, prjName + GlobalVariables.IndexFilePathExt);
            TMPath = Path.Combine(prjIndexPath, GlobalVariables.ProjectIndexFolderName);
        }

        #region ITMConnection Members
        public TMType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public bool Active
        {
            get { return m_bActive; }
            set { m_bActive = value; }
        }

        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        public string FilePath
        {
            get { return m_sFilePath; }
            set { m_sFilePath = value; }
        }

        public string TMPath
        {
            get { return m_sTMPath; }
            set { m_sTMPath = value; }
        }

        public TMGlossaryType GlossaryType
        {
            get { return m_GlossaryType; }
            set { m_GlossaryType = value; }
        }

        public GlossaryContext GlossaryContext
        {
            get { return m_GlossaryContext; }
            set { m_GlossaryContext = value; }
        }

        public int ProjectId
        {
            get { return m_nProjectId; }
            set { m_nProjectId = value; }
        }

        public TMState State
        {
            get { return m_State; }
            set { m_State = value; }
        }

        public string LastError
        {
            get { return m_LastError; }
            set { m_LastError = value; }
        }

        public PLanguage SourceLanguage
        {
            get { return m_SrcLanguage; }
            set { m_SrcLanguage = value; }
        }

        public List<PLanguage> TargetLanguages
        {
            get { return m_TrgLanguages; }
            set { m_TrgLanguages = value; }
        }

        private void LogErrorMessage(string source, Exception ex)
        {
            AddinLogger.Singleton().LogMessage(source, ex, PExceptionLogger.eLogLevel.eError);
        }

        /// <summary>
        /// Returns false when the file is missing or when parsing throws; a thrown exception is
        /// logged first. A return of true only means nothing was thrown. The language properties
        /// are replaced only when ParseLanguages succeeds.
        /// </summary>
        public bool ParseLanguage()
        {
            if (!File.Exists(m_sFilePath))
                return false;

            try
            {
                // The file is parsed as tab-separated text.
                PLanguageParser parser = new PLanguageParser(m_sFilePath, '\t');
                if (parser.ParseLanguages())
                {
                    SourceLanguage = parser.SrcLanguage;
                    TargetLanguages = parser.TrgLanguages;
                }
            }
            catch (Exception ex)
            {
                LogErrorMessage("TMConnection.ParseLanguage", ex);
                return false;
            }

            return true;
        }
        #endregion

        #region ICloneable members
        /// <summary>
        /// MemberwiseClone copies fields only, so the clone and the original share the same
        /// TargetLanguages list.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion
    }
}
