// Stand-in for the Chilkat library's Task class (outside code, not served): a background transfer started by Run
// and polled by the caller. The work itself is handed on to FluentFTP or SSH.NET by Ftp2 and SFtp.
using System;
using System.Threading;

namespace Chilkat
{
    public class Task
    {
        readonly Func<Task, bool> _work;
        readonly Action _cancel;
        Thread _thread;
        volatile bool _finished;

        internal Task(Func<Task, bool> work, Action cancel)
        {
            _work = work;
            _cancel = cancel;
            StatusInt = 2;
        }

        /// <summary>1 empty, 2 loaded, 3 queued, 4 running, 5 canceled, 6 aborted, 7 completed.</summary>
        public int StatusInt { get; private set; }
        public bool Finished => _finished;
        public int PercentDone { get; internal set; }
        public bool Canceled { get; private set; }
        public string ResultErrorText { get; private set; } = "";

        public bool Run()
        {
            if (_thread != null)
                return false;
            StatusInt = 4;
            _thread = new Thread(() =>
            {
                try
                {
                    bool ok = _work(this);
                    StatusInt = Canceled ? 5 : ok ? 7 : 6;
                }
                catch (Exception e)
                {
                    ResultErrorText = e.Message;
                    StatusInt = Canceled ? 5 : 6;
                }
                _finished = true;
            }) { IsBackground = true };
            _thread.Start();
            return true;
        }

        public void Cancel()
        {
            Canceled = true;
            _cancel?.Invoke();
        }

        public void SleepMs(int ms)
        {
            Thread.Sleep(ms);
        }
    }
}
