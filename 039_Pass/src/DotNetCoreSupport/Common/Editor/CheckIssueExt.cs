/*
 * Extends an issue with an ordered list of referenced control names. An index at or past the end
 * gives null instead of throwing. Removal drops only the first entry that matches exactly, with
 * case counting.
 */
namespace DotNetCoreSupport.Common.Editor
{
    public class CheckIssueExt : CheckIssue, ICheckIssueExt
    {
        public CheckIssueExt(EIssueType type) : base(type)
        {
            RefCtrlNames = new List<string>();
        }

        public List<string> RefCtrlNames { get; private set; }

        public string? GetCtrlName(int index)
        {
            if (index >= this.RefCtrlNames.Count)
            {
                return null;
            }
            return this.RefCtrlNames[index];
        }

        public void RemoveCtrlName(string name)
        {
            int inx = RefCtrlNames.FindIndex((string ctrlName) => {
                return ctrlName == name;
                });
            if (inx >= 0)
            {
                RefCtrlNames.RemoveAt(inx);
            }
        }
    }
}
