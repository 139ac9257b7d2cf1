/*
 * Abstract base for queue-driven worker threads. It holds the job queue, stop flag and wake-up
 * event that subclass Run loops share, tracks a Status starting at Init, and tears the thread down
 * with Thread.Abort.
 */
using System;
using System.Collections;
using System.Threading;

namespace VelnoBex.Threading
{
	public abstract class ThreadQueueItem : IDisposable 
	{
		private string m_Name;
		private Thread m_Thread;
		private ThreadStatus m_Status;

		protected Queue m_TMJobs;
		protected bool m_Stop;
		protected EventWaitHandle m_WaitHandler;

		public abstract void Run();

		public ThreadQueueItem()
		{
			m_Status = ThreadStatus.Init;
			m_TMJobs = Queue.Synchronized(new Queue());
			m_WaitHandler = new AutoResetEvent(false);
		}


		/// <summary>
		/// Only an instance whose Status is Init can start, and a later call throws. Abort does not
		/// reset Status, so an instance runs once unless Status is set back to Init.
		/// </summary>
		public virtual ThreadQueueItem Start()
		{
			// check only run thread if not running already
			if (m_Status == ThreadStatus.Init)
			{
				m_Thread = new Thread(Run);
				m_Thread.Name = m_Name;
				m_Thread.Priority = ThreadPriority.Normal;
				m_Thread.Start();
				m_Status = ThreadStatus.Running;
			}
			else
			{
				throw new System.InvalidOperationException("The thread has already been started");
			}
			return this;
		}

		public virtual void Abort()
		{
			if (m_Thread != null)
			{
				if (m_Thread.IsAlive)
				{
					m_Thread.Abort(); // Send signal to abort thread...

					// and wait until the m_Thread.Abort() finished
					while (m_Thread.IsAlive)
					{
						// Polls every 100 ms until the aborted thread has actually ended.
						Thread.Sleep(100);
					}
				}
			}
		}

		public override string ToString()
		{
			return String.Format("Thread {0} is {1}",
				 m_Name, m_Status.ToString());
		}

		public virtual string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public virtual ThreadStatus Status
		{
			get { return m_Status; }
			set { m_Status = value; }
		}

		#region IDisposable implementation

		void IDisposable.Dispose()
		{
			// Calls our Abort method.
			this.Abort();
			m_Thread = null;
		}
		#endregion
	}
}
