/*
 * Worker for glossary TMs built on ThreadQueueItem. It owns a GlossaryTMList created with the
 * caller's callback and forwards add, remove, close, auto-translate and sync-terminology calls to
 * it under the list's monitor. Queued search jobs run on its own thread. SetTMSearchJob enqueues
 * and signals, and Run sleeps while either the queue or the TM list is empty. Otherwise it
 * dequeues jobs one at a time under m_Lock and dispatches each by job type. Stop aborts the worker
 * before freeing the TM list.
 */
using System;
using System.Collections;
using System.Threading;
using Pass.AddIn.Core;
using VelnoBex.Interfaces;
using VelnoBex.Data;
using VelnoBex.TMInternals;

namespace VelnoBex.Threading
{
	/// <summary>
	/// TM GlossaryThreadQueueItem
	/// </summary>
	public class GlossaryThreadQueueItem : ThreadQueueItem
	{
		private static readonly object m_Lock = new object();
		private GlossaryTMList m_TMList;

		public GlossaryThreadQueueItem(ITranslationsCallback callback)
		{
			// Replaces the synchronized queue made by the base constructor with a new one.
			m_TMJobs = Queue.Synchronized(new Queue());
			m_TMList = new GlossaryTMList(callback);
		}

		public void InitTranslationMemoryList(TMConnectionList connList)
		{
			m_TMList.InitTranslationMemoryList(connList);
		}

		public void AddTranslationMemory(ITMConnection connection)
		{
			Monitor.Enter(m_TMList);
			try
			{
				m_TMList.AddTranslationMemory(connection);
			}
			finally
			{
				Monitor.Exit(m_TMList);
			}
		}

		public void RemoveTranslationMemory(string tmKey)
		{
			Monitor.Enter(m_TMList);
			try
			{
				m_TMList.RemoveTranslationMemory(tmKey);
			}
			finally
			{
				Monitor.Exit(m_TMList);
			}
		}

		public void CloseTranslationMemory(string tmKey)
		{
			Monitor.Enter(m_TMList);
			try
			{
				m_TMList.CloseTranslationMemory(tmKey);
			}
			finally
			{
				Monitor.Exit(m_TMList);
			}
		}

		public int RequestAutoTranslation(string tmKey, ITranslationReqData reqData, CPAITranslations trans)
		{
			int ret = 0;
			Monitor.Enter(m_TMList);
			try
			{
				ret = m_TMList.AutoTranslate(tmKey, reqData, trans);
			}
			finally
			{
				Monitor.Exit(m_TMList);
			}
			return ret;
		}

		public void CheckToken(ITerminologyCheckData checkData)
		{
			m_TMList.CheckToken(checkData);
		}

		public void GetSyncTerminology(ITMSearchJob tmJob, CPAITranslations trans)
		{

			Monitor.Enter(m_TMList);
			try
			{
				m_TMList.GetSyncTerminology(tmJob, trans);
			}
			finally
			{
				Monitor.Exit(m_TMList);
			}
		}

		public void SetTMSearchJob(ITMSearchJob job)
		{
			lock (m_Lock)
			{
				m_TMJobs.Enqueue(job);
			}
			m_WaitHandler.Set();
		}

		public override void Run()
		{
			while (!m_Stop)
			{
				// only execute TM searches if the translation memory list is not empty
				if (m_TMJobs.Count == 0 || m_TMList.GetTranslationMemoryCount() == 0)
				{
					// Either condition leads here, so jobs queued before any TM is added stay
					// queued until the next Set, from SetTMSearchJob or Abort, prompts a re-check.
					m_WaitHandler.WaitOne();
				}
				else
				{
					do
					{
						ITMSearchJob job = null;
						// Abort clears the queue under the same lock, so Count is checked again
						// inside it, and job stays null if the queue was emptied.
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
								// A job is cast according to its Type, and a mismatch yields null.
								// The resulting NullReferenceException is caught below and
								// reported through job.Failed.
								switch (job.Type)
								{
									case TMJobType.FuzzyMatch:
                                    {
                                        {
											TMTranslationJob tmJob = job as TMTranslationJob;
											ITranslationReqData reqData = tmJob.ReqData as TranslationReqData;
											m_TMList.Translate(reqData, tmJob.Providers);
											break;
                                        }
                                    }
									case TMJobType.Concordance:
                                    {
                                        {
											TMConcordanceJob concJob = job as TMConcordanceJob;
											ITranslationReqData reqData = concJob.ReqData as TranslationReqData;
											m_TMList.GetConcordances(reqData, concJob.Providers);
											break;
                                        }
                                    }
									case TMJobType.Terminology:
                                    {
                                        {
											TMTerminologyJob trmJob = job as TMTerminologyJob;
											TerminologyReqData reqData = trmJob.ReqData as TerminologyReqData;
											m_TMList.GetTerminology(reqData, trmJob.Providers);
											break;
                                        }
                                    }
									case TMJobType.StoreTrans:
                                    {
                                        {
											TMStoreJob storeJob = job as TMStoreJob;
											TranslationStoreData reqData = storeJob.ReqData as TranslationStoreData;
											m_TMList.StoreTranslation(reqData);
											break;
                                        }
                                    }
									default: break;
								}
							}
							catch (Exception ex)
							{
								// An exception from one job is reported to that job, and the loop
								// goes on.
								job.Failed(ex.Message);
							}
						}
						job = null;
					} while (m_TMJobs.Count > 0);
				}
			}
		}

		/// <summary>
		/// Sets the flag and wakes the worker so Run can leave by itself. If Status is Running, it
		/// waits one second and then calls the base Abort, which aborts the thread if it is still
		/// alive and waits for it to end.
		/// </summary>
		public override void Abort()
		{
			m_Stop = true;
			lock (m_Lock)
			{
				m_TMJobs.Clear();
			}
			m_WaitHandler.Set();
			// wait a second for terminating the thread
			if (this.Status == ThreadStatus.Running)
			{
				Thread.Sleep(1000);
			}

			base.Abort();
		}

		private void FreeGlossaryTMList()
		{
			if (m_TMList != null)
			{
				m_TMList.FreeTMList();
			}
		}

		/// <summary>
		/// The worker is stopped before FreeTMList runs, so no job uses the list while it is freed.
		/// </summary>
		public void Stop()
		{
			Abort();
			FreeGlossaryTMList();
		}
	}
}
