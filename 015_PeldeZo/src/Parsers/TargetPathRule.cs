/*
 * Indices of the target path rules that ParserComponent.GetTargetPathRule offers.
 */
namespace PeldeZo.Parsers
{
    public static class TargetPathRule
    {
        public const int Json = 0;
        public const int ResJson = 1;
        public const int Arb = 2;
    }
}
