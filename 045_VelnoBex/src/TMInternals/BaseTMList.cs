/*
 * Holds a keyed set of translation memories (BaseTM) behind the IBaseTMList operations. Lookups
 * are left to subclasses, while closing, removing and freeing entries are shared here. Subclasses
 * must create m_TMList and fill it; the base class only reads it and empties it. An entry is
 * always closed with BaseTM.CloseTM before it leaves the dictionary, and Dispose closes and clears
 * every entry.
 */
using System;
using System.Collections.Generic;

using Pass.AddIn.Core;

using VelnoBex.Interfaces;
using VelnoBex.Tools;

namespace VelnoBex.TMInternals
{
    public abstract class BaseTMList : IBaseTMList, IDisposable
    { 
        protected internal ITranslationsCallback  m_TransCallback = null;            
        /// <summary>
        /// Created by the subclass; any member that reads it throws a NullReferenceException while
        /// it is still null.
        /// </summary>
        protected internal SyncDictionary<string, BaseTM> m_TMList = null;

        /// <summary>
        /// Does nothing by default; of these four no-op methods, ProjectTMList overrides only
        /// AddTranslationMemory.
        /// </summary>
        public virtual void InitTranslationMemoryList(ITMConnectionList connList)
        {
            return;
        }

        public virtual void AddTranslationMemory(ITMConnection connection)
        {
            return;
        }

        public virtual void StoreTranslation(ITranslationStoreData storeData)
        {
            return;
        }
                
        public virtual void CheckToken(ITerminologyCheckData checkData)
        {
            return;
        }

        public int GetTranslationMemoryCount()
        {
            return m_TMList.Count;
        }

        public abstract int AutoTranslate(string key, ITranslationReqData reqData, CPAITranslations trans);
        
        public abstract void GetSyncTerminology(ITMSearchJob tmJob, CPAITranslations trans);        

        public abstract void Translate(ITranslationReqData reqData, ITranslationProviders providers);

        public abstract void GetConcordances(ITranslationReqData reqData, ITranslationProviders providers);

        public abstract void GetTerminology(ITerminologyReqData reqData, ITranslationProviders providers);

        /// <summary>
        /// Returns null when the key is absent, so callers must check the result before using it.
        /// </summary>
        protected BaseTM GetTranslationMemory(string key)
        {
            BaseTM   trMemory = null;            
            bool result = m_TMList.ContainsKey(key);            
            if (result)
            {                
                result = m_TMList.TryGetValue(key, out trMemory);                
            }
            return trMemory;
        }

        public void CloseTranslationMemory(string key)
        {
            BaseTM trMemory = GetTranslationMemory(key);
            if (trMemory != null)
            { 
                trMemory.CloseTM();
            }
        }
        
        /// <summary>
        /// The memory is closed before it is removed, so no open BaseTM is dropped from the
        /// dictionary; a key that is not present does nothing.
        /// </summary>
        public void RemoveTranslationMemory(string key)
        {
            if (m_TMList.ContainsKey(key))
            {
                /* close the file */
                CloseTranslationMemory(key);
                /* remove from list */
                m_TMList.Remove(key);
            }
        }
        
        /// <summary>
        /// Entries are closed first and the dictionary is cleared afterwards, which leaves an empty
        /// list that can be filled again.
        /// </summary>
        public void FreeTMList()
        {
            foreach (BaseTM trMemory in this.m_TMList.Values)
            {                
                trMemory.CloseTM();
            }
            m_TMList.Clear();            
        }
        public void Dispose()
        {
            FreeTMList();
        }
    }
}
