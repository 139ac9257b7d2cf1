/*
 * Processes a CHM help file for a translation add-in, acting on the parsing action it is given.
 * Checking a resource only tests the extension, and translating a resource registers one "CHM"
 * resource. Any other action unpacks the CHM into a temporary folder through CHMFileHandler,
 * builds or adjusts an .hhp project file there, and hands it to HHPParser; when finishing, the
 * handler picks where translated files go and compiles the target CHM. The smaller parser classes
 * each turn one kind of contained file into tokens through HandleResource, GetToken and
 * HandleToken. When finishing, they write the translated text to the target path, or copy the
 * source unchanged when nothing can be processed.
 */
using System;
using System.Collections.Generic;

using System.Reflection;
using System.IO;

using Microsoft.Win32;

using Pass.AddIn.Core;

using HtmlHelpProject;
using BriteTia;

namespace BriteTia.Help
{
	/// <summary>
	/// Entry point that maps one parsing action to an exit code, driving CHMFileHandler and
	/// HHPParser for the actions that need the unpacked content.
	/// </summary>
	internal class CHMParser
	{
		#region Fields (3) 

		/// <summary>
		/// Static, so every new CHMParser replaces the value seen by all instances; it is only
		/// passed on to HHPParser.
		/// </summary>
		internal static CPAIApplicationTools _appTools;

		#endregion Fields 

		#region Constructors (1) 

		public CHMParser(CPAIApplicationTools appTools)
		{
			_appTools = appTools;
		}

		#endregion Constructors 

		#region Methods (1) 

		// Public Methods (1) 

		public long Parse(string filename, enmParsingTypes action, CPAICustomFile customFile)
		{

			// Set only when finishing a translation; other actions keep "", which reaches
			// CompileHTMLHelp only on the finishing path anyway.
			string targetFile = "";
			if (action == enmParsingTypes.eptFinishTranslation)
			{
				targetFile = customFile.GetProperty(CustFileProperty.cfpTarget, PropSelectionType.pstGlobal) as string;
				if (String.IsNullOrEmpty(targetFile))
				    return CPAIExitCodeCustomParser.cpaiFinishedWithoutInput;
				string srcPath = Path.GetFullPath(filename);
				string dstPath = Path.GetFullPath(targetFile);
				// Both paths are made absolute and compared ignoring case, so "C:\Help\a.chm" and
				// "c:\HELP\A.CHM" count as the same file and the run ends with errors rather than
				// writing the result over its own input.
				if (String.Compare(srcPath, dstPath, true) == 0)
				    return CPAIExitCodeCustomParser.cpaiFinishedWithErrors;
			}
			if (action == enmParsingTypes.eptCheckResource)
			{
				// The comparison is case-sensitive, so "manual.chm" returns cpaiNoTranslation
				// while "MANUAL.CHM" falls through to cpaiFinishedWithoutInput.
				if (String.Compare(Path.GetExtension(filename), ".chm") == 0)
				    return CPAIExitCodeCustomParser.cpaiNoTranslation;
				return CPAIExitCodeCustomParser.cpaiFinishedWithoutInput;
			}

			// Add data resource
			if (action == enmParsingTypes.eptTranslateResource)
			{
				// Registers a single resource named after the bare file name and returns without
				// unpacking anything.
				customFile.HandleResource("CHM", Path.GetFileName(filename), 0, 0);
				return CPAIExitCodeCustomParser.cpaiFinishedSuccessfully;
			}

			SourceOptions options = new SourceOptions(customFile);
			if (options.CHMOptions == null)
			{ // fortify CWE ID 476: consider options == null exception --no harm--
				// Without CHM source options there is no project-file mode to work from, so the
				// file is reported as having no input.
				return CPAIExitCodeCustomParser.cpaiFinishedWithoutInput;
			}
			// Stays null unless finishing; the handler reads target options only in
			// PrepareTargetFiles and CompileHTMLHelp, and both run only on that action.
			CHMTargetOptions targetOptions = null;
			if (action == enmParsingTypes.eptFinishTranslation)
			{
				TargetOptions tOptions = new TargetOptions(options, customFile);
				targetOptions = tOptions.CHMOptions;
			}
			// Now handle the file requested
			using (CHMFileHandler cFile = new CHMFileHandler(filename, action, customFile, options.CHMOptions, targetOptions))
			{
				// The try sits inside the using block, so the handler's Dispose removes the
				// temporary folders even when an exception is turned into a return code.
				try
				{
					// Unpack and create project file
					customFile.Log(ATLogType.altInfo, "Unpacking CHM content...");
					// Unpacks the CHM, creates the project file and, when finishing, sets
					// TargetProjectFile, which the HHPParser call below depends on.
					ProjectFile pj = cFile.PrepareFiles();
					if (pj == null)
					    return CPAIExitCodeCustomParser.cpaiFinishedWithoutInput;

					// Parse the project file
					HHPParser parser = new HHPParser(_appTools);
					// A non-success code from the project parse is returned as is, so compilation
					// is skipped.
					long nResult = parser.Parse(pj, action, customFile, cFile.TargetProjectFile);
					if (nResult != CPAIExitCodeCustomParser.cpaiFinishedSuccessfully)
					    return nResult;

					// Compile the help file
					if (action == enmParsingTypes.eptFinishTranslation)
					{
						// Starts as a non-null string because CompileHTMLHelp stores the compiler
						// output only when the passed value is not null.
						string output = "";
						cFile.CompileHTMLHelp(targetFile, ref output);
						customFile.Log(ATLogType.altSuccess, output);
					}
				}
				catch (Exception e)
				{
					// Failures inside the try become exit codes chosen by DynamicErrors from the
					// exception message text alone.
					return DynamicErrors.GetCode(e.Message);
				}
			}

			return CPAIExitCodeCustomParser.cpaiFinishedSuccessfully;
		}

