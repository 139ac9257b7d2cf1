/*
 * Holds the current set of translation memory connections in one list, and each lookup and change
 * locks on that list. Glossary connections are found by exact FilePath and project connections by
 * ProjectId. In every search the first match wins and the loop stops. Index state comes in through
 * SetIndexState and goes out through GetIndexState, which copies it onto a host glossary object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using VelnoBex.Interfaces;
using Pass.AddIn.Core;

namespace VelnoBex.Data
{
    public class TMConnectionList : IEnumerable, ITMConnectionList
    {
        /// <summary>
        /// Searches read entries through foreach loops typed as TMConnection, so an entry of any
        /// other ITMConnection class would throw InvalidCastException during a search.
        /// </summary>
        List<ITMConnection> m_Connections;

        public TMConnectionList()
        {
            m_Connections = new List<ITMConnection>();
        }

        public IEnumerator GetEnumerator()
        {
            return m_Connections.GetEnumerator();
        }
        public int GetCount()
        {
            int iCount = 0;
            lock (m_Connections)
            {
                iCount = m_Connections.Count;
            }
            return iCount;
        }

        /// <summary>
        /// A null or empty name throws ArgumentNullException. The comparison is exact and
        /// case-sensitive, so C:/a.txt and c:/a.txt count as different connections.
        /// </summary>
        public bool IsConnectionExists(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                throw new ArgumentNullException();

            bool isExist = false;
            lock (m_Connections)
            {
                foreach (TMConnection connection in m_Connections)
                {
                    if (connection.FilePath == fileName)
                    {
                        isExist = true;
                        break;
                    }
                }
            }
            return isExist;
        }

        /// <summary>
        /// Matches on ProjectId whatever the connection's Type is.
        /// </summary>
        public bool IsConnectionExists(int projectId)
        {
            bool isExist = false;
            lock (m_Connections)
            {
                foreach (TMConnection connection in m_Connections)
                {
                    if (connection.ProjectId == projectId)
                    {
                        isExist = true;
                        break;
                    }
                }
            }
            return isExist;
        }

        /// <summary>
        /// Null throws ArgumentNullException. Duplicates are not rejected, and searches would then
        /// only ever reach the first one.
        /// </summary>
        public void AddConnection(ITMConnection connection)
        {
            if (connection == null)
                throw new ArgumentNullException();

            lock (m_Connections)
            {
                m_Connections.Add(connection);
            }
        }

        public ITMConnection GetConnection(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                throw new ArgumentNullException();

            ITMConnection connection = null;
            lock (m_Connections)
            {
                foreach (TMConnection item in m_Connections)
                {
                    if (item.FilePath == fileName)
                    {
                        connection = item;
                        break;
                    }
                }
            }

            return connection;
        }

        public ITMConnection GetConnection(int projectId)
        {
            ITMConnection connection = null;
            lock (m_Connections)
            {
                foreach (TMConnection item in m_Connections)
                {
                    if (item.ProjectId == projectId)
                    {
                        connection = item;
                        break;
                    }
                }
            }

            return connection;
        }

        /// <summary>
        /// Updates only the first connection with the given path; a path with no match changes
        /// nothing.
        /// </summary>
        public void SetIndexState(string filePath, TMState state)
        {
            lock (m_Connections)
            {
                foreach (TMConnection connection in m_Connections)
                {
                    if (connection.FilePath == filePath)
                    {
                        connection.State = state;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Matching depends on the stored entry's Type: glossary entries match by FilePath and
        /// project entries by ProjectId. State and LastError are both copied from the argument, so
        /// an update that is not an error also replaces the previous message.
        /// </summary>
        public void SetIndexState(ITMConnection connection)
        {
            lock (m_Connections)
            {
                foreach (TMConnection myConnection in m_Connections)
                {
                    if ((myConnection.Type == TMType.GlossaryTM && myConnection.FilePath == connection.FilePath) ||
                        (myConnection.Type == TMType.ProjectTM && myConnection.ProjectId == connection.ProjectId))
                    {
                        myConnection.State = connection.State;
                        myConnection.LastError = connection.LastError;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only Indexing, Indexed and Error are mapped. Any other state, such as NoIndex or Opened,
        /// leaves the glossary's state as it was. The error message is copied only for Error.
        /// </summary>
        private void MapIndexState(ITMConnection connection, CPAIGlossary glossary)
        {
            switch (connection.State)
            {
                case TMState.Indexing:
                    glossary.State = GlossaryState.Indexing;
                    break;

                case TMState.Indexed:
                    glossary.State = GlossaryState.Complete;
                    break;

                case TMState.Error:
                    glossary.State = GlossaryState.Error;
                    glossary.StateMessage = connection.LastError;
                    break;
            }
        }

        /// <summary>
        /// Looks the glossary up by its path and writes the mapped state into it; when nothing
        /// matches, the glossary is left unchanged.
        /// </summary>
        public void GetIndexState(CPAIGlossary glossary)
        {
            lock (m_Connections)
            {
                foreach (TMConnection connection in m_Connections)
                {
                    if (connection.FilePath == glossary.Path)
                    {
                        MapIndexState(connection, glossary);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the connection by project id instead of glossary path, then writes that project's
        /// index state into the glossary object passed in.
        /// </summary>
        public void GetIndexState(int projectId, CPAIGlossary glossary)
        {
            lock (m_Connections)
            {
                foreach (TMConnection connection in m_Connections)
                {
                    if (connection.ProjectId == projectId)
                    {
                        MapIndexState(connection, glossary);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// RemoveAt changes the list while its enumerator is running. This works only because the
        /// loop breaks straight after the removal. index tracks the position of the current item.
        /// Only the first match is removed.
        /// </summary>
        public void RemoveConnection(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                throw new ArgumentNullException();

            lock (m_Connections)
            {
                int index = 0;
                foreach (TMConnection connection in m_Connections)
                {
                    if (connection.FilePath == fileName)
                    {
                        m_Connections.RemoveAt(index);
                        break;
                    }

                    index++;
                }
            }
        }

        /// <summary>
        /// Same removal pattern, keyed by ProjectId.
        /// </summary>
        public void RemoveConnection(int projectId)
        {
            lock (m_Connections)
            {
                int index = 0;
                foreach (TMConnection connection in m_Connections)
                {
                    if (connection.ProjectId == projectId)
                    {
                        m_Connections.RemoveAt(index);
                        break;
                    }

                    index++;
                }
            }
        }

        public void RemoveAllConnections()
        {
            lock (m_Connections)
            {
                m_Connections.Clear();
            }
        }
    }
}
