/*
 * Base for a worker that runs the subclass's Run method on one dedicated thread and feeds it
 * through a synchronized Queue and an AutoResetEvent. Subclasses enqueue into _TMJobs, signal
 * _WaitHandler to wake Run, and check _Stop to end their loop. Start works only once, from the
 * Init state, and Abort or Dispose end the thread by aborting it and waiting until it has exited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using DrameLio.Data;

namespace DrameLio.Threading
{
    public abstract class ThreadQueueItem : IDisposable 
    {
        private string _Name;
        private Thread _Thread;
        private ThreadStatus _ThreadStatus; 
        protected Queue _TMJobs;
        protected bool _Stop;
        protected EventWaitHandle _WaitHandler;

        public abstract void Run();

        public ThreadQueueItem()
        {
            _ThreadStatus = ThreadStatus.Init;
            _TMJobs = Queue.Synchronized(new Queue());
            _WaitHandler = new AutoResetEvent(false);
        }
        
        public virtual ThreadQueueItem Start()
        {
            if (_ThreadStatus == ThreadStatus.Init)
            {
                // Name must be set before Start for it to become the thread's name. A second Start
                // throws, because the status is already Running by then.
                _Thread = new Thread(Run);
                _Thread.Name = _Name;
                _Thread.Priority = ThreadPriority.Normal;
                _Thread.Start();
                _ThreadStatus = ThreadStatus.Running;
            }
            else
            {
                throw new InvalidOperationException("The thread has already been started");
            }

            return this;
        }

        public virtual void Abort()
        { 
            // Polls every 100 ms until the aborted thread has exited, so the caller returns only
            // after the thread is gone.
            if (_Thread != null && _Thread.IsAlive)
            {
                _Thread.Abort();
                while (_Thread.IsAlive)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public override string ToString()
        {
            return String.Format("Thread {0} is {1}", _Name, _ThreadStatus.ToString());
        }

        public virtual string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public virtual ThreadStatus Status
        {
            get
            {
                return _ThreadStatus;
            }
            set
            {
                _ThreadStatus = value;
            }
        }

        void IDisposable.Dispose()
        {
            Abort();
            _Thread = null;
        }
    }
}
