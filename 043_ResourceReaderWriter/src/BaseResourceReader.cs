/*
 * Holds the state shared by the resource readers: a derived reader fills the enumerator, the
 * per-key issue table and the blob table while it is being built, and callers then read them
 * through these getters. InitData creates empty tables, and the int constructor argument is not
 * used.
 */
using System.Collections;
using DnDotNet.ReflectionHelper;
using DotNetCoreSupport.Common;

namespace ResourceReaderWriter;

public class BaseResourceReader : IBaseResourceReader
{
    protected IDictionaryEnumerator _Enumerator;
    protected Hashtable _ReadingIssues;
    protected Hashtable _BlobData;
    protected DotNetVersion DependentFramework;

    public virtual bool IsResX => false;

    #region IFrameworkResourceReader Members

    public BaseResourceReader(int sourcestream)
    {
        InitData();
    }

    protected virtual void InitData()
    {
        _Enumerator = null;
        _ReadingIssues = new Hashtable();
        _BlobData = new Hashtable();
    }

    /// <summary>
    /// Only Comment issues count. The table keeps one issue per key, so a key holding a
    /// missing-type or font issue yields null.
    /// </summary>
    public string GetComment(string id)
    {
        if (_ReadingIssues == null)
        {
            return null;
        }

        if (!_ReadingIssues.ContainsKey(id))
        {
            return null;
        }

        var issue = _ReadingIssues[id] as ReadingIssue;

        if (issue.IssueType != ReadingIssueType.Comment)
        {
            return null;
        }

        return issue.IssueText;
    }

    public virtual IDictionaryEnumerator GetResourceEnumerator()
    {
        _Enumerator.Reset();
        return _Enumerator;
    }

    public Hashtable GetReadingIssues()
    {
        return _ReadingIssues;
    }

    public Hashtable GetBlobData()
    {
        return _BlobData;
    }

    public DotNetVersion GetDependentFramework()
    {
        return DependentFramework;
    }

    #endregion
}
