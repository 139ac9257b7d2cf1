/*
 * Represents a resource detected as Delphi .NET data. It carries only its name and takes part in
 * visitor dispatch through Accept. Satellite updates are ignored, and parsing, translation and
 * target generation do nothing but return 0.
 */
using System.Resources;
using DnDotNet.ProblemReport;

namespace DnDotNet.Parser.Resources
{
	public class DelphiResource : IResource
	{

		public string Name { get; private set; }

		public DelphiResource(string name)
		{
            Name = name;
		}

		public long Parse()
		{
			return 0;
		}

		public void UpdateResourceData(IResource satellite)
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

		public bool GenerateReport(ReportStreamWriter stream)
		{
			return false;
		}

		public long GenerateTarget(string sourcefile, string targetfile)
		{
			return 0;
		}

		public void Accept(IVisitor visitor)
		{
			visitor.VisitDelphiResource(this);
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
