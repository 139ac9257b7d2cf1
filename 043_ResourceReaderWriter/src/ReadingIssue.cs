/*
 * Pairs an issue kind with its text; readers store one per resource key.
 */
namespace ResourceReaderWriter
{
    public class ReadingIssue
    {
        public ReadingIssueType IssueType;
        public string IssueText;

        public ReadingIssue(ReadingIssueType issuetype, string issuetext)
        {
            IssueType = issuetype;
            IssueText = issuetext;
        }
    }
}
