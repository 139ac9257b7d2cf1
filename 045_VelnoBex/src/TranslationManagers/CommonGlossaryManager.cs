/*
 * Keeps one connection per common glossary, keyed by glossary path, next to a CommonGlossaryThread
 * that serves them. InitGlossaryTMList rebuilds the list from the glossaries appTools returns and
 * hands it whole to the thread; AddGlossary and RemoveGlossary then keep list and thread in step
 * one glossary at a time. A new connection starts from the glossary's state after a validity
 * check, and later reported index states are written back into the list. Translation, terminology
 * and token requests reach the thread only while the list holds a connection.
 */
using System;
using Pass.AddIn.Core;
using VelnoBex.Interfaces;

using Ass = System.Reflection.AssemblyName;
using VelnoBex.Data;
using VelnoBex.Tools;
using VelnoBex.Threading;

namespace VelnoBex.TranslationManagers
{
    /// <summary>
    /// Manages a list of common glossary indexes
    /// </summary>
    public class CommonGlossaryManager : GlossaryManager
    {
        private TMConnectionList m_GlossaryConnectionList;
        private CommonGlossaryThread m_GlossaryThread;

        #region Constructor/Destructor

        public CommonGlossaryManager(CPAIApplicationTools appTools, CPAIAddIn addin)
            : base(appTools, addin)
        {
            m_GlossaryConnectionList = new TMConnectionList();
            // _transCallback is already set here, because the GlossaryManager base constructor
            // runs before this body.
            m_GlossaryThread = new CommonGlossaryThread(_transCallback);
        }


        #endregion

        #region Index level operations

        private void SetConnectionState(CPAIGlossary glossary, ITMConnection connection)
        {
            // Must run before the switch, which reads glossary.State; a state not listed leaves
            // connection.State unchanged.
            GetGlossaryIndexValidity(glossary);
            switch (glossary.State)
            {
                case GlossaryState.Created:
                    connection.State = TMState.NoIndex;
                    break;

                case GlossaryState.Indexed:
                    connection.State = TMState.Indexed;
                    break;

                case GlossaryState.Invalid:
                    connection.State = TMState.Invalid;
                    break;

                case GlossaryState.Error:
                    connection.State = TMState.Error;
                    break;

                default:
                    break;
            }
        }

        private ITMConnection CreateConnectionInfo(CPAIGlossary glossary)
        {
            TMConnection connection = new TMConnection(glossary);
            // A glossary whose language does not parse gets no connection; callers drop the null,
            // so it is left out of the list.
            if(!connection.ParseLanguage()) 
            {
                return null;
            }

            connection.CreateCommonGlossaryIndexPath();
            SetConnectionState(glossary, connection);
            return connection;
        }

        private void InitCommonGlossaryList(CPAIApplicationTools appTools)
        {
            // Starting empty drops connections for glossaries that appTools no longer returns.
            m_GlossaryConnectionList.RemoveAllConnections();
            int index = 0;
            // A null glossary marks the end; index advances before the duplicate check, so a
            // repeated path is skipped without ending the loop. E.g. glossaries 0, 1 and 2, where
            // 2 shares the path of 0, yield two connections if their languages parse, and the loop
            // stops at index 3.
            while (true)
            {
                CPAIGlossary glossary = appTools.GetGlossary(index);
                if (glossary == null)
                {
                    break;
                }
                index++;
                if (!m_GlossaryConnectionList.IsConnectionExists(glossary.Path))
                {
                    ITMConnection connection = CreateConnectionInfo(glossary);
                    if (connection != null)
                    {
                        m_GlossaryConnectionList.AddConnection(connection);
                    }
                }
            }
        }

        /// <summary>
        /// The thread receives the whole list only here; later single changes reach it through
        /// AddGlossary, RemoveGlossary and CloseGlossaryIndex.
        /// </summary>
        public void InitGlossaryTMList(CPAIApplicationTools appTools)
        {
            // Create common glossary connections from glossaries in appTools
            InitCommonGlossaryList(appTools);

            // Initialize the common glossary threads n glossaries in m_GlossaryConnectionList
            m_GlossaryThread.InitTranslationMemoryList(m_GlossaryConnectionList);
        }
        #endregion

