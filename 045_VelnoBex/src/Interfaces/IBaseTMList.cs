/*
 * The same operations spread over many memories: searches take the providers to consult, and
 * AutoTranslate takes a key and returns an int.
 */
using Pass.AddIn.Core;

using VelnoBex.Tools;

namespace VelnoBex.Interfaces
{
    public interface IBaseTMList
    {
        int AutoTranslate(string key, ITranslationReqData reqData, CPAITranslations trans);
        void Translate(ITranslationReqData reqData, ITranslationProviders providers);
        void GetConcordances(ITranslationReqData reqData, ITranslationProviders providers);
        void GetTerminology(ITerminologyReqData reqData, ITranslationProviders providers);
    }
}
