/*
 * Holds one parsed HTML attribute as a key, a value, an editable flag and a quotation style, all
 * fixed by the constructor and read-only afterwards; the tag serializer reads QuotationString to
 * rebuild the attribute text.
 */
namespace Pass.HtmlTagging
{
    public enum AttributeQuotation
    {
        None,
        Single,
        Double
    }
    public class HtmlAttribute
    {
        private string m_key;
        /// <summary>
        /// Null for an attribute written without '=', such as nowrap; the serializer then writes
        /// the key alone.
        /// </summary>
        private string m_value;
        private AttributeQuotation _quotation;

        /// <summary>
        /// Gives the quote character written around the value. None and Double both give a double
        /// quote, so an attribute parsed without quotes comes back quoted: size=2 is written as
        /// size="2".
        /// </summary>
        public string QuotationString
        {
            get
            {
                switch (_quotation)
                {
                    case AttributeQuotation.None:
                    case AttributeQuotation.Double:
                        return "\"";
                    case AttributeQuotation.Single:
                        return "'";
                    default:
                        return null;
                }
            }
        }
        private bool m_editable = true;
        public HtmlAttribute(string key, string value, bool editable, AttributeQuotation quotation)
        {
            m_key = key;
            m_value = value;
            m_editable = editable;
            _quotation = quotation;
        }
        public AttributeQuotation Quotation
        {
            get
            {
                return _quotation;
            }
        }
        public string Key
        {
            get
            {
                return m_key;
            }
        }
        public string Value
        {
            get
            {
                return m_value;
            }
        }
        public bool IsEditable
        {
            get
            {
                return m_editable;
            }
        }
    }
}
