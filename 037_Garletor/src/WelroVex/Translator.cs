/*
 * Runs translation requests through every enabled provider, either in the background or
 * synchronously. AutoTranslator is a single instance that owns the provider list. Translate starts
 * a worker thread when none is running and puts the request into a task list that holds only the
 * newest request. The worker hands each task to the providers in list order, exits after 30
 * seconds without work, and is started again by the next request. SyncTranslate runs the same
 * provider loop on the calling thread, and Abort asks the worker to stop and waits for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;

namespace WelroVex
{
    /// <summary>
    /// Carries one request to the providers. SyncTranslation is set only by SyncTranslate, which
    /// also starts TranslationSuccesful at true and returns its final value.
    /// </summary>
    internal class TranslationTask
    {
        public string     SourceString         { get; set; }
        public int        MaxCount             { get; set; }
        public int        MinMatch             { get; set; }
        public int        SrcLang              { get; set; }
        public int        TrnLang              { get; set; }
        public int        Cookie               { get; set; }
        public Pass.AddIn.Core.CPAITranslations SyncTranslation { get; set; }
        public bool       TranslationSuccesful { get; set; }
        public bool       AuthenticatedInCloud { get; set; }

    }

    internal class AutoTranslator
    {
        private List<ATProvider>      _Providers;
        /// <summary>
        /// Set by the constructor; a second construction throws, and the static Abort reaches the
        /// worker through it.
        /// </summary>
        private static AutoTranslator _Instance;

        Pass.AddIn.Core.CPAIApplicationTools _ApplicationTools;
        Pass.AddIn.Core.CPAIAddIn            _AddIn;

        public System.Windows.Forms.Form ActiveSetupForm { get; set; } // needed for authentication, remains null when calling from batch task

        /// <summary>
        /// Providers are added in a fixed order, which is also the order in which each task is
        /// offered to them. Their settings are loaded only after all four exist.
        /// </summary>
        public AutoTranslator(Pass.AddIn.Core.CPAIApplicationTools apptools, Pass.AddIn.Core.CPAIAddIn addin)
        {
            if (_Instance != null)
                throw new Exception("Object AutoTranslator may only be initiated once.");
            _ApplicationTools = apptools;
            _AddIn = addin;
            _Instance = this;
            _Providers = new List<ATProvider>();
            _Providers.Add(new ATProviderGoogle2(apptools, addin));
            _Providers.Add(new ATProviderMicrosoft(apptools, addin));
            _Providers.Add(new ATProviderLC2(apptools, addin));
            _Providers.Add(new ATProviderMSTranslatorHubAzure(apptools, addin));
            LoadSettings();
        }

        private void LoadSettings()
        {
            foreach(ATProvider prov in _Providers)
                prov.LoadSettings();
        }

        public void SaveSettings()
        {
            string path = System.IO.Path.Combine(_AddIn.GetDataFolder(), "settings.ini");
            foreach (ATProvider prov in _Providers)
                prov.SaveSettings();
        }

        /// <summary>
        /// Starts a worker only when none is recorded. Clearing the abort flag here lets requests
        /// flow again after an Abort, since Abort also clears _Thread.
        /// </summary>
        private void StartThread()
        {
            if(_Thread == null)
            {
                _bAbortThread = false;
                _Thread = new Thread(ThreadFunction);
                _Thread.Start();
            }
        }

        public static void Abort()
        {
            if (_Instance == null)
                return;
            if (_Instance._Thread == null)
                return;
            _Instance._bAbortThread = true;
            _Instance._Thread.Join(5000); // ensure thread is ended to create new objects on UI thread, 100 ms seemed not to be enough
            // _Thread is cleared even when the five-second wait ran out.
            _Instance._Thread = null;
        }

        /// <summary>
        /// Guarded by locking the list itself. It holds at most one pending task, because each new
        /// one replaces the rest.
        /// </summary>
        private List<TranslationTask> _Tasks = new List<TranslationTask>();
        private Thread _Thread;
        /// <summary>
        /// Set by Abort, cleared by StartThread, and polled by both the worker and
        /// AddTranslationTask.
        /// </summary>
        private bool _bAbortThread;

        private void AddTranslationTask(string src, int cookie, int minmatch, int maxcount, int lcid1, int lcid2)
        {
            // While the abort flag is set, new requests are dropped.
            if (_bAbortThread)
                return;
            TranslationTask task = new TranslationTask();
            task.Cookie = cookie;
            task.SourceString = src;
            task.MinMatch = minmatch;
            task.MaxCount = maxcount;
            task.SrcLang = lcid1;
            task.TrnLang = lcid2;
            lock (_Tasks)
            {   // Abort all older translation tasks
                // Only a task still waiting is replaced; one the worker has already taken keeps
                // running.
                _Tasks.Clear();
                _Tasks.Add(task);
            }
        }

        private TranslationTask GetTranslationTask()
        {
            lock (_Tasks)
            {
                if (_Tasks.Count == 0)
                    return null;
                TranslationTask res = _Tasks[0];
                _Tasks.RemoveAt(0);
                return res;
            }
        }

        /// <summary>
        /// Worker loop: it polls every 100 ms and resets the idle count whenever it gets a task. It
        /// stops calling providers as soon as the abort flag is seen.
        /// </summary>
        private void ThreadFunction()
        {
            int idletime = 0;
            while(true)
            {
                if (_bAbortThread)
                    break;
                TranslationTask task = GetTranslationTask();
                if(task == null)
                {   // No task to execute, wait for a while, stay alive for some time
                    if (idletime >= 30000) // finish thread after 30 secs idle to remove a task delay when called next time
                        break;
                    Thread.Sleep(100);
                    // 300 empty polls of 100 ms reach 30,000 and end the thread.
                    idletime += 100;
                    continue;
                }
                idletime = 0;
                foreach(ATProvider prov in _Providers)
                {
                    // Returning here skips clearing _Thread below; Abort clears it instead.
                    if (_bAbortThread)
                        return;
                    if (prov.Deprecated || !prov.Activated)
                        continue;
                    prov.Translate(task);
                }
            }
            // Reached only after an idle timeout or after an abort seen at the top of the loop, so
            // the next StartThread creates a fresh thread.
            _Thread = null;
        }

        /// <summary>
        /// The thread is started before the task is queued, so its first poll may find nothing and
        /// sleep 100 ms.
        /// </summary>
        internal void Translate(string str, int cookie, int minmatch, int maxcount, int lcid1, int lcid2)
        {
            StartThread();
            AddTranslationTask(str, cookie, minmatch, maxcount, lcid1, lcid2);
        }

        internal bool SyncTranslate(string str, Pass.AddIn.Core.CPAITranslations trans, int lcid1, int lcid2)
        {
            TranslationTask task = new TranslationTask();
            task.Cookie = 0;
            task.SourceString = str;
            // With MinMatch 100, the Google provider does not log its errors for this task.
            task.MinMatch = 100;
            task.MaxCount = 1;
            task.SrcLang = lcid1;
            task.TrnLang = lcid2;
            task.SyncTranslation = trans;
            task.TranslationSuccesful = true;
            foreach (ATProvider prov in _Providers)
            {
                // trans.Continue() is checked before each provider, so the caller can stop the
                // loop early.
                if (!trans.Continue())
                    break;
                if (prov.Deprecated || !prov.Activated)
                    continue;
                prov.Translate(task);
            }
            return task.TranslationSuccesful;
        }

        public int ProviderCount { get { return _Providers.Count; } } // assumes that function is called on UI thread

        public ATProvider GetProvider(int inx)
        {
            // There is no range check; an index outside 0..ProviderCount-1 makes the list throw
            // ArgumentOutOfRangeException.
            return _Providers[inx];
        }

        public ATProvider GetProvider(string id)
        {
            // Matches ProviderName exactly and returns null when no provider has that name.
            foreach(var p in _Providers)
                if (p.ProviderName == id)
                    return p;
            return null;
        }
    }
}
