/*
 * Holds the per-project state for parsing an HTML Help project and hands each file to the right
 * handler. A case-insensitive dictionary of relative paths records which files are parsed (1) or
 * only known from references (0). ParseFile tokenizes HTML pages through the HTML parser and adds
 * their in-project references with 0; ParseReferencedFiles then parses those, and
 * ParseAdditionalFiles handles files matched by configured patterns. Other files are skipped,
 * embedded, copied or sent to word-list parsers according to their file handling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

using Pass.AddIn.Core;
using HtmlHelpProject;
using Pass.HtmlEditor;
using PassLib;

namespace BriteTia.Help
{
	public class HHPFileParser
	{
		/// <summary>
		/// Keys compare case-insensitively, so "Page.htm" and "page.HTM" share one entry.
		/// </summary>
		private Dictionary<string, int> _Files;   // relpath, 0 = not yet parsed / 1 = already parsed

		#region subparser
		public CPAICustomFile CustomFile { get; private set; }
		public Encoding SourceEncoding { get; private set; }
		public Encoding TargetEncoding { get; private set; }
		public HHPPathHelper PathHelper { get; private set; }
		public SourceOptions Options { get; private set; }
		public enmParsingTypes Action { get; private set; }
		public string SourceDir { get; private set; }
		#endregion

		public HHPFileParser(CPAICustomFile customfile, enmParsingTypes action, string hhpPath, string targetfile)
		{
			CustomFile = customfile;
			Action = action;
			// The source encoding is read in every mode except enGetStatistics; the target
			// encoding only in the update-only-changed mode, so it stays null otherwise.
			if (action != enmParsingTypes.enGetStatistics)
			{
				int encodingSource = (int)customfile.GetProperty(CustFileProperty.SRCENCODING, PropSelectionType.OldText);
				SourceEncoding = Encoding.GetEncoding(encodingSource);
			}
			if (Action == enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged)
			{
				int encodingTarget = (int)customfile.GetProperty(CustFileProperty.TARGETENCODING, PropSelectionType.NewText);
				TargetEncoding = Encoding.GetEncoding(encodingTarget);
			}
			SourceDir = Path.GetDirectoryName(hhpPath);
			_Files = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
			PathHelper = new HHPPathHelper(hhpPath, targetfile);
			Options = new SourceOptions(customfile);
			// A default is supplied so later GetFileHandling calls always have an object to ask.
			if (Options.FileHandling == null)
				Options.FileHandling = new FileHandlingOptions();
		}

		public void MarkAsParsed(string relpath)
		{
			_Files[relpath] = 1;
		}

		internal void ParseProjectFile(ProjectFile project, string targetfile)
		{
			CPAIResource hhpResource = CustomFile.HandleResource("Data", Path.GetFileName(project.FileName));
			// The project file is marked parsed so ParseFile skips it if it is listed.
			MarkAsParsed(Path.GetFileName(project.FileName));

			// Without a resource, the update-only-changed mode copies the project file unchanged
			// to the target.
			if (hhpResource == null)
			{
				if (Action == enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(targetfile));
					File.Copy(project.FileName, targetfile, true);
				}
				return;
			}

			CPAIToken token;
			// Options.Title
			if (!string.IsNullOrEmpty(project.Title))
			{
				// Tokens here are identified by their name property, and each is handled right
				// after it is filled. In the update-only-changed mode the returned text is written
				// back into the project before TranslateProjectFile writes the target.
				token = hhpResource.GetToken(0, false);
				token.SetProperty(enmTokenProperties.name, "Options.Title");
				token.SetProperty(enmTokenProperties.text, project.Title);
				hhpResource.HandleToken();
				if (Action == enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged)
					project.Title = (string)token.GetProperty(enmTokenProperties.text);
			}

			foreach (WindowEntry windowEntry in project._WindowEntries)
			{
				// A window of type main gives names such as Window.main.Caption and
				// Window.main.Jump1.
				string prefix = string.Format("Window.{0}.", windowEntry.WindowType);
				// Window.caption
				token = hhpResource.GetToken(0, false);
				token.SetProperty(enmTokenProperties.name, prefix + "Caption");
				token.SetProperty(enmTokenProperties.text, windowEntry.Caption);
				hhpResource.HandleToken();
				if (Action == enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged)
					windowEntry.Caption = (string)token.GetProperty(enmTokenProperties.text);
				// Window.Jump1
				if (!string.IsNullOrEmpty(windowEntry.Jump1Caption))
				{
					token = hhpResource.GetToken(0, false);
					token.SetProperty(enmTokenProperties.name, prefix + "Jump1");
					token.SetProperty(enmTokenProperties.text, windowEntry.Jump1Caption);
					hhpResource.HandleToken();
					if (Action == enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged)
						windowEntry.Jump1Caption = (string)token.GetProperty(enmTokenProperties.text);
				}
				// Window.Jump2
				if (!string.IsNullOrEmpty(windowEntry.Jump2Caption))
				{
					token = hhpResource.GetToken(0, false);
					token.SetProperty(enmTokenProperties.name, prefix + "Jump2");
					token.SetProperty(enmTokenProperties.text, windowEntry.Jump2Caption);
					hhpResource.HandleToken();
					if (Action == enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged)
						windowEntry.Jump2Caption = (string)token.GetProperty(enmTokenProperties.text);
				}
			}

			if (Action == enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged)
			{
				project.TranslateProjectFile(project.FileName, targetfile, TargetEncoding);
			}
		}

		public void ParseFile(string relpath)
		{
			// Entries at 1 are skipped, which covers the table of contents, index and project
			// files marked earlier.
			if (_Files.ContainsKey(relpath) && _Files[relpath] != 0)	// already parsed, HHC/HHK excluded
				return;
			// Marked before parsing, so a page that refers to itself is not parsed again.
			_Files[relpath] = 1;
			// For "Help/Page.HTM" the extension becomes "htm".
			string extension = Path.GetExtension(relpath).TrimStart(new char[] { '.' }).ToLower();
			if (extension == "hhc" || extension == "hhp" || extension == "hhk")
				return;

			if (extension != "htm" && extension != "html")	// File is not HTML
			{
				ParseNonHTMLFile(relpath);
				return;
			}
			// File is HTML
			string sourcefile = PathHelper.GetSourceFilePath(relpath);
			if (!File.Exists(sourcefile))
			{
				CustomFile.Log(ATLogType.enUseWindow, string.Format("File '{0}' does not exist.", relpath));
				return;
			}

			// No resource means the page is not processed.
			CPAIResource resource = CustomFile.HandleResource("HTML", relpath, 0, 0);
			if (resource == null)
				return;
			// A fresh SourceOptions is read here, separate from the Options property.
			SourceOptions options = new SourceOptions(CustomFile);
			resource.SetProperty(enmResourceProperties.resCountOrder, 1);
			resource.SetProperty(enmResourceProperties.resTranslate, 1);
			resource.SetProperty("ResIgnoreComments", options.DeleteComments ? 1 : 0);
			resource.SetProperty(enmResourceProperties.resDtdMask, -13);

			// source html document is parsed by the html parser
			HtmlParser htmlparser = null;
			CPAIListInfo info = null;
			bool aborted = false;
			using (FileStream mstream = new FileStream(sourcefile, FileMode.Open, FileAccess.Read))
			{
				// The whole file is handed to the resource as HTMLPage, and the stream is rewound
				// so the HTML parser reads from the start.
				byte[] htmlPage = new byte[mstream.Length];
				mstream.Read(htmlPage, 0, (int)mstream.Length);
				mstream.Seek(0, SeekOrigin.Begin);
				resource.SetProperty("HTMLPage", htmlPage);
				try
				{
					info = CustomFile.GetListInfo(ref aborted);
					// The page is decoded with the list info's first code page, not with
					// SourceEncoding.
					htmlparser = new HtmlParser(mstream, Encoding.GetEncoding(info.CodePage1), options);
					foreach (string reffile in htmlparser.RefFiles)
					{
						// References holding a colon, such as URLs or drive paths, or any invalid
						// path character are skipped.
						if (reffile.Contains(":") || reffile.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
							continue;
						// normalize reference
						string refpath = Path.GetFullPath(
							Path.Combine(Path.GetDirectoryName(sourcefile), reffile));
						// only refs under the source dir are of interest
						if (refpath.StartsWith(SourceDir + Path.DirectorySeparatorChar))
						{
							// remove source dir from path
							refpath = refpath.Substring(SourceDir.Length + 1);
							// add the file, but not with "" as file name
							if (refpath != "" && !_Files.ContainsKey(refpath))
								_Files[refpath] = 0;
						}
					}
				}
				catch (Exception ex)
				{
					// The parser is disposed here before rethrowing, because the finally block
					// below is not reached on this path.
					if (htmlparser != null)
						htmlparser.Dispose();
					throw ex;
				}
			}
			try
			{
				string targetfile = null;
				// The target path is computed only in the update-only-changed mode and is null
				// otherwise.
				if (Action == enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged)
				{
					targetfile = PathHelper.GetTargetFilePath(relpath);
				}
				ResourceHandler handler = new ResourceHandler(htmlparser);
				handler.HandleData(resource, Action, info, targetfile, null);
			}
			finally
			{
				// Disposed whether or not the resource handler succeeds.
				if (htmlparser != null)
					htmlparser.Dispose();
			}
		}

		public void ParseNonHTMLFile(string relpath)
		{
			// The handling mode is looked up in the file options by relative path.
			FileHandling filehandling = Options.FileHandling.GetFileHandling(relpath);
			ParseNonHTMLFile(relpath, filehandling);
		}

		public void ParseNonHTMLFile(string relpath, FileHandling filehandling)
		{
			if (filehandling.Mode == FileHandlingMode.Skip)
				return;
			string sourcefile = PathHelper.GetSourceFilePath(relpath);
			if (!File.Exists(sourcefile))
			{
				CustomFile.Log(ATLogType.enUseWindow, string.Format("File '{0}' does not exist.", relpath));
				return;
			}

			// Word-list formats go to their own parsers. Any other file is stored as raw bytes in
			// an internal resource of the configured type and, in the update-only-changed mode,
			// written out to the target path.
			if (filehandling.Mode == FileHandlingMode.Embed)
			{
				string extension = Path.GetExtension(relpath);
				// Path.GetExtension returns null only for a null path, and an empty string when
				// there is no extension.
				if (extension != null)
					switch (extension.TrimStart(new char[] { '.' }).ToLower())
					{
						case "glo":
							ParseGLOFile(relpath);
							return;
						case "lng":
							ParseLNGFile(relpath);
							return;
						case "phr":
							ParsePHRFile(relpath);
							return;
						case "ign":
							ParseIGNFile(relpath);
							return;
						case "stp":
							ParseSTPFile(relpath);
							return;
					}
				byte[] fileData = File.ReadAllBytes(sourcefile);
				CPAIResData resdata = CustomFile.CreateResData(fileData, fileData.Length, true);
				CPAIResource resource = CustomFile.HandleInternalResourceG(filehandling.ResType.Name, relpath, resdata);
				if (resource != null)
					resource.SetProperty(enmResourceProperties.resTranslate, 1);

				if (Action == enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged)
				{
					string targetPath = PathHelper.GetTargetFilePath(relpath);
					if (targetPath != null)
					{
						string folder = Path.GetDirectoryName(targetPath);
						if (folder != null)
							Directory.CreateDirectory(folder);
						resdata.WriteToFile(ref targetPath);
					}
				}
			}
			else if (filehandling.Mode == FileHandlingMode.Copy || filehandling.Mode == FileHandlingMode.CopyNew)
			{
				// Copying happens only in the update-only-changed mode; CopyNew also leaves an
				// existing target alone.
				if (Action != enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged)
					return;
				// current directory == target directory?
				string targetPath = PathHelper.GetTargetFilePath(relpath);
				// Ordinal, case-sensitive comparison; equal paths mean source and target are the
				// same file.
				if (string.Compare(sourcefile, targetPath) == 0)
					return;
				if (filehandling.Mode == FileHandlingMode.CopyNew && File.Exists(targetPath))
					return;
				if (File.Exists(sourcefile))
				{
					string folder = Path.GetDirectoryName(targetPath);
					if (folder != null)
						Directory.CreateDirectory(folder);
					File.Copy(sourcefile, targetPath, true);
				}
			}
		}

		/// <summary>
		/// Chooses between the XML and text parsers for the word-list formats below.
		/// </summary>
		private bool IsXMLFile(string relpath)
		{
			string path = PathHelper.GetSourceFilePath(relpath);
			return Tools.IsXMLFile(path);
		}

		public void ParseGLOFile(string relpath)
		{
			if (IsXMLFile(relpath))
			{
				GLOXMLParser xmlparser = new GLOXMLParser();
				xmlparser.Parse(this, relpath);
				return;
			}
			GLOTextParser textparser = new GLOTextParser(this);
			textparser.Parse(relpath);
		}

		public void ParseLNGFile(string relpath)
		{
			if (IsXMLFile(relpath))
			{
				LNGXMLParser xmlparser = new LNGXMLParser();
				xmlparser.Parse(this, relpath);
				return;
			}
			LNGParser textparser = new LNGParser(this);
			textparser.Parse(relpath);
		}

		public void ParsePHRFile(string relpath)
		{
			if (IsXMLFile(relpath))
			{
				// The phrase, ignore and stop lists differ only in the two element names passed to
				// SimpleXMLParser, and their text forms all use SimpleTextParser.
				SimpleXMLParser xmlparser = new SimpleXMLParser(this, "phraseslist", "phrase");
				xmlparser.Parse(relpath);
				return;
			}
			SimpleTextParser textparser = new SimpleTextParser(this);
			textparser.Parse(relpath);
		}

		public void ParseIGNFile(string relpath)
		{
			if (IsXMLFile(relpath))
			{
				SimpleXMLParser xmlparser = new SimpleXMLParser(this, "ignorewordlist", "word");
				xmlparser.Parse(relpath);
				return;
			}
			SimpleTextParser textparser = new SimpleTextParser(this);
			textparser.Parse(relpath);
		}

		public void ParseSTPFile(string relpath)
		{
			if (IsXMLFile(relpath))
			{
				SimpleXMLParser xmlparser = new SimpleXMLParser(this, "stopwordlist", "word");
				xmlparser.Parse(relpath);
				return;
			}
			SimpleTextParser textparser = new SimpleTextParser(this);
			textparser.Parse(relpath);
		}

		// parses the additional files configured in HHParser options
		public void ParseAdditionalFiles()
		{
			if (Options.AdditionalFiles == null)
				return;
			string hhpRefFolder = Options.GetHHPRefFolder();

			string oldSourceDir = PathHelper.SourceDirectory;
			// SourceDirectory is switched to the reference folder so that GetSourceFilePath, here
			// and inside ParseNonHTMLFile, resolves names against it; it is set back after the
			// loop.
			PathHelper.SourceDirectory = hhpRefFolder;
			foreach (AdditionalFile addfile in Options.AdditionalFiles)
			{
				string sourceFilePath = PathHelper.GetSourceFilePath(addfile.FileName);
				// A file name may hold wildcards, which GetSourceFilePath leaves unresolved:
				// "lists\*.glo" searches the lists folder for the pattern *.glo.
				string refPath = Path.GetDirectoryName(sourceFilePath);
				string name = Path.GetFileName(sourceFilePath);
				SearchOption searchOption = addfile.IncludeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
				string[] files = Directory.GetFiles(refPath, name, searchOption);
				foreach (string file in files)
				{
					// Only files not yet parsed are handled. They use the handling given with the
					// entry, not the one from the file options, and HTML files matched here also
					// go through ParseNonHTMLFile.
					string relfile = PlPath.GetRelativePath(hhpRefFolder, file);
					if (!_Files.ContainsKey(relfile) || _Files[relfile] == 0)
					{
						ParseNonHTMLFile(relfile, addfile.Handling);
						_Files[relfile] = 1;
					}
				}
			}
			PathHelper.SourceDirectory = oldSourceDir;
		}

		public void ParseReferencedFiles()
		{
			// Keys are copied first because ParseFile changes the dictionary while the loop runs.
			// Entries it adds during this loop are not in the copy and stay at 0.
			List<string> files = new List<string>();
			foreach (string relpath in _Files.Keys)
			{
				files.Add(relpath);
			}
			foreach (string relpath in files)
			{
				if (_Files[relpath] == 0)
					ParseFile(relpath);
			}
		}
	}



	/// <summary>
	/// Maps project-relative paths onto the source folder and, when a target file was given, onto
	/// the target folder.
	/// </summary>
	public class HHPPathHelper
	{
		public HHPPathHelper(string hhppath, string targetfile)
		{
			SourceDirectory = Path.GetDirectoryName(hhppath);
			// Without a target file TargetDirectory stays null, and GetTargetFilePath returns
			// null.
			if (!string.IsNullOrEmpty(targetfile))
			{
				string myTargetfile = targetfile;

				TargetDirectory = Path.GetDirectoryName(myTargetfile);
			}
		}

		private char[] _InvalidChars = Path.GetInvalidPathChars();

		public string GetSourceFilePath(string relpath)
		{
			if (PlPath.IsAbsolutePath(relpath))
				return relpath;
			string path = Path.Combine(SourceDirectory, relpath);
			// Paths with * or ? are returned as they are, for use as search patterns.
			if (path.IndexOfAny(new char[] { '*', '?' }) > 0)
				return path;
			// HTML entities in references are decoded, so "a&amp;b.htm" becomes "a&b.htm".
			path = WebUtility.HtmlDecode(path);
			// Relative parts are resolved: C:\src combined with sub\..\a.htm gives C:\src\a.htm.
			return Path.GetFullPath(path);
		}

		public string GetTargetFilePath(string relpath)
		{
			if (string.IsNullOrEmpty(TargetDirectory))
				return null;
			// Absolute paths keep only their file name: D:\x\a.htm lands in the target folder as
			// a.htm.
			if (PlPath.IsAbsolutePath(relpath))
				relpath = Path.GetFileName(relpath);
			string path = Path.Combine(TargetDirectory, relpath);
			if (path.IndexOfAny(new char[] { '*', '?' }) > 0)
				return path;
			// With target C:\out, ..\x\a.htm resolves to C:\x\a.htm, which the check below moves
			// to C:\out\a.htm.
			string fullPath = Path.GetFullPath(path);
			// Ends in exactly one separator, so C:\out does not match C:\output\a.htm.
			string baseDir = Path.GetFullPath(TargetDirectory).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
			// paths leading out of the target directory are placed directly in it, like absolute paths
			if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
				fullPath = Path.GetFullPath(Path.Combine(TargetDirectory, Path.GetFileName(fullPath)));
			return fullPath;
		}

		/// <summary>
		/// Settable so ParseAdditionalFiles can resolve paths against another folder for a while.
		/// </summary>
		public string SourceDirectory { get; set; }
		private string TargetDirectory { get; set; }
	}
}
