/*
 * Turns a table-of-contents file into translation tokens. XML files go to XMLTocIndexParser;
 * otherwise every name param inside each object element becomes a token, in document order. When
 * translating, the target is rebuilt in a temporary file: the source is copied unchanged between
 * name values, each translated value is written in their place, and ModTargetFile.Finish completes
 * the file.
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
	class HHCParser : AbstractHHParser
	{
		public override long Parse(HHPFileParser parser, HHPPathHelper pathhelper, string relfilepath, enmParsingTypes action, CPAICustomFile customFile)
		{
			string path = pathhelper.GetSourceFilePath(relfilepath);
			if (Tools.IsXMLFile(path))
			{
				XMLTocIndexParser xmlparser = new XMLTocIndexParser(parser);
				xmlparser.Parse(relfilepath);
				return 0;
			}
		
			ModTargetFile outstream = null;
			// Only the update-only-changed mode writes a target file; the other modes just
			// register the tokens.
			bool translate = (action == enmParsingTypes.enParseAndTranslateAndUpdateOnlyChanged);
			int codepage = (int)customFile.GetProperty(CustFileProperty.SRCENCODING);
			string source = File.ReadAllText(path, Encoding.GetEncoding(codepage));

			CPAIResource res = customFile.HandleResource("Data", relfilepath);
			// Without a resource nothing is tokenized and no target file is created.
			if (res == null)
				return 0;
			MatchCollection matches = MatchObjectPattern.Matches(source);
			StreamWriter finalstream = null;
			// Counts across the whole file, so the first name becomes token 0, the next token 1,
			// and so on.
			int tokenindex = 0;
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
				foreach (Match m_param in MatchParamPattern.Matches(param))
				{
					string part1 = m_param.Groups[1].Value;
					string part2 = m_param.Groups[2].Value;
					// Values are untagged before they become token text and tagged again when
					// written back.
					part2 = TagHelper.SimpleUntagString(part2);
					if (part1.ToLower() == "name")
					{
						CPAIToken token = res.GetToken(tokenindex++, true);
						token.SetProperty(enmTokenProperties.text, part2);
						token.SetProperty(enmTokenProperties.state, (int)enmTokenState.stateConsensus);
						res.HandleToken();
						if (translate)
						{
							// The param's group index is relative to the object's inner text, so
							// the object group's index is added: inner text at 100 and value at 20
							// within it gives 120 in the source.
							int copyFrom = m_obj.Groups[1].Index + m_param.Groups[2].Index;
							int copyNum = m_param.Groups[2].Length;
							finalstream.Write(source.Substring(writtenIndex, copyFrom - writtenIndex));
							string translatedData = token.GetProperty(enmTokenProperties.text, PropSelectionType.NewText).ToString();
							finalstream.Write(TagHelper.SimpleTagString(translatedData));
							// writtenIndex marks how far the source has been copied, so the
							// original value is skipped.
							writtenIndex = copyFrom + copyNum;
						}
					}
				}
			}
			if (translate)
			{
				// Copies everything after the last replaced value.
				finalstream.Write(source.Substring(writtenIndex));
				finalstream.Close();
				outstream.Finish();
			}

			return 0;
		}
	}
}
