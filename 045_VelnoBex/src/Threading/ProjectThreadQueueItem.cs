/*
 * Worker for a single project TM. It wraps one ProjectTM and runs fuzzy-match, concordance and
 * terminology jobs from its queue on its own thread. Auto-translation is answered synchronously on
 * the caller's thread. Jobs of any other type, store jobs included, fall to the default case and
 * are dropped.
 */
using System;
using System.Threading;
using Pass.AddIn.Core;
using VelnoBex.Interfaces;
using VelnoBex.Data;
using VelnoBex.TMInternals;

namespace VelnoBex.Threading
{
	/// <summary>
	/// TM ProjectThreadQueueItem
	/// </summary>
	public class ProjectThreadQueueItem : ThreadQueueItem
	{
		private static readonly object m_Lock = new object();
		private ProjectTM m_ProjectTM;

		public ProjectThreadQueueItem(ITranslationsCallback callback)
		{
			// The ProjectTM gets its connection later, when AddTranslationMemory calls
			// InitProjectTM.
			m_ProjectTM = new ProjectTM(null, callback);
		}

		public void AddTranslationMemory(ITMConnection connection)
		{
			m_ProjectTM.InitProjectTM(connection);
		}


		public void CloseTranslationMemory()
        {
			m_ProjectTM.CloseTM();
		}

		public int RequestAutoTranslation(ITranslationReqData reqData, CPAITranslations trans)
		{
			// Auto-translation is refused with the negative code below until the TM reports itself
			// indexed. Otherwise AutoTranslate fills trans and 0 is returned.
			if (m_ProjectTM.IsIndexedTM() == false)
			{
				return -2147221224;
			}
			m_ProjectTM.AutoTranslate(reqData, trans);

			return 0;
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
				if (m_TMJobs.Count == 0)
				{
					// Sleeps until SetTMSearchJob or Abort sets the event.
					m_WaitHandler.WaitOne();
				}
				else
				{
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
								switch (job.Type)
								{
									case TMJobType.FuzzyMatch:
                                    {
										// The cast result is used directly, so a job whose object
										// type does not match its Type throws here and is reported
										// through Failed.
										ITranslationReqData reqData = (job as TMTranslationJob).ReqData as TranslationReqData;
										m_ProjectTM.Translate(reqData);
										break;
                                    }
									case TMJobType.Concordance:
                                    {
										ITranslationReqData reqData = (job as TMConcordanceJob).ReqData as TranslationReqData;
										m_ProjectTM.GetConcordances(reqData);
										break;
                                    }
									case TMJobType.Terminology:
                                    {
										TerminologyReqData reqData = (job as TMTerminologyJob).ReqData as TerminologyReqData;
										m_ProjectTM.GetTerminology(reqData);
										break;
                                    }
									default: break;
								}
							}
							catch (Exception ex)
							{
								job.Failed(ex.Message);
							}
						}
						job = null;
					} while (m_TMJobs.Count > 0);
				}
			}
		}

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

		private void FreeProjectTM()
		{
			if(m_ProjectTM != null)
            {
				m_ProjectTM.CloseTM();
			}
		}

		/// <summary>
		/// Aborts the worker before closing the TM, so no job is still using it.
		/// </summary>
		public void Stop()
		{
			Abort();
			FreeProjectTM();
		}
	}
}
