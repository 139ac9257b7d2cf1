using System;

namespace DnDotNet.Parser.Resources
{
	/// <summary>
	/// An embedded resource of an assembly whose reading failed: kept in the assembly's list for the
	/// report, contributes no strings and is not written to the target.
	/// </summary>
	public class WFFailedFormResource : IResource
	{
		public string Name { get; private set; }
		public string Error { get; private set; }

		public WFFailedFormResource(string name, string error)
		{
			Name = name;
			Error = error;
		}

		public long Parse() { return -1; }
		public void UpdateResourceData(IResource satellite) { }
		public bool IsValidResource() { return false; }
		public bool ResourceContainsStrings() { return false; }
		public long ListContent() { return 0; }
		public long ToFromPassolo() { return 0; }
		public long Reduce() { return 0; }
		public long GenerateTarget(string sourcefile, string targetfile) { return 0; }

		public bool GenerateReport(DnDotNet.ReportStreamWriter stream)
		{
			stream.WriteLine(Name + ": " + Error);
			return true;
		}

		public void Accept(IVisitor visitor) { visitor.VisitWFFailedFormResource(this); }
		public bool IsModified() { return false; }
		public string GetResourceId() { return Name; }
	}
}
