/*
 * Turns a translation-engine contract from the service into a display-ready engine. The
 * constructor maps the contract's type string to an EngineType and copies its three feature flags.
 * It then builds a label and tooltip and wraps the contract's language pair. Label and tooltip
 * building read the Type property, so Type must be assigned before them. When a language-codes
 * mapping cache is passed, the language pair is built through it; otherwise from the contract
 * alone.
 */
using Garletor.BestMatchService.Common.Caches;
using Garletor.BestMatchService.Contracts.Translation;
using Garletor.BestMatchService.Contracts.TranslationService;

using WelroVex.LC.Base;

namespace Garletor.BestMatchService.Common.Domain
{
    public class TranslationEngine
    {
        public string Id { get; set; }
        public EngineType Type { get; set; }
        public string Label { get; set; }
        public string LabelToolTip { get; set; }
        public TranslationEngineFeatures Features { get; set; }
        public LanguagePair LanguagePair { get; set; }

        public TranslationEngine(TranslationEngineContract engineContract,
            LanguageCodesMappingCache languageCodesMappingCache = null)
        {
            Id = engineContract.Id;
            // Set first because GetEngineLabel and BuildTooltip branch on Type; moving it below
            // them would make both see the default value.
            Type = GetEngineType(engineContract.Type);
            Features = new TranslationEngineFeatures()
            {
                SelfTrained = engineContract.Features.SelfTrained,
                TrustSCoreEnabled = engineContract.Features.TrustSCoreEnabled,
                UpdateEnabled = engineContract.Features.UpdateEnabled,
            };

            Label = GetEngineLabel(engineContract);
            LabelToolTip = BuildTooltip(engineContract);

            this.LanguagePair = languageCodesMappingCache == null ? new LanguagePair(engineContract.LanguagePair) : new LanguagePair(engineContract.LanguagePair, languageCodesMappingCache);
        }

        private string GetEngineLabel(TranslationEngineContract engineContract)
        {
            // A null contract label falls back to the baseline label. Only neural engines get the
            // neural machine translation label appended, so "Legal" becomes "Legal - " followed by
            // that label.
            string engineLabel = engineContract.Label ?? StringResources.BaselineEngineLabel;

            if (Type == EngineType.Neural)
            {
                engineLabel += " - " + StringResources.NeuralMachineTranslationLabel;
            }

            return engineLabel;
        }

        private string BuildTooltip(TranslationEngineContract engineContract)
        {
            var engineLabel = engineContract.Label ?? StringResources.BaselineEngineLabel;

            // Prefixes the engine label with the resource name of its type. Unknown, or any value
            // without a case, gets the plain label with no prefix.
            switch (Type)
            {
                case EngineType.Baseline:
                    return StringResources.BaselineEngineLabel + " - " + engineLabel;

                case EngineType.Custom:
                    return StringResources.CustomEngineLabel + " - " + engineLabel;

                case EngineType.Vertical:
                    return StringResources.VerticalEngineLabel + " - " + engineLabel;

                case EngineType.Adaptive:
                    return StringResources.AdaptiveEngineLabel + " - " + engineLabel;

                case EngineType.Neural:
                    return StringResources.NeuralEngineLabel + " - " + engineLabel;

                default:
                    return engineLabel;
            }
        }

        private EngineType GetEngineType(string engineType)
        {
            // Matching ignores case, so "Neural" and "NEURAL" both give Neural; any unlisted
            // string gives Unknown. The type string must not be null.
            switch (engineType.ToLowerInvariant())
            {
                case "baseline": return EngineType.Baseline;
                case "custom": return EngineType.Custom;
                case "vertical": return EngineType.Vertical;
                case "adaptive": return EngineType.Adaptive;
                case "neural": return EngineType.Neural;
                default: return EngineType.Unknown;
            }
        }
    }

    /// <summary>
    /// Plain flag holder, filled from the contract's features in the TranslationEngine constructor.
    /// </summary>
    public class TranslationEngineFeatures
    {
        public bool UpdateEnabled { get; set; }
        public bool SelfTrained { get; set; }
        public bool TrustSCoreEnabled { get; set; }
    }
}
