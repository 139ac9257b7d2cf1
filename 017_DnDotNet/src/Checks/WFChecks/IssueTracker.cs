/*
 * Records check issues, keeping at most one issue per IssueType in insertion order; the extended
 * issue also carries the names of the controls it refers to.
 */
using System;
using System.Collections.Generic;

namespace DnDotNet.Checks.WFChecks
{
    class CheckIssue
    {
        public CheckIssue(IssueType type)
        {
            this.Type = type;
        }

        public IssueType Type { get; private set; }
    }

    class CheckIssueExt : CheckIssue
    {
        public CheckIssueExt(IssueType type)
            : base(type)
        {
            RefCtrlNames = new List<string>();
        }

        public List<string> RefCtrlNames { get; private set; }

        /// <summary>
        /// Removes only the first entry equal to name; no match leaves the list unchanged.
        /// </summary>
        public void RemoveCtrlName(string name)
        {
            int nIndex = this.RefCtrlNames.FindIndex(delegate(string ctrlName) { return ctrlName == name; });
            if (nIndex >= 0)
            {
                this.RefCtrlNames.RemoveAt(nIndex);
            }
        }
    }

    class CheckIssues
    {
        private List<CheckIssue> _issueList;

        public CheckIssues()
        {
            this._issueList = new List<CheckIssue>();
        }

        public int Count { get { return this._issueList.Count; } }

        /// <summary>
        /// A null issue throws; an issue whose Type is already present is silently ignored, so the
        /// first one added for a type is kept.
        /// </summary>
        public void AddIssue(CheckIssue issue)
        {
            if (issue == null)
            {
                throw new ArgumentNullException("Issue is null");
            }
            bool exist = this._issueList.Exists(delegate (CheckIssue i) { return (i.Type == issue.Type); });
            if (!exist)
            {
                this._issueList.Add(issue);
            }
        }

        /// <summary>
        /// Out-of-range indexes return null here, whereas RemoveAt passes the index straight to the
        /// list, which throws for them.
        /// </summary>
        public CheckIssue GetIssue(int inx)
        {
            if (inx >= 0 && inx < this._issueList.Count)
            {
                return this._issueList[inx];
            }
            return null;
        }

        public CheckIssue GetIssue(IssueType type)
        {
            // Yields null when no issue has that type.
            return this._issueList.Find(delegate (CheckIssue issue)
            {
                return (issue.Type == type);
            }
            );
        }

        public void RemoveIssue(CheckIssue issue)
        {
            if (issue != null)
            {
                this._issueList.Remove(issue);
            }
        }

        public void RemoveAt(int inx)
        {
            this._issueList.RemoveAt(inx);
        }
    }
}
