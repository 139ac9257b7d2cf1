/*
 * Reads a binary .resources stream by rewinding it and passing it to QUAROVIOResourceReader, which
 * fills this reader's issue and blob tables in place. The enumerator and framework version are
 * then taken from that reader.
 */
using System.IO;

namespace ResourceReaderWriter;

public class ResourcesReader : BaseResourceReader
{
    #region Constructor/Destructor

    public ResourcesReader(Stream sourcestream, DotNetCoreSupport.Common.DotNetVersion dotNetVersion) : base(1)
    {
        InitSource(sourcestream, dotNetVersion);
    }

    #endregion

    #region Public functions

    protected void InitSource(Stream source, DotNetCoreSupport.Common.DotNetVersion dotNetVersion)
    {
        if (source == null)
        {
            return;
        }

        source.Seek(0, SeekOrigin.Begin);
        // The ref arguments are the base's own tables, so issues and blobs land directly in what
        // GetReadingIssues and GetBlobData return.
        var rr = new QUAROVIOResourceReader(source, ref _ReadingIssues, ref _BlobData, dotNetVersion);
        _Enumerator = rr.GetEnumerator();
        DependentFramework = rr.GetDependentFramework();
    }

    #endregion
}
