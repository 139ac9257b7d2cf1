/*
 * Holds meta tags as lists of MetaAttribute name and value pairs. HasNameAttribute returns the
 * value of the first attribute called name in any case, while FindTagsByAttribute matches
 * attribute names exactly.
 */
using System;
using System.Collections.Generic;

namespace Pass.HtmlEditor
{
    public class MetaTag
    {
        List<MetaAttribute> _attributes;
        public MetaTag()
        {
            _attributes = new List<MetaAttribute>();
        }
        public List<MetaAttribute> Attributes { get { return _attributes; } }

        public bool HasNameAttribute(out string val)
        {
            val = null;
            foreach (var t in Attributes)
            {
                if (t.Name.ToLower() == "name")
                {
                    val = t.Value;
                    return true;
                }
            }
            return false;
        }
    }

    public class MetaTagCollection : List<MetaTag>
    {
        public List<MetaTag> FindTagsByAttribute(string attribute)
        {
            List<MetaTag> retVal = new List<MetaTag>();
            foreach(MetaTag tag in this)
            {
                foreach(MetaAttribute metaAttribute in tag.Attributes)
                {
                    // A tag is added once per matching attribute, so a tag carrying that attribute
                    // twice appears twice.
                    if (metaAttribute.Name == attribute)
                        retVal.Add(tag);
                }
            }
            return retVal;
        }
    }
}
