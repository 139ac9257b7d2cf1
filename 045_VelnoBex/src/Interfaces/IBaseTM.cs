/*
 * Operations one translation memory offers: automatic translation into a given collection, fuzzy
 * search, concordance and terminology.
 */
using Pass.AddIn.Core;

using VelnoBex.Tools;

namespace VelnoBex.Interfaces
{
    public interface IBaseTM
    {
        void AutoTranslate(ITranslationReqData reqData, CPAITranslations trans);
        void Translate(ITranslationReqData reqData);
        void GetConcordances(ITranslationReqData reqData);
        void GetTerminology(ITerminologyReqData reqData);
    }
}
