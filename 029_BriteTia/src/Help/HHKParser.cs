/*
 * Turns an index file into translation tokens. XML files go to XMLTocIndexParser; otherwise each
 * object element is scanned with a small state machine over its params. The first keyword or name
 * param becomes a token and its value span is kept; a second one moves the state on and, when
 * translating, records a second span. Each object that produced a token is handed over with
 * HandleToken. In translate mode the target is rebuilt like the table of contents, copying the
 * source between replaced spans into a temporary file finished through ModTargetFile.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using Pass.AddIn.Core;
using Pass.HtmlEditor;
using Pass.HtmlTagging;

namespace BriteTia.Help
{
	class HHKParser : AbstractHHParser
	{
		public override long Parse(HHPFileParser parser, HHPPathHelper pathhelper, string relfilepath, enmParsingTypes action,
			CPAICustomFile customFile)
		{
			string path = pathhelper.GetSourceFilePath(relfilepath);
			if (Tools.IsXMLFile(path))
			{
				XMLTocIndexParser xmlparser = new XMLTocIndexParser(parser);
				xmlparser.Parse(relfilepath);
				return 0;
			}

			ModTargetFile outstream = null;
			bool translate = (action == enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged);
			int codepage = (int)customFile.GetProperty(CustFileProperty.SRCENCODING);
			string source = File.ReadAllText(path, Encoding.GetEncoding(codepage));
			int tokenindex = 0;

			CPAIResource res = customFile.HandleResource("Data", relfilepath);
			if (res == null)
				return 0;
			MatchCollection matches = MatchObjectPattern.Matches(source);
			StreamWriter finalstream = null;
			int writtenIndex;

			if (translate)
			{
				int encodingTarget = (int)customFile.GetProperty(CustFileProperty.TARGETENCODING);
				string targetPath = pathhelper.GetTargetFilePath(relfilepath);
				outstream = new ModTargetFile(targetPath);
				Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
				finalstream = new StreamWriter(outstream.TempFileName, false, Encoding.GetEncoding(encodingTarget));
			}
			writtenIndex = 0;
			foreach (Match m_obj in matches)
			{
				string param = m_obj.Groups[1].Value;
				MatchCollection m_params = MatchParamPattern.Matches(param);
				// State, spans and token start afresh for each object element.
				ParseStates state = ParseStates.Start;
				Set titleData = new Set();
				Set localData = new Set();
				string local = null;
				CPAIToken token = null;
				foreach (Match m_param in m_params)
				{
					string part1 = m_param.Groups[1].Value;
					string part2 = m_param.Groups[2].Value;
					part2 = TagHelper.SimpleUntagString(part2);
					HHParameterType type = HHParameterType.Unknown;
					// Parameter names are compared case-insensitively, and keyword and name count
					// as the same kind.
					if (part1.ToLower() == "keyword" || part1.ToLower() == "name")
						type = HHParameterType.Name;
					else if (part1.ToLower() == "local")
						type = HHParameterType.Local;
					// A param of any other kind ends the scan of this object, so later params in
					// it are ignored.
					if (type == HHParameterType.Unknown)
						break;
					if (state == ParseStates.Start && type == HHParameterType.Name)
					{
						// Stored as an absolute source position: the object's inner-text index
						// plus the value's index within it.
						titleData.Position = m_obj.Groups[1].Index + m_param.Groups[2].Index;
						titleData.Length = m_param.Groups[2].Length;
						token = res.GetToken(tokenindex++, true);
						token.SetProperty(enmTokenProperties.text, part2);
						token.SetProperty(enmTokenProperties.state, (int)enmTokenState.stateConsensus);
						state = ParseStates.Title;
					}
					else if (state == ParseStates.Title && type == HHParameterType.Name)
					{
						if (translate)
						{
							localData.Position = m_obj.Groups[1].Index + m_param.Groups[2].Index;
							localData.Length = m_param.Groups[2].Length;
						}
						state = ParseStates.Local;
					}
				}
				// State leaves Start only when a token was created for this object, so objects
				// that produced none are copied unchanged.
				if (state != ParseStates.Start)
				{
					res.HandleToken();
					if (translate)
					{
						finalstream.Write(source.Substring(writtenIndex, titleData.Position - writtenIndex));
						string translatedData = token.GetProperty(enmTokenProperties.text, PropSelectionType.NewText).ToString();
						finalstream.Write(TagHelper.SimpleTagString(translatedData));
						writtenIndex = titleData.Position + titleData.Length;
						// When a local path is set, the title read from the translated HTML target
						// replaces the second recorded value; without a title that value stays as
						// in the source.
						if (local != null)
						{
							string targetFile = pathhelper.GetTargetFilePath(local);
							string title = GetTitleFromHtmlDocument(targetFile);
							if (title != null)
							{
								finalstream.Write(source.Substring(writtenIndex, localData.Position - writtenIndex));
								finalstream.Write(TagHelper.SimpleTagString(title));
								writtenIndex = localData.Position + localData.Length;
							}
						}
					}
				}
			}
			if (translate)
			{
				finalstream.Write(source.Substring(writtenIndex));
				finalstream.Close();
				outstream.Finish();
			}

			return 0;
		}

		/// <summary>
		/// Puts a backslash between &lt;TargetDir&gt; and the path unless the path starts with one:
		/// "a.htm" gives "[[shell:&lt;TargetDir&gt;\a.htm|a.htm]]".
		/// </summary>
		private string MakeShellStr(string documentPath)
		{
			return string.Format("[[shell:<TargetDir>{1}{0}|{0}]]", documentPath, documentPath.StartsWith("\\") ? string.Empty : "\\");
		}

		/// <summary>
		/// Returns null if the file is missing, cannot be read or has no title. It also returns
		/// null when a line containing &lt;body comes first, even if that line also holds the
		/// title. Otherwise it returns the trimmed title text.
		/// </summary>
		private string GetTitleFromHtmlDocument(string htmlFile)
		{
			if (!File.Exists(htmlFile))
				return null;
			// Matched one line at a time, so a title split across lines is not found.
			Regex titleRegEx = new Regex("<title>(.+?)</title>", RegexOptions.IgnoreCase);
			try
			{
				using (StreamReader reader = new StreamReader(htmlFile))
				{
					while (!reader.EndOfStream)
					{
						string line = reader.ReadLine();
						if (line.ToLower().Contains("<body"))
							return null;
						Match match = titleRegEx.Match(line);
						if (match.Success)
							return match.Groups[1].Value.Trim();
					}
				}
			}
			catch
			{
				return null;
			}
			return null;
		}

		private enum ParseStates
		{
			Start,
			Text,
			Title,
			Local
		}
	}
}
