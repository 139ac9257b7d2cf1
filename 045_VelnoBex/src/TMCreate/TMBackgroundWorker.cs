/*
 * Runs one create job on a BackgroundWorker and turns its progress and completion into index
 * states on the job's connection. Each state is written to the connection and then published
 * through GlossaryTranslator.SetIndexState with the job's TM type. A completion error resets the
 * job's files and publishes Error, a cancellation resets them and publishes NoIndex, and a normal
 * finish publishes Indexed.
 */
using System.Runtime.Remoting.Messaging;
using System.ComponentModel;
using VelnoBex.Data;
using VelnoBex.Interfaces;
using TMFramework;

namespace VelnoBex.TMCreate
{
    public class TMBackgroundWorker
    {
        private ITMCreateJob m_CreateJob;
        private BackgroundWorker m_AsyncWorker;
        private SetTMIndexStateHandler SetTMIndexState;

        #region Methods

        public TMBackgroundWorker(ITMCreateJob tmJob)
        {
            m_CreateJob = tmJob;
            m_AsyncWorker = new BackgroundWorker();
            SetTMIndexState = new SetTMIndexStateHandler(GlossaryTranslator.SetIndexState);
        }

        public void Execute()
        {
            m_AsyncWorker.WorkerReportsProgress = true;
            m_AsyncWorker.WorkerSupportsCancellation = true;
            m_AsyncWorker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);    
            m_AsyncWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);
            m_AsyncWorker.DoWork += new DoWorkEventHandler(CreateTM);
            if(m_AsyncWorker.IsBusy == false)
            {
                m_AsyncWorker.RunWorkerAsync();
            }   
        }
        
        public void StopBGWorker()
        {
            // CancelAsync only sets CancellationPending; it does not interrupt the running job.
            if (m_AsyncWorker.IsBusy == true)
                m_AsyncWorker.CancelAsync();
        }

        private void CreateTM(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // The bool result is dropped; a failed job is seen only through the exception it
            // throws, which BackgroundWorker stores in args.Error.
            m_CreateJob.Execute(worker);
        }

        private void SetIndexState(TMState state)
        {
            m_CreateJob.Connection.State = state;
            SetTMIndexState(m_CreateJob.TMCreateType, m_CreateJob.Connection);
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            if (args.Error != null)
            {
                m_CreateJob.ResetTM();
                SetIndexState(TMState.Error);
            }
            else
            {
                if (args.Cancelled == true)
                {
                    m_CreateJob.ResetTM();
                    SetIndexState(TMState.NoIndex);
                }
                else
                {
                    SetIndexState(TMState.Indexed);
                }
            }
        }

        private void ProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            // UserState must be a TMState, as both create jobs pass; any other object, or null,
            // makes this cast throw.
            SetIndexState((TMState)args.UserState);
        }
        #endregion
    }
}
