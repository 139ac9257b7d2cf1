using System.Collections.Generic;

using DrameLio.Data;
using DrameLio.Contracts;

namespace DrameLio.TMInternals
{
    /// <summary>
    /// BaseTMAccess Class
    /// </summary>
    public abstract class BaseTMAccess
    {
        /// <summary>
        /// Open TM
        /// </summary>
        /// <returns></returns>
        
        public abstract bool OpenTM();
        /// <summary>
        /// Close TM
        /// </summary>
        
        
        public abstract void CloseTM();
        /// <summary>
        /// Get AutoTranslation-Matches
        /// </summary>
        /// <param name="searchSettings">Search Settings</param>
        /// <param name="searchTagHandler">SearchTag Handler for marking special PTX tags</param>
        /// <returns></returns>
        
        public abstract List<ITMCandidate> GetAutoTranslationCandidates(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler);
        /// <summary>
        /// Get translations
        /// </summary>
        /// <param name="searchSettings">Search Settings</param>
        /// <param name="searchTagHandler">SearchTag Handler for marking special PTX tags</param>
        /// <returns></returns>
        
        public abstract List<ITMCandidate> GetMatchingCandidates(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler);
        /// <summary>
        /// Get concordances
        /// </summary>
        /// <param name="searchSettings">Search Settings</param>
        /// <param name="searchString"></param>
        /// <returns></returns>
        
        public abstract List<ITMCandidate> GetConcordanceCandidates(TMSearchSettings searchSettings, string searchString);
        /// <summary>
        /// Store translation
        /// </summary>
        /// <param name="importSettings">ImportSettings for Storage</param>
        /// <param name="storeData">StoreData for Storage</param>
        /// <returns></returns>
        
        public abstract TMImportResult StoreTranslation(TMImportSettings importSettings, ITranslationStoreData storeData);
        /// <summary>
        /// Update translation
        /// </summary>
        /// <param name="storeData">StoreData for Storage</param>
        /// <returns></returns>
        
        public abstract TMImportResult UpdateTranslation(ITranslationStoreData storeData);
    }
}