		#endregion Methods 
	}

	/// <summary>
	/// Extracts the chm file
	/// </summary>
	internal class CHMFileHandler: IDisposable
	{
		#region Fields (10) 

		/// <summary>
		/// Path of the CHM being processed; it also gives the base name of an auto-created project
		/// file.
		/// </summary>
		private string _SourceFile;
		/// <summary>
		/// Final CHM path, read from the custom file's target property; it stays null unless the
		/// action is finishing a translation.
		/// </summary>
		private string _TargetFile;
		private CPAICustomFile _CustomFile;
		private CHMSourceOptions _Options;
		private CHMTargetOptions _TargetOptions;
		private enmParsingTypes _Action;
		private string _SrcDirectory;
		/// <summary>
		/// Folder for translated content; Dispose deletes it only when _bTemporaryTrnDirectory is
		/// true, which happens only in DontStore mode.
		/// </summary>
		private string _TrnDirectory;
		private bool _bTemporaryTrnDirectory;

		#endregion Fields 

		#region Constructors (1) 

		public CHMFileHandler(string sourcefile, enmParsingTypes action, CPAICustomFile customFile, CHMSourceOptions options, CHMTargetOptions targetoptions)
		{
			_CustomFile = customFile;
			_Options = options;
			_TargetOptions = targetoptions;
			_SourceFile = sourcefile;
			if (action == enmParsingTypes.eptFinishTranslation)
			    _TargetFile = customFile.GetProperty(CustFileProperty.cfpTarget, PropSelectionType.pstGlobal) as string;
			_Action = action;
		}

		#endregion Constructors 

		#region Properties (2) 

		/// <summary>
		/// Set by CreateProjectFile to a path inside _SrcDirectory; PrepareTargetFiles reuses its
		/// file name for the target project.
		/// </summary>
		public string SourceProjectFile
		{
			get;
			set;
		}

		/// <summary>
		/// Set only by PrepareTargetFiles; it is the project path passed to HHPParser and to the
		/// help compiler.
		/// </summary>
		public string TargetProjectFile
		{
			get;
			set;
		}

		#endregion Properties 

		#region Methods (10) 

