/*
 * Indexes of target path rules this parser offers the host.
 */
namespace DnMetroXliffParser
{
    static class TargetPathRule
    {
        public const int TargetSameFolder = 0;
    }
}
