/*
 * Contract for the connection registry: count and enumerate entries, find or remove them by file
 * path or project id, and move index state in from connections and out to host glossary objects.
 */
using System.Collections;

using Pass.AddIn.Core;

using VelnoBex.Data;

namespace VelnoBex.Interfaces
{
    public interface ITMConnectionList
    {
        int GetCount();
        IEnumerator GetEnumerator();
        bool IsConnectionExists(string fileName);
        bool IsConnectionExists(int projectId);
        void AddConnection(ITMConnection connection);
        void SetIndexState(ITMConnection connection);
        void SetIndexState(string filePath, TMState state);
        void GetIndexState(CPAIGlossary glossary);
        void GetIndexState(int projectId, CPAIGlossary glossary);
        void RemoveConnection(string fileName);
        void RemoveConnection(int projectId);
        void RemoveAllConnections();
    }
}
