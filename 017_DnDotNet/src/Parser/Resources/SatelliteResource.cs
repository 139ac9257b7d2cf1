/*
 * Holds a satellite resource's reader and name behind IResource. Every other member returns a
 * fixed value: numeric operations return 0, validity and report generation return false, it always
 * reports strings and modification, the id is null, and Accept does not call the visitor.
 */
using DnDotNet.ProblemReport;	// ReportStreamWriter

namespace DnDotNet.Parser.Resources
{
  public class SatelliteResource : IResource
  {
    public string Name { get; private set; }
    /// <summary>
    /// Unlike Name, the reader can be replaced after construction.
    /// </summary>
    public ResourceReaderWriter.BaseResourceReader ResReader { get; set; }

    public SatelliteResource( ResourceReaderWriter.BaseResourceReader resreader, string name )
    {
      Name = name;
      ResReader = resreader;
    }

    public long Parse()
    {
      return 0;
    }

    public void UpdateResourceData( IResource satellite )
    {
    }

    public bool ResourceContainsStrings()
    {
      return true;
    }

    public bool IsValidResource()
    {
      return false;
    }

    public long ListContent()
    {
      return 0;
    }

    public long ToFromPassolo()
    {
      return 0;
    }

    public long Reduce()
    {
      return 0;
    }

    public bool GenerateReport( ReportStreamWriter stream )
    {
      return false;
    }

    public long GenerateTarget( string sourcefile, string targetfile )
    {
      return 0;
    }

    public void Accept( IVisitor visitor )
    {
    }

    public bool IsModified()
    {
      return true;
    }

    public string GetResourceId()
    {
      return null;
    }
  }
}
