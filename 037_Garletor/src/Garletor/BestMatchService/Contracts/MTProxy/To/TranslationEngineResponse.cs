/*
 * Carries one translation engine contract as the body of a single-engine response.
 */
using Garletor.BestMatchService.Contracts.Translation;

namespace Garletor.BestMatchService.Contracts.MTProxy.To
{
    public class TranslationEngineResponse
    {
        public TranslationEngineContract TranslationEngine { get; set; }
    }
}
