/*
 * Holds an issue type that is fixed at construction and read-only afterwards.
 */
namespace DotNetCoreSupport.Common.Editor
{
    public class CheckIssue : ICheckIssue
    {
        public EIssueType Type { get; private set; }

        public CheckIssue(EIssueType type)
        {
            Type = type;
        }
    }
}
