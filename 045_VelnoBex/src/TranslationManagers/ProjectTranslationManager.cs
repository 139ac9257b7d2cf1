using System;
using System.IO;
using Pass.AddIn.Core;
using TMFramework;
using VelnoBex.Interfaces;
using VelnoBex.Data;
using VelnoBex.TMCreate;
using VelnoBex.Threading;

namespace VelnoBex.TranslationManagers
{
    /// <summary>
    /// The open project's translation index and its project glossaries: connections, index states, index
    /// creation, and the worker threads that search them while the project is open.
    /// </summary>
    public class ProjectTranslationManager : GlossaryManager
    {
        private TMConnectionList m_ProjectConnectionList;
        private TMConnectionList m_GlossaryConnectionList;
        private ProjectTMThread m_ProjectThread;
        private CommonGlossaryThread m_GlossaryThread;

        #region Constructor/Destructor
        public ProjectTranslationManager(CPAIApplicationTools appTools, CPAIAddIn addin)
            : base(appTools, addin)
        {
            m_ProjectConnectionList = new TMConnectionList();
            m_GlossaryConnectionList = new TMConnectionList();
        }
        #endregion

        #region Project level operations
        private static int GetProjectId(CPAIProject project)
        {
            return (int)project.GetProperty(ProjectProperties.Id);
        }

        /// <summary>
        /// Registers the project's translation index and starts the project's worker threads.
        /// </summary>
        public void OpenProject(CPAIProject project)
        {
            if (m_ProjectThread == null)
            {
                m_ProjectThread = new ProjectTMThread(_transCallback);
                m_GlossaryThread = new CommonGlossaryThread(_transCallback);
                m_ProjectThread.Start();
                m_GlossaryThread.Start();
            }
            TMConnection connection = new TMConnection(project);
            if (!connection.IsValid() || m_ProjectConnectionList.IsConnectionExists(connection.ProjectId))
            {
                return;
            }
            connection.CreateProjectIndexPath();
            connection.State = File.Exists(Path.Combine(connection.TMPath, "Properties.bin")) ? TMState.Indexed : TMState.NoIndex;
            m_ProjectConnectionList.AddConnection(connection);
            m_ProjectThread.AddTranslationMemory(connection);
        }

        /// <summary>
        /// Closes the project's indexes and glossaries and stops its worker threads.
        /// </summary>
        public void CloseProject(CPAIProject project)
        {
            m_ProjectConnectionList.RemoveAllConnections();
            m_GlossaryConnectionList.RemoveAllConnections();
            if (m_ProjectThread != null)
            {
                m_ProjectThread.Stop();
                m_GlossaryThread.Stop();
                m_ProjectThread = null;
                m_GlossaryThread = null;
            }
        }

        public void SetProjectIndexState(ITMConnection connection)
        {
            if (m_ProjectConnectionList.IsConnectionExists(connection.ProjectId))
            {
                m_ProjectConnectionList.SetIndexState(connection);
                if (connection.State == TMState.Error)
                {
                    WriteLog(connection.LastError, ATLogType.warning);
                }
            }
        }

        public void GetProjectIndexState(CPAIGlossary glossary, CPAIProject project)
        {
            m_ProjectConnectionList.GetIndexState(GetProjectId(project), glossary);
        }

        /// <summary>
        /// Created without an index; Indexed when timestamp is later than the indexing time, else Invalid.
        /// </summary>
        public void GetProjectIndexValidity(DateTime timestamp, CPAIGlossary glossary, CPAIProject project)
        {
            ITMConnection connection = m_ProjectConnectionList.GetConnection(GetProjectId(project));
            if (connection == null)
            {
                return;
            }
            TMPropertyInfos properties = new TMPropertyInfos();
            try
            {
                if (!File.Exists(Path.Combine(connection.TMPath, "Properties.bin")))
                {
                    glossary.State = GlossaryState.Created;
                    return;
                }
                properties.Load(connection.TMPath);
                glossary.State = properties.CheckSourceIndexValidity(timestamp) ? GlossaryState.Indexed : GlossaryState.Invalid;
            }
            catch (Exception ex)
            {
                glossary.State = GlossaryState.Error;
                glossary.StateMessage = ex.Message;
            }
        }

        /// <summary>
        /// Indexes the project's strings, exported by the host to csvpath (deleted when done), in the background.
        /// </summary>
        public void CreateProjectIndex(string csvpath, CPAIProject project)
        {
            ITMConnection connection = m_ProjectConnectionList.GetConnection(GetProjectId(project));
            if (connection == null)
            {
                return;
            }
            connection.State = TMState.Indexing;
            ITMConnection job = connection.Clone() as ITMConnection;
            job.FilePath = csvpath;
            new TMBackgroundWorker(new ProjectTMCreateJob(job)).Execute();
        }

        public int ProjectAutoTranslation(ITranslationReqData reqData, CPAITranslations trans)
        {
            if (m_ProjectThread == null)
            {
                return 0;
            }
            return m_ProjectThread.RequestAutoTranslation(Convert.ToString(reqData.ProjectId), reqData, trans);
        }

