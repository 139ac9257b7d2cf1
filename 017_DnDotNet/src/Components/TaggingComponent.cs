using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System.Text.RegularExpressions;

using DotNetCoreSupport.Common;
using DnDotNet.Editor;
using DnDotNet.Parser.WFParser;

namespace DnDotNet.Components
{
	class TaggingComponent : Tagging
	{
		public override string TagString(string str, enmTagReasons reason, enmTagMode tagmode, int flags)
		{
			// Passes the string through unchanged unless it is in a scripting context or the mode
			// is not full-context.
			if (!(reason == enmTagReasons.InAScriptingContext || tagmode != enmTagMode.fullcontextmode))
			{
				return str;		
			}
			if (reason == enmTagReasons.InAScriptingContext)
			{
				// "&nbsp;" in any letter case becomes U+00A0 before tagging, so a tag pass does
				// not split the entity.
				str = Regex.Replace(str, "&nbsp;", "\u00A0", RegexOptions.IgnoreCase);
			}
			
			return TagHelper.CreateTaggedString(str);
		}

		public override string UntagString(string tagstr, enmTagReasons reason, enmTagMode tagmode, int flags)
		{
			if (!(reason == enmTagReasons.InAScriptingContext || tagmode != enmTagMode.fullcontextmode))
			{
				return tagstr;
			}

			string myResult = TagHelper.CreateUntaggedString(tagstr);

			// Untagging restores the entity in lower case only, so "&NBSP;" comes back as
			// "&nbsp;".
			if (reason == enmTagReasons.InAScriptingContext)
			{
				myResult = Regex.Replace(myResult, "\u00A0", "&nbsp;", RegexOptions.IgnoreCase);
			}
			return myResult;
		}
	}
}
