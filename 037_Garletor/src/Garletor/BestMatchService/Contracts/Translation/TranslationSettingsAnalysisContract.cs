/*
 * Holds analysis settings: a unit, a type and whether the analysis is computed.
 */
namespace Garletor.BestMatchService.Contracts.Translation
{
    public class TranslationSettingsAnalysisContract
    {
        public string Unit { get; set; }
        public string Type { get; set; }
        public bool Compute { get; set; }
    }
}
