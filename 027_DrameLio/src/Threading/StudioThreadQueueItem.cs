/*
 * Runs a single background worker that drains a queue of translation-memory jobs and passes each
 * one to a DrarovexStudioLanguagePairs instance: fuzzy lookups, concordance searches and
 * translation stores. Callers enqueue through SetTMJob, which also signals the wait handle so Run
 * wakes up, while AutoTranslate skips the queue and calls the language pairs on the caller's
 * thread. Enqueue, dequeue and the progress counters are guarded by one static lock, so every
 * instance of this class shares it. InitDrarovexStudioTMList should run before Start, because Run
 * sleeps while no language pairs are loaded, and Stop aborts the thread before freeing those
 * pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pass.AddIn.Core;

using DrameLio.Contracts;
using DrameLio.Data;
using DrameLio.Resources;
using DrameLio.TMInternals;

namespace DrameLio.Threading
{
    public class StudioThreadQueueItem : ThreadQueueItem
    {
        private static readonly object _Lock = new object();
        private DrarovexStudioLanguagePairs _DrarovexLanguagePairs = null;
        /// <summary>
        /// A batch counts as big once more than BigJobSize jobs are waiting. BigJobCountLeft counts
        /// jobs enqueued but not yet finished. BigJobCountDone counts finished jobs and is reset
        /// only when a big batch ends, so it also includes jobs finished before the batch was
        /// flagged. BigJobDone makes sure the start and done messages are each logged once per
        /// batch.
        /// </summary>
        private const int BigJobSize = 10;
        private bool BigJob = false;
        private int BigJobCountLeft = 0;
        private int BigJobCountDone = 0;
        private bool BigJobDone = true;

        public StudioThreadQueueItem(ITranslationsCallback callback)
            : base()
        {
            // Replaces the queue made by the base constructor with a fresh synchronized one.
            _TMJobs = Queue.Synchronized(new Queue());
            _DrarovexLanguagePairs = new DrarovexStudioLanguagePairs(callback);
        }

        public void InitDrarovexStudioTMList(IAddinSetup addinSetup)
        {
            _DrarovexLanguagePairs.InitializeLanguagePairs(addinSetup);
        }

        public void AutoTranslate(ITranslationReqData reqData, IAutoTranslationCallback transCallback)
        {
            _DrarovexLanguagePairs.AutoTranslate(reqData, transCallback);
        }

        public void SetTMJob(ITMSearchJob job)
        {
            // We use this lock to protect the use of _TMJobs as accessed from this, 
            // the thread, and as it is enqueued from the outside of the thread. (Queue is thread safe)
            // (The count-- is also not 100% thread safe)
            lock (_Lock)
            {
                _TMJobs.Enqueue(job);

                // The big-job check uses the queue length, not BigJobCountLeft. If 11 jobs pile
                // up, the 11th enqueue sets BigJob, but 11 jobs that are each processed before the
                // next one arrives never do.
                BigJobCountLeft++;
                if (BigJob == false && _TMJobs.Count > BigJobSize)
                {
                    BigJob = true;
                    if (BigJobDone)
                    {
                        // The start warning is logged only if the previous big batch has been
                        // reported done.
                        write_message(String.Format(TSStringTable.MSG_BIG_JOB_START, BigJobSize), true);
                        BigJobDone = false;
                    }
                }
            }

            // Signalled outside the lock. As an AutoResetEvent it stays set while the worker is
            // busy, so the worker's next WaitOne returns at once and the job is not missed.
            _WaitHandler.Set();
        }

        public override void Run()
        {
            while (_Stop == false)
            {
                // The worker also sleeps while no language pairs are loaded, even with jobs
                // queued, and then wakes only on the next SetTMJob or on Abort.
                if ((_TMJobs.Count == 0) || 
                    (_DrarovexLanguagePairs.GetLanguagePairCount() == 0))
                {
                    _WaitHandler.WaitOne(); // Wait for new jobs or to be stopped
                }
                else
                {
                    // Drains the queue one job at a time and checks the count again after each
                    // one, so jobs added in the meantime are handled before the worker goes back
                    // to waiting.
                    do
                    {
                        ITMSearchJob job = null;
                        bool everyThingDone = false;
                        byte allJobDone = 0;
                        int count = -1;

                        // We use this lock to protect the use of _TMJobs as accessed from this, 
                        // the thread, and as it is enqueued from the outside of the thread.
                        // (Wee also need this for fetching the data)
                        lock (_Lock)
                        {
                            job = (ITMSearchJob)_TMJobs.Dequeue();
                        }

                        if (job != null)
                        {
                            try
                            {
                                switch (job.Type)
                                {
                                    // Fuzzy translation
                                    case PESearchType.FuzzyMatch:
                                        // Each case casts the job to the concrete job class that
                                        // matches job.Type and reads the request from its
                                        // RequiredData.
                                        TranslationReqData request =
                                            (job as TMTranslationJob).RequiredData as TranslationReqData;
                                        _DrarovexLanguagePairs.Translate(request);
                                        break;
                                    // Concordance
                                    case PESearchType.Concordance:
                                        TranslationReqData req =
                                            (job as TMConcordanceJob).RequiredData as TranslationReqData;
                                        _DrarovexLanguagePairs.GetConcordances(req);
                                        break;
                                    case PESearchType.Update:
                                        TMStoreTranslationJob storeJob = (job as TMStoreTranslationJob);
                                        TranslationStoreData std = 
                                            (storeJob.RequiredData as TranslationStoreData);
                                        // The update mode was fixed on the job when it was queued,
                                        // not read from the component now.
                                        bool tuUpdateMode = storeJob.TUUpdateMode;
                                        _DrarovexLanguagePairs.StoreTranslation(std, tuUpdateMode);
                                        break;
                                }
                            }
                            catch (System.Exception e)
                            {
                                // A failing job is reported through Failed with the exception
                                // message, and the loop moves on to the next job. The counter
                                // bookkeeping below runs in both cases.
                                job.Failed(e.Message);
                                allJobDone = 0;
                            }
                        }

                        job = null;
                        lock (_Lock)
                        {
                            // Job done, up the done counter
                            BigJobCountDone++;
                            BigJobCountLeft--;

                            // An empty queue ends the current run: error display is switched back
                            // on, and allJobDone becomes 2 after a big batch or 1 otherwise.
                            if (_TMJobs.Count == 0)
                            {
                                AddInComponent.EnableShowErrors(true);
                                allJobDone = (byte)(BigJob ? 2 : 1);
                            }

                            if (BigJob)
                            {
                                // Outside a big batch count stays -1, and -1 % BigJobSize is -1 in
                                // C#, so the status line below is only written during big batches.
                                // Example: with 1200 jobs queued, progress is logged at 500 done
                                // (500 of 1200) and again at 1000.
                                count = BigJobCountDone;
                                if ((count % 500) == 0)
                                {
                                    write_message(String.Format(
                                        TSStringTable.MSG_BIG_JOB_PROGRESS, 
                                        BigJobCountDone, BigJobCountDone + BigJobCountLeft), false);
                                }
                                // The batch ends when no enqueued job is left, which also resets
                                // the done counter for the next batch.
                                if (BigJobCountLeft == 0)
                                {
                                    everyThingDone = true;
                                    BigJob = false;
                                    BigJobCountDone = 0;
                                }
                            }

                            // During a big batch, every tenth finished job updates the status
                            // line.
                            if ((count % BigJobSize) == 0)
                            {
                                show_status(TSStringTable.MSG_PROCESSING_ITEMS);
                            }

                            if ((everyThingDone == true) && (BigJobDone == false))
                            {
                                write_message(TSStringTable.MSG_BIG_JOB_DONE);
                                BigJobDone = true;
                            }

                            // This runs for any emptied queue, big batch or not, because
                            // allJobDone is then 1 or 2.
                            if (allJobDone > 0)
                            {
                                show_status(TSStringTable.MSG_BIG_JOB_DONE);
                            }
                        }
                    }
                    while (_TMJobs.Count != 0);
                }
            }
        }

        /// <summary>
        /// warn selects the level-one warning log type; otherwise the message is logged as planned
        /// output.
        /// </summary>
        private void write_message(string msg, bool warn = false)
        {
            AddInComponent.StaticAppTools.WriteLog("Drarovex Studio: " + msg,
                warn ? ATLogType.WarnLevelOneLog : ATLogType.Planned);
        }

        private void show_status(string msg)
        {
            AddInComponent.StaticAppTools.WriteLog("Drarovex Studio: " + msg, ATLogType.StatusPr);
        }

        public override void Abort()
        {
            // Sets the stop flag, empties the queue and wakes the worker so it can leave Run by
            // itself. A thread whose status is Running then gets one second before the base class
            // aborts it.
            _Stop = true;
            _TMJobs.Clear();
            _WaitHandler.Set();

            if (Status == DrameLio.Threading.ThreadStatus.Running)
            {
                Thread.Sleep(1000);
            }

            base.Abort();
        }

        private void FreeLanguagePairList()
        {
            if (_DrarovexLanguagePairs != null)
            {
                _DrarovexLanguagePairs.FreeLanguagePairList();
            }
        }

        /// <summary>
        /// The worker is stopped first, so the language pairs it uses are freed only afterwards.
        /// </summary>
        public void Stop()
        {
            Abort();
            FreeLanguagePairList();
        }
    }
}
