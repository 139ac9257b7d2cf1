/*
 * Keeps an ordered list of issues with at most one issue per issue type, so adding an issue whose
 * type is already present is ignored and the first one added stays. Issues can be fetched by
 * position, where an out-of-range index gives null, or by type.
 */
namespace DotNetCoreSupport.Common.Editor
{
    public class CheckIssues : ICheckIssues
    {
        private List<ICheckIssue> IssueList;

        public CheckIssues()
        {
            IssueList = new List<ICheckIssue>();
        }

        public int Count
        {
            get
            {
                return this.IssueList.Count;
            }
        }

        public void AddIssue(ICheckIssue issue)
        {
            if (issue == null)
            {
                // A null issue is rejected before the duplicate check, which would otherwise read
                // its Type.
                throw new System.ArgumentNullException("Issue is null");
            }

            if (!IssueList.Exists((ICheckIssue i) => {
                return i.Type == issue.Type;
           }))
            {
                IssueList.Add(issue);
            }
        }

        public ICheckIssue? GetIssue(int inx)
        {
            return ((inx >= 0) && (inx < IssueList.Count)) ? IssueList[inx] : null;
        }

        public ICheckIssue? GetIssue(EIssueType type)
        {
            return IssueList.Find((ICheckIssue issue) => {
                return issue.Type == type;
            });
        }

        public void RemoveIssue(CheckIssue issue)
        {
            if (issue != null)
            {
                // List.Remove compares with Equals, and CheckIssue does not override it here, so
                // only that same instance is removed.
                IssueList.Remove(issue);
            }
        }

        public void RemoveAt(int inx)
        {
            // Unlike GetIssue(int), an out-of-range index here throws from the list.
            IssueList.RemoveAt(inx);
        }
    }
}
