using System.Text.RegularExpressions;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using Pass.HtmlTagging;

namespace BriteTia.Components
{
    /// <summary>
    /// This class implements the framework tagging extention object.
    /// </summary>
    public class TaggingComponent : Tagging
    {
        public override string TagString(string str, enmTagReasons reason, enmTagMode tagmode, int flags)
        {
            // When the host writes tadpole tags for anything other than saving state, the string
            // passes through unchanged.
            if (reason != enmTagReasons.TAG_STATESAVE && tagmode == enmTagMode.TAG_TADPOLE)
            {
                // Non-breaking space should be preserved during writing
                return str;
            }

            // On save, the "&nbsp;" entity is turned into the U+00A0 character before tagging.
            // UntagString does the reverse after untagging, so the two stay symmetric.
            if (reason == enmTagReasons.TAG_STATESAVE)
                str = Regex.Replace(str, "&nbsp;", "\u00A0", RegexOptions.IgnoreCase); // restore nbsp

            return TagHelper.CreateTaggedString(str, reason);
        }

        public override string UntagString(string tagstr, enmTagReasons reason, enmTagMode tagmode, int flags)
        {
            if (reason != enmTagReasons.TAG_STATESAVE && tagmode == enmTagMode.TAG_TADPOLE)
            {
                // Non-breaking space should be preserved during writing
                return tagstr;
            }

            var str = TagHelper.CreateUntaggedString(tagstr, reason);
            if (reason == enmTagReasons.TAG_STATESAVE)
                str = Regex.Replace(str, "\u00A0", "&nbsp;", RegexOptions.IgnoreCase); // protect nbsp

            return str;
        }
    }
}
