/*
 * Holds one translation-memory match: source and target text, match rate and field values.
 */
using Garletor.LanguagePlatform.TranslationMemory;

namespace DrameLio.Data
{
    public class TMCandidate : DrameLio.Contracts.ITMCandidate
    {
        public string SourceString { get; set; }
        public string TargetString { get; set; }
        public int MatchRate { get; set; }
        public FieldValues FieldValues { get; set; }
        public TMCandidate() { }
    }
}
