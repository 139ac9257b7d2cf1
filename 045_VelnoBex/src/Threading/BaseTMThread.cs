/*
 * Abstract worker that owns one background thread and a job queue. Callers enqueue search jobs
 * with SetTMSearchJob, which signals an AutoResetEvent so the subclass's Run loop wakes and drains
 * the queue. Start creates the thread, and Stop raises the stop flag, clears pending jobs, wakes
 * and joins the worker, then frees the TM list. The TM-list operations run on the caller's thread,
 * each holding the list's monitor so they are serialised against one another.
 */
using System;
using System.Threading;
using System.Collections;
using Pass.AddIn.Core;
using VelnoBex.Interfaces;
using VelnoBex.TMInternals;

namespace VelnoBex.Threading
{
    /// <summary>
    /// Base class for the TM worker threads
    /// </summary>
    public abstract class BaseTMThread : IDisposable
	{
		/// <summary>
		/// Members
		/// </summary>
		#region Members

		protected static readonly object m_Lock = new object();
		/// <summary>
		/// Start creates a thread only while this is null, and Stop sets it back to null, so the
		/// worker can be started again after a Stop.
		/// </summary>
		private Thread m_Thread = null;
		/// <summary>
		/// The queue is wrapped synchronized so Count can be called without m_Lock from
		/// other threads.
		/// </summary>
		protected Queue m_TMJobs;
		protected bool m_Stop;
		protected EventWaitHandle m_WaitHandler;
		protected BaseTMList m_TMList = null;
		#endregion

		#region Constructors
		public BaseTMThread()
		{
			m_TMJobs = Queue.Synchronized(new Queue());
			// Each Set releases one WaitOne and then resets, so a signal raised while the worker
			// is busy still wakes its next wait.
			m_WaitHandler = new AutoResetEvent(false);
		}
		#endregion

		public abstract void Run();

		public virtual void InitTranslationMemoryList(ITMConnectionList connList)
		{
		}

		public virtual void CheckToken(ITerminologyCheckData checkData)
		{
		}

		public void Start()
		{
			if (m_Thread == null)
			{
				ThreadStart thrStart = new ThreadStart(Run);
				m_Thread = new Thread(thrStart);
				m_Thread.Start();
			}
		}

		public void Stop()
		{
			if (m_Thread != null && m_Thread.IsAlive)
			{
				// Stop sets the flag, empties pending jobs and wakes the worker, then waits until
				// the worker thread has finished its current job and exited.
				m_Stop = true;
				lock (m_Lock)
				{
					m_TMJobs.Clear();
				}
				m_WaitHandler.Set();
				// Blocks the caller until Run sees m_Stop and returns.
				m_Thread.Join();
				if (m_Thread != null)
				{
					m_Thread = null;
				}
			}

			if (m_TMList != null)
			{
				m_TMList.FreeTMList();
			}
		}

		public void AddTranslationMemory(ITMConnection connection)
		{
			// The subclass constructor must already have assigned m_TMList, because Monitor.Enter
			// throws on null.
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

		public void Dispose()
		{
			Stop();
		}
	}
}
