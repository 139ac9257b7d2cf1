/*
 * Bundles a language pair, the content and the translation definition into one request body.
 */
using Garletor.BestMatchService.Contracts.Translation.V2;

namespace Garletor.BestMatchService.Contracts.MTProxy.To.V2
{
    public class TranslationRequest
    {
        public LanguagePairContract LanguagePair { get; set; }
        public TranslationContentContract Content { get; set; }
        public TranslationDefinitionContract Definition { get; set; }
    }
}
