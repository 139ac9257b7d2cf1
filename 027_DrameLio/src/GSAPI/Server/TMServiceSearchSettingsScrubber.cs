/*
 * Converts the penalties of search settings into RestPenalty records carrying the malus and the
 * penalty type's name, dropping types in a fixed exclusion list and, unless both flags are true,
 * the cross-language character width penalty.
 */
using Garletor.LanguagePlatform.TranslationMemory;
using Garletor.TmService.Sdk.Model.Search.Settings;
using System.Collections.Generic;
using System.Linq;

namespace DrameLio.GSAPI.Server
{
    public static class TMServiceSearchSettingsScrubber
    {
        /// <summary>
        /// Types listed here are never returned, whatever the flags.
        /// </summary>
        private static readonly List<PenaltyType> tuPenaltiesToRemove = new List<PenaltyType>
        {
            PenaltyType.DifferentFileName, PenaltyType.DifferentTag2, PenaltyType.DifferentLastModified2, PenaltyType.BuiltinIgnoreCasePenalty,
            PenaltyType.BuiltinLastTuSequenceId, PenaltyType.BuiltinTU2, PenaltyType.BuiltinTUText
        };

        public static List<RestPenalty> ScrubPenalties(SearchSettings coreSettings, bool isAsianLanguage, bool supportsCharacterWidthPenalty)
        {
            // Null penalties give an empty list, not null.
            if (coreSettings.Penalties == null)
            {
                return new List<RestPenalty>();
            }

            var restSettings = coreSettings.Penalties
                .Where(p => p.CanApplyPenalty(isAsianLanguage, supportsCharacterWidthPenalty) 
                            && !tuPenaltiesToRemove.Contains(p.PenaltyType))
                .Select(p => new RestPenalty { Malus = p.Malus, PenaltyType = p.PenaltyType.ToString() })
                .ToList();

            return restSettings;
        }

        /// <summary>
        /// Example: Asian language true but width support false returns false for
        /// CrossLanguageCharacterWidthMismatch; any other type returns true.
        /// </summary>
        private static bool CanApplyPenalty(this Penalty penalty, bool isAsianLanguage, bool supportsCharacterWidthPenalty)
        {
            var characterWidth = isAsianLanguage && supportsCharacterWidthPenalty;

            return penalty.PenaltyType != PenaltyType.CrossLanguageCharacterWidthMismatch || characterWidth;
        }
    }
}
