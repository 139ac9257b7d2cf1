using System;

using PassLib;
using PExceptionLogger;
using DrameLio.Data;
using DrameLio.Contracts;
using DrameLio.Resources;

namespace DrameLio.TMInternals
{
    /// <summary>
    /// BaseTM Class
    /// </summary>
    public abstract class BaseTM : IBaseTM, IDisposable
    {
        #region Attributes

        /// <summary>
        /// Translation Memory State
        /// </summary>
        private PETMState _TMState = PETMState.Init;

        /// <summary>
        /// Setup Translation Memory
        /// </summary>
        internal protected ISetupTranslationMemory _SetupTranslationMemory;

        #endregion


        /// <summary>
        /// Create auto translations (if supported)
        /// </summary>
        /// <param name="searchSettings">Search Settings for this Translation Memory</param>
        /// <param name="searchTagHandler">Search Tag Handler for the current auto translation</param>
        /// <param name="requiredData">Required Data for the Auto Translation</param>
        /// <param name="transCallback">Auto Translation callback</param>
        /// <param name="showSystemFields">Show System Fields</param>
        
        public abstract void AutoTranslate(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler, ITranslationReqData requiredData, IAutoTranslationCallback transCallback, bool showSystemFields);
        /// <summary>
        /// Create translations matches
        /// </summary>
        /// <param name="searchSettings">Search Settings for this Translation Memory</param>
        /// <param name="searchTagHandler">Search Tag Handler for the current translation</param>
        /// <param name="requiredData">Required Data for the Translation</param>
        /// <param name="showSystemFields">Show System Fields</param>
        
        public abstract bool Translate(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler, ITranslationReqData requiredData, bool showSystemFields);
        /// <summary>
        /// Create concordance results
        /// </summary>
        /// <param name="searchSettings">Search Settings for this Translation Memory</param>
        /// <param name="requiredData">Required Data for the Concordance Search</param>
        /// <param name="showSystemFields">Show System Fields</param>
        
        public abstract bool GetConcordances(TMSearchSettings searchSettings, ITranslationReqData requiredData, bool showSystemFields);
        /// <summary>
        /// Store the translation
        /// </summary>
        /// <param name="importSettings">Import Settings for updating the Translation Memory</param>
        /// <param name="requiredData">Required Data for updating the Translation Memory</param>
        
        public abstract void StoreTranslation(TMImportSettings importSettings, ITranslationStoreData requiredData);


        /// <summary>
        /// Is this translation memory active
        /// </summary>
        /// <returns></returns>
        public bool IsActiveTM()
        {
            // Reads the Enable flag live from the setup, so a ShutDownTM in a subclass (which
            // clears Enable) makes this return false from then on.
            return _SetupTranslationMemory.Enable;
        }
    
    
        /// <summary>
        /// Is this translation memory displayed for the external service
        /// </summary>
        /// <returns></returns>
        public virtual bool IsValidTM()
        {
            // Only the Error state hides the memory; Init, Opened and Closed all count as valid,
            // so a closed memory is still offered and reopened on demand.
            if (_TMState == PETMState.Error)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Is for pre translation
        /// </summary>
        /// <returns></returns>
        public bool IsForPreTranslation()
        {
            // Each of these capability checks delegates to the setup object, so the result follows
            // the configuration rather than anything this class tracks.
            return _SetupTranslationMemory.IsForPreTranslation();
        }
        /// <summary>
        /// Is for fuzzy translation
        /// </summary>
        /// <returns></returns>
        public bool IsForFuzzyTranslation()
        {
            return _SetupTranslationMemory.IsForFuzzyTranslation();
        }
        /// <summary>
        /// Is for concordance
        /// </summary>
        /// <returns></returns>
        public bool IsForConcordance()
        {
            return _SetupTranslationMemory.IsForConcordance();
        }
        /// <summary>
        /// Update
        /// </summary>
        public bool IsForUpdate()
        {
            return _SetupTranslationMemory.Update;
        }
        /// <summary>
        /// Get Translation-Memory-Name
        /// </summary>
        /// <returns></returns>
        public string GetTranslationMemoryName()
        {
            return _SetupTranslationMemory.Name;
        }
        /// <summary>
        /// Get Connection-String
        /// </summary>
        /// <returns></returns>
        public string GetConnectionString()
        {
            // The connection string is the setup Uri; for server memories the language pair
            // compares it with the update Uri to decide whether user-defined fields are written.
            return _SetupTranslationMemory.Uri;
        }
        /// <summary>
        /// Get penalty for the GARLETOR TranslationMemory
        /// </summary>
        /// <returns></returns>
        public int GetPenalty()
        {
            return _SetupTranslationMemory.Penalty;
        }
        /// <summary>
        /// Is Translation-Memory open
        /// </summary>
        /// <returns></returns>
        public bool IsOpenedTM()
        {
            // Only Opened counts; after Closed or Error the caller has to open the memory again.
            if (_TMState == PETMState.Opened)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Set the State of the Translation Memory
        /// </summary>
        /// <param name="state"></param>
        protected void SetTMState(PETMState state)
        {
            _TMState = state;
        }
        /// <summary>
        /// Sets the enabling status for the Translation Memory
        /// </summary>
        /// <param name="status"></param>
        protected void SetEnableStatus(bool status)
        {
            // Writes through to the shared setup object, so disabling here also changes what
            // IsActiveTM and every other holder of the same setup see.
            _SetupTranslationMemory.Enable = status;
        }
        /// <summary>
        /// Close TM-Access
        /// </summary>
        public virtual void CloseTM()
        {
        }
        /// <summary>
        /// Writes an Errorlog in the General Exception logger file
        /// </summary>
        /// <param name="source"></param>
        /// <param name="ex"></param>
        protected void WriteErrorLog(string source, Exception ex)
        {
            // Goes to the add-in's exception log file, not to the user's status bar; callers that
            // want the user informed log both ways.
            AddinLogger.Singleton().LogMessage(source, ex, PExceptionLogger.eLogLevel.error);
        }
        #region IDispose Members

        /// <summary>
        /// Nothing is released here; closing the underlying memory is done through CloseTM.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion IDispose Members
    }
}
