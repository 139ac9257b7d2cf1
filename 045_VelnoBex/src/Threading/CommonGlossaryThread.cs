/*
 * Worker loop for common glossary lookups, built on BaseTMThread. Jobs wait in the inherited
 * queue, which m_Lock guards. Run sleeps on the wait handle while the queue is empty, then drains
 * it, passing each job to the GlossaryTMList created with the callback. CheckToken runs directly
 * on the calling thread, under a lock on that list.
 */
using System;
using System.Threading;

using VelnoBex.Data;
using VelnoBex.Interfaces;
using VelnoBex.TMInternals;

namespace VelnoBex.Threading
{
    public class CommonGlossaryThread : BaseTMThread
    {
        public CommonGlossaryThread(ITranslationsCallback callback)
        {
            m_TMList = new GlossaryTMList(callback);
        }

        public override void InitTranslationMemoryList(ITMConnectionList connList)
        {
            m_TMList.InitTranslationMemoryList(connList);
        }

        /// <summary>
        /// Monitor.Enter with Exit in a finally block behaves like a lock statement, so concurrent
        /// CheckToken calls wait for each other.
        /// </summary>
        public override void CheckToken(ITerminologyCheckData checkData)
        {
            Monitor.Enter(m_TMList);
            try
            {
                m_TMList.CheckToken(checkData);
            }
            finally
            {
                Monitor.Exit(m_TMList);
            }
        }

        public override void Run()
        {
            while (!m_Stop)
            {
                // The count is read here without the lock, so it is checked again under m_Lock
                // before a job is dequeued.
                if (m_TMJobs.Count == 0)
                {
                    m_WaitHandler.WaitOne();
                    continue;
                }

                do
                {
                    ITMSearchJob job = null;
                    lock (m_Lock)
                    {
                        if (m_TMJobs.Count > 0)
                        {
                            job = (ITMSearchJob)m_TMJobs.Dequeue();
                        }
                    }

                    if (job != null)
                    {
                        try
                        {
                            // Only FuzzyMatch, Concordance, Terminology and StoreTrans do work
                            // here; a job of any other type is dequeued and dropped. If a job's
                            // class or request data does not match its type, the as casts give
                            // null and the resulting exception reaches Failed.
                            switch (job.Type)
                            {
                                case TMJobType.FuzzyMatch:
                                    TMTranslationJob translationJob = job as TMTranslationJob;
                                    ITranslationReqData translationRequest = translationJob.ReqData as TranslationReqData;
                                    m_TMList.Translate(translationRequest, translationJob.Providers);
                                    break;

                                case TMJobType.Concordance:
                                    TMConcordanceJob concordanceJob = job as TMConcordanceJob;
                                    ITranslationReqData concordanceRequest = concordanceJob.ReqData as TranslationReqData;
                                    m_TMList.GetConcordances(concordanceRequest, concordanceJob.Providers);
                                    break;

                                case TMJobType.Terminology:
                                    TMTerminologyJob terminologyJob = job as TMTerminologyJob;
                                    ITerminologyReqData terminologyRequest = terminologyJob.ReqData as TerminologyReqData;
                                    m_TMList.GetTerminology(terminologyRequest, terminologyJob.Providers);
                                    break;

                                case TMJobType.StoreTrans:
                                    TMStoreJob storeJob = job as TMStoreJob;
                                    ITranslationStoreData storeRequest = storeJob.ReqData as TranslationStoreData;
                                    m_TMList.StoreTranslation(storeRequest);
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            // The error goes to the job, and the loop carries on with the next
                            // job.
                            job.Failed(e.Message);
                        }
                    }

                    job = null;
                } while (m_TMJobs.Count != 0);
            }//while (!m_Stop
        }
    }
}
