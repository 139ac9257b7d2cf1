/*
 * Declares two contracts for translation-memory work. The first serves one memory and takes
 * explicit search or import settings, a tag handler and request data. The second serves a list of
 * memories and takes only the request or store data. Both cover auto-translation, lookup,
 * concordance search and storing translations.
 */
using DrameLio.TMInternals;

namespace DrameLio.Contracts
{
    public interface IBaseTM
    {
        void AutoTranslate(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler, ITranslationReqData requiredData, IAutoTranslationCallback transCallback, bool showSystemFields);
        bool Translate(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler, ITranslationReqData requiredData, bool showSystemFields);
        bool GetConcordances(TMSearchSettings searchSettings, ITranslationReqData requiredData, bool showSystemFields);
        void StoreTranslation(TMImportSettings importSettings, ITranslationStoreData requiredData);
    }

    public interface IBaseTMList
    {
        int AutoTranslate(ITranslationReqData reqData, Pass.AddIn.Core.CPAITranslations trans);
        void Translate(ITranslationReqData reqData);
        void GetConcordances(ITranslationReqData reqData);
        void StoreTranslation(ITranslationStoreData storeData);
    }
}