		// Private Methods (5) 

		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		static extern uint GetShortPathName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]string lpszLongPath,
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]System.Text.StringBuilder lpszShortPath, uint cchBuffer);

		private void UnpackFiles(string filename)
		{
			_SrcDirectory = MakeTempFolder();
			Decompiler.Decompile(filename, _SrcDirectory);
		}

		public void CompileHTMLHelp(string filename, ref string output)
		{
			// With compiling enabled, runs hhc.exe on the target project; otherwise it only makes
			// sure a CHM file exists at the given path.
			if(_TargetOptions.IsCompileCHM)
			{
				string compiler = FindCompiler();
				if(String.IsNullOrEmpty(compiler))
				    throw new Exception(Strings.CompileCHM1);

				// Quoted so a project path containing spaces reaches the compiler as one argument.
				string args = "\"" + TargetProjectFile + "\"";

				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.FileName = compiler;
				process.StartInfo.Arguments = args;
				process.StartInfo.RedirectStandardOutput = true;
				
				process.Start();
				// Standard output is read to the end before WaitForExit, so the compiler cannot
				// stall on a full output pipe while this code waits for it to exit.
				string chmoutput = process.StandardOutput.ReadToEnd();
				if(output != null)
				    output = chmoutput;
				// Waits up to 60000 ms; a compiler still running after that is reported as an
				// exception.
				if (process.WaitForExit(60000) == false)
				    throw new Exception("Compiler for CHM file did not exit.");

				// The compiled CHM is looked for in the target project's folder under the target
				// file's name.
				string newfile = Path.Combine(Path.GetDirectoryName(TargetProjectFile), Path.GetFileName(_TargetFile));
				if(!File.Exists(newfile))
				    throw new Exception("Cannot compile target CHM file.");
				// A copy is made only when that location differs from the target; in StoreToTarget
				// mode the project sits in the target's folder, so both paths match and nothing is
				// copied.
				if(String.Compare(newfile, _TargetFile, true) != 0)
				{
					File.Copy(newfile, _TargetFile, true);
				}

				// Normalises the log text: carriage returns are dropped, then runs of blank lines
				// are folded, for example "\n\n\n\n" becomes "\n\n" and then "\n".
				output = output.Replace("\r", "").Trim();
				output = output.Replace("\n\n\n", "\n");
				output = output.Replace("\n\n", "\n");
				// Every occurrence of the project folder plus a trailing backslash is removed,
				// ignoring case, so "C:\Tmp\chm0\topic.htm" in the log becomes "topic.htm".
				string projdir = Path.GetDirectoryName(TargetProjectFile) + "\\";
				while(true)
				{
					int n = output.IndexOf(projdir, StringComparison.InvariantCultureIgnoreCase);
					if(n < 0)
					    break;
					output = output.Remove(n, projdir.Length);
				}
			}
			else
			{
				// Copy dummy chm file if none exist to prevent null size XML file generation in DRAROVEX 2007
				if(!File.Exists(filename))
				{
					// When no file exists, the embedded empty CHM resource is written so the
					// target file is never missing.
					byte[] dummy = BriteTia.Help.Resources.EmptyCHM;
					File.WriteAllBytes(filename, dummy);
					_CustomFile.Log(ATLogType.altInfoUnlocalizable, Strings.CompileCHM2);
				}
				else
				{
					// reset the last write time used by translator's editor
					File.SetLastWriteTime(filename, DateTime.Now);
					// When the file already exists, its last write time is refreshed instead.
					_CustomFile.Log(ATLogType.altInfoUnlocalizable, Strings.CompileCHM3);
				}

			}
		}

		/// <summary>
		/// Create a temoporary directory to store the files
		/// </summary>
		private string MakeTempFolder()
		{
			// Returns the first name among chm, chm0, chm1, … that does not exist; if chm and chm0
			// exist, the loop tries chm0 (i becomes 1) and then returns chm1. The folder itself is
			// not created here.
			string src = Path.GetTempPath() + "\\chm";
			int i = 0;
			while(Directory.Exists(src))
			    src = Path.GetTempPath() + "\\chm" + (i++);
			return src;
		}

		/// <summary>
		/// Candidate folders are tried in order: the HTML Help Workshop InstallDir from HKCU, the
		/// Compiler folder beside this assembly, then %ProgramFiles%\HTML Help Workshop. The first
		/// one holding hhc.exe wins, and null makes CompileHTMLHelp throw.
		/// </summary>
		private string FindCompiler()
		{
			List<string> dirs = new List<string>();
			RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\HTML Help Workshop");
            if (key != null)
			{
				string test = key.GetValue("InstallDir") as string;
				if(test != null)
				    dirs.Add(test);
			}

			// add special compiler that is shipped with the addin
			dirs.Add(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Compiler");

			dirs.Add(Environment.ExpandEnvironmentVariables(@"%ProgramFiles%\HTML Help Workshop"));

			foreach(string path in dirs)
			{
				if(Directory.Exists(path))
				{
					string fullpath = path + @"\hhc.exe";
					if(File.Exists(fullpath))
					    return fullpath;
				}
			}

			return null;
		}

		/// <summary>
		/// Create or modify the project file
		/// </summary>
		private ProjectFile CreateProjectFile()
		{
			// UnpackFiles must already have run, because the project is built from the unpacked
			// folder.
			if(String.IsNullOrEmpty(_SrcDirectory))
			    throw new Exception("Internal Error");

			ProjectFile pj;
			switch(_Options.ProjectFileMode)
			{
				// The configured project file is copied into the unpacked folder, and the
				// ProjectFile is built from that folder's contents. File.Copy does not overwrite,
				// so an unpacked file with the same name makes this throw.
				case CHMProjectFileMode.UseProjectFile:
					// Project file is given, we only need to replace filenames
					if(String.IsNullOrEmpty(_Options.ProjectFile))
					    throw new Exception("No help project file has been entered to the source file options");
					string projfile = _Options.GetFullProjectFile(_CustomFile.GetProject());
					if (!File.Exists(projfile))
					    throw new Exception(string.Format("Project file \"{0}\" does not exist", projfile));
					SourceProjectFile = _SrcDirectory + "\\" + Path.GetFileName(projfile);
					File.Copy(projfile, SourceProjectFile);
					pj = new ProjectFile();
					pj.CreateFromFolder(_SrcDirectory);
					pj.AdjustProjectFile(SourceProjectFile, _TargetFile);
					pj.FileName = SourceProjectFile;
					break;

				case CHMProjectFileMode.AutoCreate:
					// The project is named after the source CHM, so "manual.chm" gives "<unpacked
					// folder>\manual.hhp". It is written first so that AdjustProjectFile has a
					// file to work on.
					SourceProjectFile = _SrcDirectory + "\\" + Path.GetFileNameWithoutExtension(_SourceFile) + ".hhp";
					pj = new ProjectFile();
					pj.CreateFromFolder(_SrcDirectory);
					pj.WriteToFile(SourceProjectFile);
					pj.AdjustProjectFile(SourceProjectFile, _TargetFile);
					pj.FileName = SourceProjectFile;
					break;
				
				default:
					throw new Exception("Selected mode for project file is not supported");
			}
			return pj;
		}

		private void PrepareTargetFiles()
		{
			// Runs only when finishing and needs SourceProjectFile, so it must follow
			// CreateProjectFile. A mode not listed here leaves TargetProjectFile null.
			switch(_TargetOptions.TargetFileMode)
			{
				// by the target folder we mean the folder the target file does go to (because CHM file compiling)
				case CHMTargetFileMode.DontStore: // store to temp folder
					// Translated content goes to a fresh temporary folder that Dispose removes.
					_TrnDirectory = MakeTempFolder();
					_bTemporaryTrnDirectory = true;
					TargetProjectFile = _TrnDirectory + "\\" + Path.GetFileName(SourceProjectFile);
					break;
				case CHMTargetFileMode.StoreToTarget:
					TargetProjectFile = Path.GetDirectoryName(_TargetFile) + "\\" + Path.GetFileName(SourceProjectFile);
					_TrnDirectory = Path.GetDirectoryName(_TargetFile); ;
					_bTemporaryTrnDirectory = false;
					break;
				case CHMTargetFileMode.StoreToFolder:
					if(String.IsNullOrEmpty(_TargetOptions.TargetFileFolder))
					    throw new Exception("No target folder for CHM content has been entered. Check source file options.");
					// The project goes to the configured folder while _TrnDirectory still points
					// at the target file's folder, which is therefore never deleted.
					TargetProjectFile = _TargetOptions.GetFullTargetFileFolder(_CustomFile.GetProject());
					TargetProjectFile += "\\";
					TargetProjectFile += Path.GetFileName(SourceProjectFile);
					_TrnDirectory = Path.GetDirectoryName(_TargetFile);
					_bTemporaryTrnDirectory = false;
					break;
			}
		}

		/// <summary>
		/// Fixed order: unpack, create the project, then place the target project only when
		/// finishing.
		/// </summary>
		public ProjectFile PrepareFiles()
		{
			UnpackFiles(_SourceFile);
			ProjectFile projectFile = CreateProjectFile();
			if(_Action == enmParsingTypes.eptFinishTranslation)
			    PrepareTargetFiles();
			return projectFile;
		}

		// Public Methods (1) 

		public void Dispose()
		{
			// Cleanup errors are swallowed so that leftover temporary folders never replace the
			// exit code Parse returns.
			try
			{
				if (_SrcDirectory != "" && Directory.Exists(_SrcDirectory))
				    Directory.Delete(_SrcDirectory, true);
				if(!String.IsNullOrEmpty(_TrnDirectory) && _bTemporaryTrnDirectory)
				    Directory.Delete(_TrnDirectory, true);
			}
			catch (Exception)
			{
				// try do delete
			}
		}

		#endregion Methods 

	}

	/// <summary>
	/// Turns the name attribute of every item element in an XML file into one localizable token,
	/// and writes the translations back when finishing.
	/// </summary>
	internal class XMLTocIndexParser
	{
		#region Fields (5) 

		protected HHPFileParser _Parser;
		private string _XPath;
		private string _LocalizableAtribute;

		#endregion Fields 

		#region Constructors (1) 

		public XMLTocIndexParser(HHPFileParser parser)
		{
			_Parser = parser;


			// Matches item elements at any depth, but only those that carry a name attribute.
			_XPath  = "//item[@name]";
			_LocalizableAtribute = "name";
		}

		#endregion Constructors 

		#region Methods (1) 

		// Public Methods (1) 

		public void Parse(string relpath)
		{
			string srcfile = _Parser.PathHelper.GetSourceFilePath(relpath);
			string dstfile = _Parser.PathHelper.GetTargetFilePath(relpath);

			// A null resource means the file is not processed; when finishing, the target still
			// needs a copy of the source.
			CPAIResource resource = _Parser.CustomFile.HandleResource("Data", relpath, 0, 0);
			if(resource == null)
			{
				// copy the source file because it isn't changed
				if(_Parser.Action == enmParsingTypes.eptFinishTranslation)
				    File.Copy(srcfile, dstfile, true);
				return;
			}

			// Process the file. Load XML to work with it
			try
			{
				System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
				xmldoc.Load(srcfile);
				System.Xml.XmlNodeList nlist = xmldoc.SelectNodes(_XPath);
				// Counts matched items from 1; the count serves as the token's line identifier.
				int nLine = 0;

				foreach(System.Xml.XmlNode node in nlist)
				{
					nLine++;
					// Each item gets a new token that is filled, passed to HandleToken, and then
					// read back for its translated text.
					CPAIToken token = resource.GetToken(0, true);
					token.SetText(node.Attributes["name"].InnerText);
					token.SetProperty(enmTokenProperties.tpLocalizable, 1);
					token.SetProperty(enmTokenProperties.tpLine, nLine.ToString());

					resource.HandleToken();
					if(_Parser.Action == enmParsingTypes.eptFinishTranslation)
					    node.Attributes["name"].InnerText = token.GetText();
				}

				// The document is saved only after every item has been handled; any failure, such
				// as malformed XML, falls to the catch and the source is copied unchanged.
				if(_Parser.Action == enmParsingTypes.eptFinishTranslation)
				    xmldoc.Save(dstfile);
			}
			catch
			{
				// copy the source file because it isn't changed
				if(_Parser.Action == enmParsingTypes.eptFinishTranslation)
				    File.Copy(srcfile, dstfile, true);
			}

		}

		#endregion Methods 
	}
	/// <summary>
	/// Plain-text glossary lines: a "NAME=" prefix is kept out of the token and put back
	/// afterwards, so "NAME=Widget" yields the token "Widget", and a translation "Gadget" is
	/// written as "NAME=Gadget".
	/// </summary>
	internal class GLOTextParser: SimpleTextParser
	{
		#region Constructors (1) 

		public GLOTextParser(HHPFileParser parser) : base(parser)
		{
		}

		#endregion Constructors 

		#region Methods (1) 

		// Protected Methods (1) 

		protected override void HandleCurrentLine()
		{
			bool bNameAttrib = false;

			if(_CurrentLine.StartsWith("NAME="))
			{
				_CurrentLine = _CurrentLine.Substring(5);
				bNameAttrib = true;
			}

			base.HandleCurrentLine();

			if(bNameAttrib && !String.IsNullOrEmpty(_TranslatedLine))
			    _TranslatedLine = "NAME=" + _TranslatedLine;
		}

		#endregion Methods 
	}

	/// <summary>
	/// Handles glossary XML in which each glossentry's glossterm and glossdef text becomes one
	/// token, identified for example as "glossterm.3" for the third entry.
	/// </summary>
	internal class GLOXMLParser
	{

		#region Methods (1) 

		// Public Methods (1) 

		public void Parse(HHPFileParser parser, string relpath)
		{
			string srcfile = parser.PathHelper.GetSourceFilePath(relpath);
			string dstfile = parser.PathHelper.GetTargetFilePath(relpath);

			CPAIResource resource = parser.CustomFile.HandleResource("Data", relpath, 0, 0);
			if(resource == null)
			{
				// copy the source file because it isn't changed
				if(parser.Action == enmParsingTypes.eptFinishTranslation)
				    File.Copy(srcfile, dstfile, true);
				return;
			}

			// Process the file. Load XML to work with it
			try
			{
				System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
				xmldoc.Load(srcfile);
				// Only a document with exactly two top-level nodes, the second being <glossary>,
				// is processed. Anything else has no tokens and is copied unchanged.
				if(xmldoc.ChildNodes.Count != 2 || xmldoc.ChildNodes[1].Name != "glossary")
				{
					if(parser.Action == enmParsingTypes.eptFinishTranslation)
					    File.Copy(srcfile, dstfile, true);
					return;
				}

				// Counts only glossentry elements, so other children of glossary do not shift the
				// numbering.
				int nLine = 0;
				foreach(System.Xml.XmlNode node in xmldoc.ChildNodes[1].ChildNodes)
				{
					if(node.Name != "glossentry")
					    continue;
					nLine++;

					foreach(System.Xml.XmlNode chld in node.ChildNodes)
					{
						// Skips children that are neither term nor definition, and those with no
						// first child whose text could be read.
						if((chld.Name != "glossterm" && chld.Name != "glossdef") || chld.FirstChild == null)
						    continue;

						CPAIToken token = resource.GetToken(0, true);
						token.SetProperty(enmTokenProperties.tpLocalizable, 1);
						token.SetProperty(enmTokenProperties.tpLine, chld.Name + "." + nLine.ToString());
						token.SetProperty(enmTokenProperties.tpText, chld.FirstChild.Value);

						resource.HandleToken();
						if(parser.Action == enmParsingTypes.eptFinishTranslation)
						    chld.FirstChild.Value = (string)token.GetProperty(enmTokenProperties.tpText);
					}
				}

				if(parser.Action == enmParsingTypes.eptFinishTranslation)
				{
					// The translated document is saved to the ModTargetFile's temporary file name
					// and then Finish is called on it, the same order SimpleTextParser uses.
					ModTargetFile fileHandler = new ModTargetFile(dstfile);
					xmldoc.Save(fileHandler.TempFileName);
					fileHandler.Finish();
				}
			}
			catch
			{
				// copy the source file because it isn't changed
				if(parser.Action == enmParsingTypes.eptFinishTranslation)
				    File.Copy(srcfile, dstfile, true);
			}
		}

		#endregion Methods 
	}

	/// <summary>
	/// Reads section-based "key=value" text; each value becomes a token identified as
	/// "Section.key", for example "Buttons.OK".
	/// </summary>
	internal class LNGParser: SimpleTextParser
	{
		#region Fields (1) 

		/// <summary>
		/// Header of the most recent "[...]" line; it stays null until the first header is read.
		/// </summary>
		private string _CurSection;

		#endregion Fields 

		#region Constructors (1) 

		public LNGParser(HHPFileParser parser) : base(parser)
		{
		}

		#endregion Constructors 

		#region Methods (1) 

		// Protected Methods (1) 

		/// <summary>
		/// Called when a new line is read
		/// </summary>
		protected override void HandleCurrentLine()
		{
			if(_CurrentLine.StartsWith("["))
			{
				// Trims brackets from both ends, so "[Buttons]" becomes "Buttons"; header lines
				// produce no token.
				_CurSection = _CurrentLine.Trim(new char[] {'[', ']'});
				return;
			}

			// Lines before the first section header produce no token and are written unchanged.
			if(_CurSection == null)
			    return;

			int nPos = _CurrentLine.IndexOf('=');
			// Lines with no '=' or with '=' as the first character produce no token; the base
			// Parse writes them unchanged.
			if(nPos <= 0)
			    return;

			string name = _CurrentLine.Substring(0, nPos);
			string text = _CurrentLine.Substring(nPos + 1);


			CPAIToken token = _Resource.GetToken(0, true);
			token.SetProperty(enmTokenProperties.tpLine, _CurSection + "." + name);
			token.SetProperty(enmTokenProperties.tpText, text);
			_Resource.HandleToken();

			// Write the translated text, if translation occurs
			if(IsTranslating())
			{
				// If the token's text is not a string, _TranslatedLine stays null and the original
				// line is written.
				text = token.GetProperty(enmTokenProperties.tpText) as string;
				if(text != null)
				    _TranslatedLine = name + "=" + text;
			}
		}

		#endregion Methods 
	}

	/// <summary>
	/// Handles a configuration XML document in which every child of a section that has both name
	/// and value attributes gives one token, identified as "&lt;section name&gt;.&lt;name&gt;",
	/// with the value as its text.
	/// </summary>
	internal class LNGXMLParser
	{
		#region Methods (1) 

		// Public Methods (1) 

		public void Parse(HHPFileParser parser, string relpath)
		{
			string srcfile = parser.PathHelper.GetSourceFilePath(relpath);
			string dstfile = parser.PathHelper.GetTargetFilePath(relpath);

			CPAIResource resource = parser.CustomFile.HandleResource("Data", relpath, 0, 0);
			if(resource == null)
			{
				// copy the source file because it isn't changed
				if(parser.Action == enmParsingTypes.eptFinishTranslation)
				    File.Copy(srcfile, dstfile, true);
				return;
			}

			// Process the file. Load XML to work with it
			try
			{
				System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
				xmldoc.Load(srcfile);
				if(xmldoc.ChildNodes.Count != 2 || xmldoc.ChildNodes[1].Name != "configuration")
				{
					if(parser.Action == enmParsingTypes.eptFinishTranslation)
					    File.Copy(srcfile, dstfile, true);
					return;
				}

				foreach(System.Xml.XmlNode node in xmldoc.ChildNodes[1].ChildNodes)
				{
					if(node.Name != "section")
					    continue;

					// A section without a name attribute contributes no prefix, so the identifier
					// is just the child's name.
					string section = "";
					System.Xml.XmlAttribute secname = node.Attributes["name"];
					if(secname != null)
					    section = secname.Value + ".";

					foreach(System.Xml.XmlNode chld in node.ChildNodes)
					{
						// Null-conditional because non-element nodes such as comments or
						// whitespace return null for Attributes.
						System.Xml.XmlAttribute attrname  = chld.Attributes?["name"];
						System.Xml.XmlAttribute attrvalue = chld.Attributes?["value"];
						if(attrname == null || attrvalue == null)
						    continue;

						CPAIToken token = resource.GetToken(0, true);
						token.SetProperty(enmTokenProperties.tpLine, section + attrname.Value);
						token.SetProperty(enmTokenProperties.tpText, attrvalue.Value);

						resource.HandleToken();
						if(parser.Action == enmParsingTypes.eptFinishTranslation)
						    chld.Attributes["value"].Value = (string)token.GetProperty(enmTokenProperties.tpText);
					}
				}

				if(parser.Action == enmParsingTypes.eptFinishTranslation)
				    xmldoc.Save(dstfile);
			}
			catch
			{
				// copy the source file because it isn't changed
				if(parser.Action == enmParsingTypes.eptFinishTranslation)
				    File.Copy(srcfile, dstfile, true);
			}
		}

		#endregion Methods 
	}

	/// <summary>
	/// Base line parser: Parse reads the source line by line and calls the virtual
	/// HandleCurrentLine, which may set _TranslatedLine. Each line is then written as either the
	/// translation or the original.
	/// </summary>
	internal class SimpleTextParser
	{
		#region Fields (4) 

		protected HHPFileParser _Parser;
		protected CPAIResource  _Resource;
		/// <summary>
		/// Zero-based: it starts at -1 and is incremented before each line, so the first line is 0.
		/// </summary>
		protected int _LineNumber;
		protected string _CurrentLine;
		protected string _TranslatedLine;

		#endregion Fields 

		#region Constructors (1) 

		public SimpleTextParser(HHPFileParser parser)
		{
			_Parser = parser;
		}

		#endregion Constructors 

		#region Methods (4) 

		// Public Methods (1) 

		/// <param name="relpath">path to the file mentioned in project file</param>
		public void Parse(string relpath)
		{
			string srcfile = _Parser.PathHelper.GetSourceFilePath(relpath);
			string dstfile = _Parser.PathHelper.GetTargetFilePath(relpath);

			// Created before the resource check, but Finish is called only when finishing.
			ModTargetFile fileHandler = new ModTargetFile(dstfile);
			_Resource = _Parser.CustomFile.HandleResource("Data", relpath, 0, 0);
			if(_Resource == null)
			{
				// copy the source file because it isn't changed
				if(_Parser.Action == enmParsingTypes.eptFinishTranslation)
				    File.Copy(srcfile, dstfile, true);
				return;
			}

			// When not finishing, the writer targets a throwaway MemoryStream so the loop runs the
			// same way in both modes, while IsTranslating() keeps it from writing.
			using(System.IO.StreamReader   reader = new System.IO.StreamReader(srcfile, _Parser.SourceEncoding))
			using(System.IO.StreamWriter   writer = 
				_Parser.Action == enmParsingTypes.eptFinishTranslation ?
				new System.IO.StreamWriter(fileHandler.TempFileName, false, _Parser.TargetEncoding) :
				new System.IO.StreamWriter(new System.IO.MemoryStream()))
			{
				_LineNumber = -1;

				while(!reader.EndOfStream)
				{
					_LineNumber++;
					_CurrentLine = reader.ReadLine();
					_TranslatedLine = null;
					HandleCurrentLine();

					// Write the translated text, if translation occurs
					if(IsTranslating())
					{
						// A null or empty translation falls back to the original line, so a line
						// can never be written out blank through translation.
						if(!String.IsNullOrEmpty(_TranslatedLine))
						    writer.WriteLine(_TranslatedLine);
						else
						    writer.WriteLine(_CurrentLine);
					}
				}
				reader.Close();
			}
			if(_Parser.Action == enmParsingTypes.eptFinishTranslation)
			    fileHandler.Finish();
		}

		// Protected Methods (2) 

		/// <returns>intends a translation</returns>
		protected bool IsTranslating()
		{
			return _Parser.Action == enmParsingTypes.eptFinishTranslation;
		}

		/// <summary>
		/// Called when a new line is read
		/// </summary>
		protected virtual void HandleCurrentLine()
		{
			// In the base form the whole line is one localizable token, identified by its
			// zero-based line number.
			CPAIToken token = _Resource.GetToken(0, true);
			token.SetProperty(enmTokenProperties.tpLocalizable, 1);
			token.SetProperty(enmTokenProperties.tpLine, _LineNumber);
			token.SetProperty(enmTokenProperties.tpText, _CurrentLine);
			_Resource.HandleToken();

			// Write the translated text, if translation occurs
			if(IsTranslating())
			    _TranslatedLine = token.GetProperty(enmTokenProperties.tpText) as string;
		}

		#endregion Methods 
	}

	/// <summary>
	/// Generic XML parser: the root must be the named block element. The first child value of each
	/// entry element with the given name becomes a token, identified by the entry's 1-based
	/// position.
	/// </summary>
	internal class SimpleXMLParser
	{
		#region Fields (3) 

		protected HHPFileParser _Parser;
		private string _BlockName;
		private string _EntryName;

		#endregion Fields 

		#region Constructors (1) 

		public SimpleXMLParser(HHPFileParser parser, string blockname, string entryname)
		{
			_Parser = parser;
			_BlockName = blockname;
			_EntryName = entryname;
		}

		#endregion Constructors 

		#region Methods (1) 

		// Public Methods (1) 

		public void Parse(string relpath)
		{
			string srcfile = _Parser.PathHelper.GetSourceFilePath(relpath);
			string dstfile = _Parser.PathHelper.GetTargetFilePath(relpath);

			CPAIResource resource = _Parser.CustomFile.HandleResource("Data", relpath, 0, 0);
			if(resource == null)
			{
				// copy the source file because it isn't changed
				if(_Parser.Action == enmParsingTypes.eptFinishTranslation)
				    File.Copy(srcfile, dstfile, true);
				return;
			}

			// Process the file. Load XML to work with it
			try
			{
				System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
				xmldoc.Load(srcfile);
				// Only a document with exactly two top-level nodes whose second node is the block
				// element is processed; anything else is copied unchanged when finishing.
				if(xmldoc.ChildNodes.Count != 2 || xmldoc.ChildNodes[1].Name != _BlockName)
				{
					if(_Parser.Action == enmParsingTypes.eptFinishTranslation)
					    File.Copy(srcfile, dstfile, true);
					return;
				}

				int nLine = 0;
				foreach(System.Xml.XmlNode node in xmldoc.ChildNodes[1].ChildNodes)
				{
					if(node.Name != _EntryName)
					    continue;
					// The count is raised before the empty check, so empty entries still use up a
					// number: if the first entry is empty and the second holds "Hi", the token
					// line is "2".
					nLine++;
					if(node.FirstChild == null)
					    continue;

					CPAIToken token = resource.GetToken(0, true);
					token.SetProperty(enmTokenProperties.tpLocalizable, 1);
					token.SetProperty(enmTokenProperties.tpLine, nLine.ToString());
					token.SetProperty(enmTokenProperties.tpText, node.FirstChild.Value);

					resource.HandleToken();
					if(_Parser.Action == enmParsingTypes.eptFinishTranslation)
					    node.FirstChild.Value = (string)token.GetProperty(enmTokenProperties.tpText);
				}

				if(_Parser.Action == enmParsingTypes.eptFinishTranslation)
				    xmldoc.Save(dstfile);
			}
			catch
			{
				// copy the source file because it isn't changed
				if(_Parser.Action == enmParsingTypes.eptFinishTranslation)
				    File.Copy(srcfile, dstfile, true);
			}
		}

		#endregion Methods 
	}
}
