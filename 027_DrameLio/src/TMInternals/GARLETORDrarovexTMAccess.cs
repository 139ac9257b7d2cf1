using System.Collections.Generic;
using Garletor.LanguagePlatform.TranslationMemory;
using DrameLio.Contracts;
using DrameLio.Data;

namespace DrameLio.TMInternals
{
    /// <summary>
    /// Search and store on one TM (file or server): runs the searches with the language pair's
    /// settings and turns the results into candidates with the host's tags restored.
    /// </summary>
    public class GARLETORDrarovexTMAccess : BaseTMAccess
    {
        private ISDLDrarovexBaseTM _TM;

        public GARLETORDrarovexTMAccess(ISDLDrarovexBaseTM tm)
        {
            _TM = tm;
        }

        public override bool OpenTM()
        {
            return _TM.OpenTranslationMemory();
        }

        public override void CloseTM()
        {
            _TM.CloseTranslationMemory();
        }

        private static ITMCandidate ToCandidate(SearchResult result, ISearchTagHandler searchTagHandler)
        {
            TranslationUnit tu = result.MemoryTranslationUnit;
            TMCandidate candidate = new TMCandidate();
            candidate.SourceString = searchTagHandler != null ? searchTagHandler.GetPTXFromSegment(tu.SourceSegment) : tu.SourceSegment.ToPlain();
            candidate.TargetString = searchTagHandler != null ? searchTagHandler.GetPTXFromSegment(tu.TargetSegment) : tu.TargetSegment.ToPlain();
            candidate.MatchRate = result.ScoringResult.Match;
            candidate.FieldValues = tu.FieldValues;
            return candidate;
        }

        private List<ITMCandidate> SearchSegment(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler)
        {
            List<ITMCandidate> candidates = new List<ITMCandidate>();
            SearchResults results = _TM.SearchSegment(searchSettings.Settings, searchTagHandler.SearchSegment, searchSettings.LanguagePair.TargetLanguage);
            foreach (SearchResult result in results)
                candidates.Add(ToCandidate(result, searchTagHandler));
            return candidates;
        }

        public override List<ITMCandidate> GetAutoTranslationCandidates(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler)
        {
            return SearchSegment(searchSettings, searchTagHandler);
        }

        public override List<ITMCandidate> GetMatchingCandidates(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler)
        {
            return SearchSegment(searchSettings, searchTagHandler);
        }

        public override List<ITMCandidate> GetConcordanceCandidates(TMSearchSettings searchSettings, string searchString)
        {
            List<ITMCandidate> candidates = new List<ITMCandidate>();
            SearchResults results = _TM.SearchText(searchSettings.Settings, searchString, searchSettings.LanguagePair.SourceLanguage, searchSettings.LanguagePair.TargetLanguage);
            foreach (SearchResult result in results)
                candidates.Add(ToCandidate(result, null));
            return candidates;
        }

        private TMTranslationUnit PrepareUnit(TMImportSettings importSettings, ITranslationStoreData storeData)
        {
            TMTranslationUnit tu = new TMTranslationUnit();
            tu.PrepareSegments(storeData);
            if (storeData.CustomProperties != null)
                tu.CopyCustomPropertiesToCustomFieldValues(storeData, importSettings);
            return tu;
        }

        public override TMImportResult StoreTranslation(TMImportSettings importSettings, ITranslationStoreData storeData)
        {
            TMTranslationUnit tu = PrepareUnit(importSettings, storeData);
            return new TMImportResult(_TM.AddTranslationUnit(tu.TranslationUnit, importSettings.Settings));
        }

        public override TMImportResult UpdateTranslation(ITranslationStoreData storeData)
        {
            TMTranslationUnit tu = PrepareUnit(new TMImportSettings(), storeData);
            return new TMImportResult(_TM.UpdateTranslationUnit(tu.TranslationUnit));
        }
    }
}
