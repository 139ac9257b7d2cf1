/*
 * Carries a list of translation engine contracts under Items, which stays null when the JSON omits
 * it.
 */
using System.Collections.Generic;
using Garletor.BestMatchService.Contracts.Translation;

namespace Garletor.BestMatchService.Contracts.MTProxy.To
{
    public class TranslationEnginesResponse
    {
        public IList<TranslationEngineContract> Items { get; set; }
    }
}
