/*
 * Holds a create job and defines a callback for the asynchronous delegate pattern: it recovers the
 * CreateTransMem delegate from the AsyncResult, ends the call with EndInvoke and sends any
 * exception from the call to debug output.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Diagnostics;

namespace VelnoBex.TMCreate
{
    public class TMCreateWorker
    {
        private Interfaces.ITMCreateJob m_CreateJob;

        #region Methods

        public TMCreateWorker(Interfaces.ITMCreateJob tmJob)
        {
            m_CreateJob = tmJob;
        }

        public void Execute()
        {
        }

        private void Callback(IAsyncResult async)
        {
            AsyncResult ar = (AsyncResult)async;
            CreateTransMem exec = (CreateTransMem)ar.AsyncDelegate;
            try
            {
                // EndInvoke rethrows an exception raised inside the delegate call.
                exec.EndInvoke(async);
            }
            catch (Exception e)
            {
                Debug.Print(e.Message);
            }

            string outputString = (string)async.AsyncState;
        }

        #endregion

        #region Delegate methods

        private delegate bool CreateTransMem();

        #endregion
    }
}
