/*
 * Models the whole translation settings tree: top-level analysis, terminology and translation
 * sections, plus a mask, a favour string and an output format. The translation section nests a
 * hard filter, penalties, context, sorting and auto-localization settings. Subsegment settings
 * reuse the translation class by inheritance, so each subsegment object also carries every
 * translation property, including its own SubsegmentSettings. All members are plain settable
 * properties with no logic.
 */
using System.Collections.Generic;

namespace Garletor.BestMatchService.Contracts.Translation.V2
{
    public class TranslationSettingsContract
    {
        public TranslationSettingsAnalysisContract Analysis { get; set; }
        public string Favour { get; set; }
        /// <summary>
        /// Mask is a bool array; this class fixes neither its length nor what each position means.
        /// </summary>
        public bool[] Mask { get; set; }
        public TranslationSettingsTerminologyContract Terminology { get; set; }
        public TranslationSettingsTranslationContract Translation { get; set; }
        public string OutputFormat { get; set; }
    }

    public class TranslationSettingsTerminologyContract
    {
        public int MinScore { get; set; }
        public bool AllowOverlappingTerms { get; set; }
        public int TermsRepetitionThreshold { get; set; }
        public bool IncludeTermsWithoutTranslation { get; set; }
        public LookupType LookupType { get; set; }
        public int MinimumShouldMatch { get; set; }
        public int Slop { get; set; }
        public bool RecognizeTwoLetterTerms { get; set; }
        public int SearchDepth { get; set; }
        public int SearchOrder { get; set; }
        /// <summary>
        /// Other is typed object, so it accepts any JSON shape.
        /// </summary>
        public object Other { get; set; }
    }

    /// <summary>
    /// Previous and Following reuse the same content contract that a translation request uses for
    /// its content.
    /// </summary>
    public class TranslationSettingsTranslationContextContract
    {
        public TranslationContentContract Previous { get; set; }
        public TranslationContentContract Following { get; set; }
    }

    public class TranslationSettingsTranslationContract
    {
        public FilterExpressionContract HardFilter { get; set; }
        /// <summary>
        /// MaxResults and MinScore are ints and stay 0 when unset.
        /// </summary>
        public int MaxResults { get; set; }
        public int MinScore { get; set; }
        public IList<PenaltyContract> Penalties { get; set; }
        public TranslationSettingsTranslationContextContract Context { get; set; }
        public TranslationSettingsTranslationSubsegmentSettingsContract SubsegmentSettings { get; set; }
        public bool IsSubsegment { get; set; }
        public string TmResponseType { get; set; }
        public bool IncludeTokens { get; set; }
        public bool IncludeAlignmentData { get; set; }
        public string SearchMode { get; set; }
        public SortingSpecification SortSpecification { get; set; }
        public AutoLocalizationSettingsContract AutoLocalizationSettings { get; set; }
        public bool AdvancedTokenizationLegacyScoring { get; set; }
        public string TrackChangesHandling { get; set; }
        public bool CheckMatchingSublanguages { get; set; }
        public bool ComputeTranslationErrorRate { get; set; }
        public bool ComputeTrustScore { get; set; }
    }

    /// <summary>
    /// Inherits every translation setting, so a subsegment settings object can itself nest
    /// SubsegmentSettings and Context; its own token thresholds are held as strings, not numbers.
    /// </summary>
    public class TranslationSettingsTranslationSubsegmentSettingsContract : TranslationSettingsTranslationContract
    {
        public string MinBaselineMatchTokens { get; set; }
        public string MinBaselineMatchSignificantTokens { get; set; }
        public string MinFullMatchTokens { get; set; }
        public string MinFullMatchSignificantTokens { get; set; }
        public string[] SubsegmentMatchTypes { get; set; }
        public string Condition { get; set; }
    }
}