        public void SetProjectTMSearchJob(ITMSearchJob tmJob)
        {
            if (m_ProjectThread != null && m_ProjectConnectionList.GetCount() > 0)
            {
                m_ProjectThread.SetTMSearchJob(tmJob);
            }
        }

        public void GetProjectSyncTerminology(ITMSearchJob tmJob, CPAITranslations trans)
        {
            if (m_ProjectThread != null && m_ProjectConnectionList.GetCount() > 0)
            {
                m_ProjectThread.GetSyncTerminology(tmJob, trans);
            }
        }
        #endregion

        #region Project glossary level operations
        /// <summary>
        /// Adds a project glossary; its index lies beside the glossary or in the project's index folder.
        /// </summary>
        public void AddGlossary(CPAIGlossary glossary, CPAIProject project)
        {
            if (m_GlossaryThread == null || m_GlossaryConnectionList.IsConnectionExists(glossary.Path))
            {
                return;
            }
            TMConnection connection = new TMConnection(glossary);
            if (!connection.ParseLanguage())
            {
                return;
            }
            connection.CreateProjectGlossaryIndexPath(project.GetProperty(ProjectProperties.Path) as string,
                project.GetProperty(ProjectProperties.Name) as string);
            GetIndexValidity(connection.TMPath, glossary);
            connection.State = glossary.State == GlossaryState.Indexed ? TMState.Indexed
                : glossary.State == GlossaryState.Invalid ? TMState.Invalid
                : glossary.State == GlossaryState.Error ? TMState.Error : TMState.NoIndex;
            m_GlossaryConnectionList.AddConnection(connection);
            m_GlossaryThread.AddTranslationMemory(connection);
        }

        public void RemoveGlossary(CPAIGlossary glossary, CPAIProject project)
        {
            if (m_GlossaryConnectionList.IsConnectionExists(glossary.Path))
            {
                m_GlossaryThread.RemoveTranslationMemory(glossary.Path);
                m_GlossaryConnectionList.RemoveConnection(glossary.Path);
            }
        }

        public void CloseGlossaryIndex(CPAIGlossary glossary, CPAIProject project)
        {
            if (m_GlossaryConnectionList.IsConnectionExists(glossary.Path))
            {
                m_GlossaryThread.CloseTranslationMemory(glossary.Path);
            }
        }

        public void GetGlossaryIndexState(CPAIGlossary glossary, CPAIProject project)
        {
            if (m_GlossaryConnectionList.IsConnectionExists(glossary.Path))
            {
                m_GlossaryConnectionList.GetIndexState(glossary);
            }
        }

        public void SetGlossaryIndexState(CPAIGlossary glossary, CPAIProject project, TMState state)
        {
            if (m_GlossaryConnectionList.IsConnectionExists(glossary.Path))
            {
                m_GlossaryConnectionList.SetIndexState(glossary.Path, state);
            }
        }

        public void SetGlossaryIndexState(ITMConnection connection)
        {
            if (m_GlossaryConnectionList.IsConnectionExists(connection.FilePath))
            {
                m_GlossaryConnectionList.SetIndexState(connection);
                if (connection.State == TMState.Error)
                {
                    WriteLog(connection.LastError, ATLogType.warning);
                }
            }
        }

        public void GetGlossaryIndexValidity(CPAIGlossary glossary, CPAIProject project)
        {
            ITMConnection connection = m_GlossaryConnectionList.GetConnection(glossary.Path);
            if (connection != null)
            {
                GetIndexValidity(connection.TMPath, glossary);
            }
        }

        public void CreateGlossaryIndex(CPAIGlossary glossary, CPAIProject project)
        {
            ITMConnection connection = m_GlossaryConnectionList.GetConnection(glossary.Path);
            if (connection != null)
            {
                CreateGlossaryIndex(connection);
            }
        }

        public int GlossaryAutoTranslation(CPAIGlossary glossary, ITranslationReqData reqData, CPAITranslations trans)
        {
            if (m_GlossaryThread == null || m_GlossaryConnectionList.GetCount() == 0)
            {
                return 0;
            }
            return m_GlossaryThread.RequestAutoTranslation(glossary.Path, reqData, trans);
        }

        public void SetProjectGlossarySearchJob(ITMSearchJob tmJob)
        {
            if (m_GlossaryThread != null && m_GlossaryConnectionList.GetCount() > 0)
            {
                m_GlossaryThread.SetTMSearchJob(tmJob);
            }
        }

        public void SetProjectGlossaryStoreJob(CPAIGlossary glossary, ITMSearchJob tmJob)
        {
            if (m_GlossaryThread != null && m_GlossaryConnectionList.IsConnectionExists(glossary.Path))
            {
                m_GlossaryThread.SetTMSearchJob(tmJob);
            }
        }

        public void GetGlossarySyncTerminology(ITMSearchJob tmJob, CPAITranslations trans)
        {
            if (m_GlossaryThread != null && m_GlossaryConnectionList.GetCount() > 0)
            {
                m_GlossaryThread.GetSyncTerminology(tmJob, trans);
            }
        }

        public void CheckToken(ITerminologyCheckData checkData)
        {
            if (m_GlossaryThread != null && m_GlossaryConnectionList.GetCount() > 0)
            {
                m_GlossaryThread.CheckToken(checkData);
            }
        }
        #endregion
    }
}
