/*
 * Base for the table-of-contents and index parsers. It fixes the shared Parse signature, a
 * position/length pair and parameter kinds. It also holds two regexes: one captures the inner text
 * of each object element across lines, the other a param's name and value.
 */
using System.Text.RegularExpressions;

namespace BriteTia.Help
{
	abstract class AbstractHHParser
	{
		public abstract long Parse(HHPFileParser parser, HHPPathHelper pathhelper, string relfilepath, Pass.AddIn.Core.enmParsingTypes action,
			Pass.AddIn.Core.CPAICustomFile customFile);

		protected class Set
		{
			public int Position { get; set; }

			public int Length { get; set; }
		}

		protected enum HHParameterType
		{
			Unknown, Name, Local		// required HH file parameter types
		}

		protected Regex MatchObjectPattern =
			new Regex("<object.+?>(.+?)</object>", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);
		protected Regex MatchParamPattern = new Regex("<param name=\"(.+)\" value=\"(.+)\">", RegexOptions.IgnoreCase | RegexOptions.Compiled);
	}
}
