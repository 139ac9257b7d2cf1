/*
 * Entry point for an HTML Help project: it checks the target location and builds one
 * HHPFileParser, and in statistics mode only registers the project resource. In the translate
 * modes it parses the project file, then every table of contents and index, marking each as parsed
 * so the later file pass skips it. After that come the listed files, then files referenced from
 * the parsed HTML pages, and finally the configured additional files.
 */
using System;
using System.IO;

using Pass.AddIn.Core;
using HtmlHelpProject;

namespace BriteTia.Help
{
	class HHPParser
	{
		private enum Sections
		{
			None,
			Options,
			Windows,
			Files
		}

		/// <summary>
		/// Static, so each construction replaces the value seen by every instance.
		/// </summary>
		internal static CPAIApplicationTools _appTools;
		public HHPParser(CPAIApplicationTools appTools)
		{
			_appTools = appTools;
		}

		public long Parse(ProjectFile project, enmParsingTypes action, CPAICustomFile customFile, string targetFile)
		{
			string sourceFile = project.FileName;

			if (action == enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged)
			{
				// A missing target falls back to the custom file's target name; if that is empty
				// too, 1 is returned.
				if (targetFile == null)
					targetFile = customFile.GetProperty(CustFileProperty.TARGETNAME, PropSelectionType.NewText) as string;
				if (string.IsNullOrEmpty(targetFile))
					return 1;
				// never overwrite the original files
				string sourceDir = Path.GetDirectoryName(Path.GetFullPath(sourceFile));
				string targetDir = Path.GetDirectoryName(Path.GetFullPath(targetFile));
				// The comparison is ordinal and ignores case, so folders that differ only in
				// case are taken as the same.
				if (string.Compare(sourceDir, targetDir, StringComparison.OrdinalIgnoreCase) == 0)
					return -2147221201;
			}

			HHPFileParser parser = new HHPFileParser(customFile, action, sourceFile, targetFile);
			if (action == enmParsingTypes.enCalcStatistics)
			{
				customFile.HandleResource("Data", Path.GetFileName(project.FileName));
				return 0;
			}
			if (action == enmParsingTypes.enParseAndTranslate || action == enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged
				|| action == enmParsingTypes.enParseAndTranslateAndUpdateAll)
			{
				HHPPathHelper pathhelper = new HHPPathHelper(sourceFile, targetFile);
				parser.ParseProjectFile(project, targetFile);
				// Table of contents and index files are marked parsed here, before ParseFile meets
				// them in the file list.
				foreach (string filename in project._HHCFileNames)
				{
					HHCParser tocparser = new HHCParser();
					tocparser.Parse(parser, pathhelper, filename, action, customFile);
					parser.MarkAsParsed(filename);
				}
				foreach (string filename in project._HHKFileNames)
				{
					HHKParser indexparser = new HHKParser();
					indexparser.Parse(parser, pathhelper, filename, action, customFile);
					parser.MarkAsParsed(filename);
				}
				foreach (string filename in project._FilesNames)
				{
					parser.ParseFile(filename);
					// Abort is checked only between listed files; the referenced and additional
					// passes are not interrupted.
					if (customFile.IsAborted())
						return -2147221398;
				}
				// Must follow the listed files, since parsing the HTML pages collects the
				// references this pass works through.
				parser.ParseReferencedFiles();
				parser.ParseAdditionalFiles();
			}

			return 0;
		}

		/// <summary>
		/// Reads the project from its path and runs the main overload.
		/// </summary>
		public long Parse(string filename, enmParsingTypes action, CPAICustomFile customFile, string targetFile)
		{
			ProjectFile project = new ProjectFile();
			project.ReadFromFile(filename);
			return Parse(project, action, customFile, targetFile);
		}

		private Sections GetSection(string data)
		{
			// Brackets and case are dropped: "[FILES]" gives Files, and anything unrecognised
			// gives None.
			data = data.Trim(new char[] { '[', ']' }).ToLower();
			switch (data)
			{
				case "options":
					return Sections.Options;
				case "windows":
					return Sections.Windows;
				case "files":
					return Sections.Files;
			}
			return Sections.None;
		}
	}
}
