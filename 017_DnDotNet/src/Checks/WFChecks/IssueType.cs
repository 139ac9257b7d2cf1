/*
 * Enum of four issue kinds, implicitly numbered 0 through 3.
 */
namespace DnDotNet.Checks.WFChecks
{
    public enum IssueType
    {
        TextFitsSize,
        OutsideParent,
        Mnemonic,
        Overlapped
    }
}
