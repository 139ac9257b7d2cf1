/*
 * Specializes the base list for project TMs: each connection becomes a ProjectTM, keyed by its
 * project ID as a decimal string. Request methods fan out to every entry that is valid and passes
 * IsProviderExist for the given providers. Every stored entry is a ProjectTM, and the foreach
 * casts below depend on that.
 */
using System;

using Pass.AddIn.Core;

using VelnoBex.Interfaces;
using VelnoBex.Data;
using VelnoBex.Tools;

namespace VelnoBex.TMInternals
{
    public class ProjectTMList : BaseTMList
    {
        public ProjectTMList(ITranslationsCallback callback)
            : base()
        {            
            m_TransCallback = callback;            
            m_TMList = new SyncDictionary<string, BaseTM>();            
        }

        /// <summary>
        /// The ProjectTM is built before the duplicate check; when the key already exists, the
        /// earlier entry is kept and the new one is not stored.
        /// </summary>
        public override void AddTranslationMemory(ITMConnection connection)
        {
            ProjectTM memory = new ProjectTM(connection, m_TransCallback);                
            string key = Convert.ToString(connection.ProjectId);            
            if (!m_TMList.ContainsKey(key))
            {
                m_TMList.Add(key, memory);
            }
        }

        /// <summary>
        /// Returns 0 when the key is unknown, when the TM is indexed but not valid, or after
        /// translating; the fixed error code is returned only when the TM is not indexed.
        /// </summary>
        public override int AutoTranslate(string key, ITranslationReqData reqData, CPAITranslations trans)
        {
            int ret = 0;
            if (m_TMList.ContainsKey(key))
            {
                ProjectTM projTM = GetTranslationMemory(key) as ProjectTM;
                if (!projTM.IsIndexedTM())
                {
                    ret = unchecked((int)0x80040118);
                }
                else if (projTM.IsValidTM())
                {                    
                    projTM.AutoTranslate(reqData, trans);                    
                }
            }
            return ret;
        }

        public override void GetSyncTerminology(ITMSearchJob tmJob, CPAITranslations trans)
        {            
            foreach (ProjectTM projTM in m_TMList.Values)
            {                
                // Only valid entries whose providers match the job's providers get to add
                // terminology into trans.
                if (projTM.IsValidTM())
                {
                    TranslationProviders providers = tmJob.Providers as TranslationProviders;
                    if (projTM.IsProviderExist(providers))
                    {
                        /* fill-in data for sync function for project TM interface*/
                        TerminologyReqData reqData = tmJob.ReqData as TerminologyReqData;                                                
                        projTM.GetSyncTerminology(reqData, trans);
                    }
                }                            
            }            
        }

        public override void Translate(ITranslationReqData reqData, ITranslationProviders providers)
        {
            // Each entry is checked on its own, so several ProjectTMs may handle the same request.
            foreach (ProjectTM projTM in m_TMList.Values)
            {
                if (projTM.IsValidTM() && projTM.IsProviderExist(providers))
                {
                    projTM.Translate(reqData);                    
                }                            
            }
        }

        public override void GetConcordances(ITranslationReqData reqData, ITranslationProviders providers)
        {
            foreach (ProjectTM projTM in m_TMList.Values)
            {
                if (projTM.IsValidTM() && projTM.IsProviderExist(providers))
                {
                    projTM.GetConcordances(reqData);                    
                }
            }
        }

        public override void GetTerminology(ITerminologyReqData reqData, ITranslationProviders providers)
        {
            foreach (ProjectTM projTM in m_TMList.Values)
            {
                if (projTM.IsValidTM() && projTM.IsProviderExist(providers))
                {
                    projTM.GetTerminology(reqData);                    
                }
            }
        }
    }
}
