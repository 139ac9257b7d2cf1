// Written from its callers (HtmlParser, MetaTagCollection, 029's ResourceHandler): one name/value pair of a meta tag.
namespace Pass.HtmlEditor
{
    public class MetaAttribute
    {
        public MetaAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
