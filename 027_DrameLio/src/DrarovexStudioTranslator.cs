using System.Linq;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

using Garletor.LanguagePlatform.TranslationMemory;
using Garletor.LanguagePlatform.Core;
using Garletor.Core.Globalization;

using DrameLio.Contracts;
using DrameLio.Data;
using DrameLio.TMInternals;
using DrameLio.Threading;

namespace DrameLio
{
    /// <summary>
    /// Process-wide entry point that owns the single Studio worker thread and the global add-in and
    /// TM server settings.
    /// </summary>
    public sealed class DrarovexStudioTranslator
    {
        private ITranslationsCallback _TransCallback = null;
        private StudioThreadQueueItem _StudioThread = null;

        // Singleton -------------------------------

        private static volatile DrarovexStudioTranslator _Instance = null;
        /// <summary>
        /// Guards creation of the instance and also serialises settings loads and job submission
        /// from the host.
        /// </summary>
        private static readonly object _Lock = new object();

        private DrarovexStudioTranslator() { }
        
        public static DrarovexStudioTranslator Singleton
        {
            get
            {
                // Locking on every read keeps creation single; the volatile field alone would not
                // stop two threads both seeing null.
                lock (_Lock)
                {
                    if (_Instance == null)
                    {
                        _Instance = new DrarovexStudioTranslator();
                    }

                    return _Instance;
                }
            }
        }

        // ------------------------------------------
        
        public bool IsRunning
        {
            get
            {
                // Running means a worker exists; TerminateThread sets this back to null, so
                // requests made after it are ignored by the callers.
                return _StudioThread != null;
            }
        }

        /// <summary>
        /// Initialize the callback for data access from the HMI view
        /// </summary>
        /// <param name="transCallback"></param>
        public void InitializeCallback(ITranslationsCallback transCallback)
        {
            // Must be set before InitializeThread, because the worker captures the callback when
            // it is created.
            _TransCallback = transCallback;
        }

        /// <summary>
        /// Initialize the settings of the TM Servers and Dictionaries to be used to find 
        /// translations
        /// </summary>
        /// <param name="settingsFile"></param>
        /// <param name="serversFile"></param>
        public void InitializeSettings(string settingsFile, string serversFile)
        {
            lock (_Lock)
            {
                GlobalAddinSetup.Singleton.Load(settingsFile);
                GlobalTMServerList.Singleton.LoadServers(serversFile);
            }
        }

        public void ClearSettings()
        {
            lock (_Lock)
            {
                GlobalAddinSetup.Singleton.ClearSettings();
                GlobalTMServerList.Singleton.Clear();
            }
        }

        public void InitializeThread()
        {
            // A second call while a worker exists does nothing, so the TM list it was built with
            // is kept.
            if (_StudioThread == null)
            {
                _StudioThread = new StudioThreadQueueItem(_TransCallback);
                // The TM list is built from the settings loaded at this point; settings loaded
                // afterwards do not reach a running worker.
                _StudioThread.InitDrarovexStudioTMList(GlobalAddinSetup.Singleton);
                _StudioThread.Start();
            }
        }

        public void TerminateThread()
        {
            if (_StudioThread != null)
            {
                // Stop aborts the thread and then frees the language pairs, so no job is processed
                // after this returns.
                _StudioThread.Stop();
            }
            _StudioThread = null;
        }

        /// <summary>
        /// Add a TM job to the queue.
        /// </summary>
        /// <param name="tmJob">The job to be processed by the thread</param>
        public void SetTMJob(ITMSearchJob tmJob)
        {
            lock (_Lock)
            {
                // Throws if InitializeThread has not run, because _StudioThread is still null.
                _StudioThread.SetTMJob(tmJob);
            }
        }

        /// <summary>
        /// Translate a source string directly, without the job queue
        /// </summary>
        /// <param name="reqData">All info needed for the translation</param>
        /// <param name="transCallback">Callback function to accept the translated string</param>
        public void AutoTranslate(ITranslationReqData reqData, IAutoTranslationCallback transCallback)
        {
            lock (_Lock)
            {
                // Runs on the caller's thread, not on the worker, so the host gets the result
                // before this returns.
                _StudioThread.AutoTranslate(reqData, transCallback);
            }
        }

        public void Exit()
        {
            // The thread is stopped first so it never works against settings that are being
            // cleared.
            TerminateThread();
            ClearSettings();
        }
    }
}
