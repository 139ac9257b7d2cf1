using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using DnDotNet.Parser.Resources;
using Pass.AddIn.Core;
using Pass.Silverlight;

namespace DnDotNet.Parser.Resources
{
	/// <summary>Represents a xaml resource file</summary>
	public class XamlResourceContainer : IResource
	{
		/// <summary>Returns the name of the resource file</summary>
		public string FileName { get; private set; }

		/// <summary>Returns the name of the resource</summary>
		public string Name => SilverlightAddIn.Instance.Name;

		/// <summary>Returns the full name of the resource</summary>
		public string FullName => SilverlightAddIn.Instance.FullName;

		/// <summary>
		/// Kept from the constructor but never read by the methods shown.
		/// </summary>
		private int _langID;

		/// <summary>Constructor</summary>
		public XamlResourceContainer(string fileName, int langid)
		{
			FileName = fileName;
			_langID = langid;
		}

		/// <summary>Parse the resources</summary>
		public long Parse()
		{
			var data = ReflectionHelper.GlobalParseData.Singleton();
			// Only import and update parse here; every other action returns 0 without touching the
			// file.
			if (data.Action != enmParsingTypes.IMPORT && data.Action != enmParsingTypes.UPDATE)
			{
				return 0;
			}

			// The action value is handed to the add-in as its integer code, so the enum values
			// must match the codes ParseFile expects.
			SilverlightAddIn.Instance.ParseFile(FileName, (int)data.Action, data.CustomFile, data.AppTools, null);
			return 0;
		}

		/// <summary>For merging two resources</summary>
		public void UpdateResourceData(DnDotNet.Parser.Resources.IResource satellite)
		{
		}

		/// <summary>Does the resource contain relevant strings</summary>
		public bool ResourceContainsStrings()
		{
			// Always true, so the container is never skipped as holding no strings.
			return true;
		}

		/// <summary>Is the container readable</summary>
		public bool IsValidResource()
		{
			return true;
		}

		/// <summary>List the resources content</summary>
		public long ListContent()
		{
			SilverlightAddIn instance = SilverlightAddIn.Instance;

			DnDotNet.ReflectionHelper.GlobalParseData g = DnDotNet.ReflectionHelper.GlobalParseData.Singleton();
			// Listing passes the fixed code 1 instead of the current action, so the listing does
			// not depend on which action is set.
			instance.ParseFile(FileName, 1, g.CustomFile, g.AppTools, null);

			return 0;
		}

		public long ToFromPassolo()
		{
			return 0;
		}

		/// <summary>Reduce the content of the resource</summary>
		public long Reduce()
		{
			return 0;
		}

		public long GenerateTarget(string sourcefile, string targetfile)
		{
			SilverlightAddIn instance = SilverlightAddIn.Instance;
			DnDotNet.ReflectionHelper.GlobalParseData g = DnDotNet.ReflectionHelper.GlobalParseData.Singleton();
			// Silverlight assemblies are written back in place, so a null target is passed; other
			// assemblies get the translated output in targetfile, and sourcefile is never used.
			if (ReflectionHelper.GlobalParseData.Singleton().IsSilverLightAssembly)
			{
				// We paste the localization directly into the original assembly
				instance.ParseFile(FileName, 3, g.CustomFile, g.AppTools, null);
			}
			else
			{
				instance.ParseFile(FileName, 3, g.CustomFile, g.AppTools, targetfile);
			}

			return 0;
		}

		/// <summary>
		/// Generate a report
		/// </summary>
		/// <param name="stream">The stream to write the report to</param>
		/// <returns>returns true if there would be an exception</returns>
		public bool GenerateReport(DnDotNet.ReportStreamWriter stream)
		{
			return false;
		}

		/// <summary> std stuff</summary>
		public void Accept(IVisitor visitor)
		{
			// Double dispatch: visitors pick their handling through this call.
			visitor.VisitXamlResourceContainer(this);
		}

		/// <summary>Has the resource any changes that should be saved</summary>
		public bool IsModified()
		{
			// Always reports a change, so callers that save on modification always write this
			// resource.
			return true;
		}

		/// <summary>
		/// return the id of the project
		/// </summary>
		public string GetResourceId()
		{
			return null;
		}
	}
}
