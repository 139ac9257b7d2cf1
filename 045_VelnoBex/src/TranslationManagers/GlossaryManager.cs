/*
 * Base for glossary managers: it builds the translations callback used for logging and starts
 * index creation for a connection on a background worker.
 */
using System;
using Pass.AddIn.Core;
using VelnoBex.Interfaces;
using VelnoBex.Data;
using VelnoBex.TMCreate;

namespace VelnoBex.TranslationManagers
{
    public partial class GlossaryManager
    {
        protected ITranslationsCallback _transCallback;

        public GlossaryManager( CPAIApplicationTools appTools, CPAIAddIn addin)
        {
            _transCallback = new TranslationsCallback(appTools, addin);
        }
        
        protected void WriteLog(string message, ATLogType type)
        {
            _transCallback.WriteLog(message, type);
        }

        /// <summary>
        /// Log Error message
        /// </summary>
        /// <param name="source">Source of error</param>
        /// <param name="ex">Exception object</param>

        private void LogErrorMessage(string source, System.Exception ex)
        {
            AddinLogger.Singleton().LogMessage(source, ex,
               PExceptionLogger.eLogLevel.ERROR);
        }

        public void CreateGlossaryIndex(ITMConnection connection)
        {
            if (connection != null)
            {
                // The caller's connection is marked Indexing at once, while the job works on a
                // clone, so later state changes land on the copy and are published through
                // GlossaryTranslator.SetIndexState.
                connection.State = TMState.Indexing;
                TMBackgroundWorker worker = new TMBackgroundWorker( new GlossaryTMCreateJob(connection.Clone() as ITMConnection) );
                // Returns once the worker starts; building runs in the background.
                worker.Execute();
            }
        }

    }
}
