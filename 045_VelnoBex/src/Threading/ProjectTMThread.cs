/*
 * Concrete BaseTMThread for project TMs. The constructor supplies a ProjectTMList bound to the
 * callback, and Run is the loop that Start launches. The loop blocks on the wait handle while the
 * queue is empty. Then it drains the queue, dequeuing each job under the shared lock and
 * dispatching it to the list by job type.
 */
using System;
using Pass.AddIn.Core;
using VelnoBex.Interfaces;
using VelnoBex.Data;
using VelnoBex.TMInternals;

namespace VelnoBex.Threading
{
	public class ProjectTMThread : BaseTMThread
	{

		public ProjectTMThread(ITranslationsCallback callback)
		{
			// m_TMList must be set here because the base class's list methods lock on it.
			m_TMList = new ProjectTMList(callback);
		}

		public override void Run()
		{
			while (!m_Stop)
			{
				if (m_TMJobs.Count == 0)
				{
					// Returns after SetTMSearchJob or Stop signals, and the outer loop then checks
					// m_Stop again.
					m_WaitHandler.WaitOne();
				}
				else
				{
					do
					{
						ITMSearchJob job = null;
						// Stop can clear the queue under this lock after the outer Count check, so
						// Count is checked again here, and job stays null when the queue is empty.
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
								// A failing job is reported to itself, and the loop continues with
								// the next one.
								job.Failed(ex.Message);
							}
						}
						job = null;
					} while (m_TMJobs.Count > 0);
				}
			}
		}
	}
}