        #region Thread Level operations
        public void StartGlossaryThread()
        {
            m_GlossaryThread.Start();
        }

        public void StopGlossaryThread()
        {
            m_GlossaryThread.Stop();
        }


        #endregion

        #region Glossary level operations

        /// <summary>
        /// Does nothing if the path is already known or the language does not parse; otherwise the
        /// connection goes into both the list and the thread.
        /// </summary>
        public void AddGlossary(CPAIGlossary glossary)
        {
            if (!m_GlossaryConnectionList.IsConnectionExists(glossary.Path))
            {
                ITMConnection connection = CreateConnectionInfo(glossary);
                if (connection != null)
                {
                    m_GlossaryConnectionList.AddConnection(connection);
                    m_GlossaryThread.AddTranslationMemory(connection);
                }
            }
        }

        public void RemoveGlossary(CPAIGlossary glossary)
        {
            // Unknown paths are ignored; the thread drops its entry before the list drops the
            // connection.
            if (m_GlossaryConnectionList.IsConnectionExists(glossary.Path))
            {
                m_GlossaryThread.RemoveTranslationMemory(glossary.Path);
                m_GlossaryConnectionList.RemoveConnection(glossary.Path);
            }
        }

        public void CloseGlossaryIndex(CPAIGlossary glossary)
        {
            if (m_GlossaryConnectionList.IsConnectionExists(glossary.Path))
            {
                m_GlossaryThread.CloseTranslationMemory(glossary.Path);
            }
        }

        public void GetGlossaryIndexState(CPAIGlossary glossary)
        {
            if (m_GlossaryConnectionList.IsConnectionExists(glossary.Path))
            {
                m_GlossaryConnectionList.GetIndexState(glossary);
            }
        }

        public void SetGlossaryIndexState(CPAIGlossary glossary, TMState state)
        {
            if (m_GlossaryConnectionList.IsConnectionExists(glossary.Path))
            {
                m_GlossaryConnectionList.SetIndexState(glossary.Path, state);
            }
        }

        /// <summary>
        /// Matches on connection.FilePath, where the other overloads use glossary.Path; a failed
        /// build is logged as a warning with the message stored in LastError.
        /// </summary>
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

        public void GetGlossaryIndexValidity(CPAIGlossary glossary)
        {
            // The index location comes from the glossary path alone, so this works for glossaries
            // that are not in the list.
            string indexPath = TMConnection.GetGlossaryIndexPathAtGlossary(glossary.Path);
            GetIndexValidity(indexPath, glossary);
        }

        public void CreateGlossaryIndex(CPAIGlossary glossary)
        {
            if (m_GlossaryConnectionList.IsConnectionExists(glossary.Path))
            {
                ITMConnection connection = m_GlossaryConnectionList.GetConnection(glossary.Path);
                // Hands the stored connection to the base overload, which marks it Indexing and
                // builds on a clone.
                CreateGlossaryIndex(connection);
            }
        }

        #endregion

        #region Translation return level operations

        public int RequestAutoTranslation(string glossaryPath, ITranslationReqData reqData, CPAITranslations trans)
        {
            int reqID = 0;
            // With no common glossaries nothing is sent and 0 is returned as the request ID.
            if (m_GlossaryConnectionList.GetCount() > 0)
            {
                reqID = m_GlossaryThread.RequestAutoTranslation(glossaryPath, reqData, trans);
            }
            return reqID;
        }

        public void GetSyncTerminology(ITMSearchJob tmJob, CPAITranslations trans)
        {
            if (m_GlossaryConnectionList.GetCount() > 0)
            {
                m_GlossaryThread.GetSyncTerminology(tmJob, trans);
            }
        }

        public void SetCommonGlossarySearchJob(ITMSearchJob tmJob)
        {
            if (m_GlossaryConnectionList.GetCount() > 0)
            {
                m_GlossaryThread.SetTMSearchJob(tmJob);
            }
        }

        public void CheckToken(ITerminologyCheckData checkData)
        {
            if (m_GlossaryConnectionList.GetCount() > 0)
            {
                m_GlossaryThread.CheckToken( checkData);                
            }
        }

        #endregion

    }
}
