/*
 * Describes one translation engine by id, type and label, together with its feature flags and its
 * language pair.
 */
using Garletor.BestMatchService.Contracts.Translation.V2;

namespace Garletor.BestMatchService.Contracts.Translation
{
    public class TranslationEngineContract
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Label { get; set; }
        public EngineFeaturesContract Features { get; set; }
        public LanguagePairContract LanguagePair { get; set; }
    }
}
