using System.Xml;

namespace BelviVel
{
    /// <summary>
    /// XmlDocument that stamps every element and attribute it creates with the reader's current
    /// line and column, so nodes can later be traced back to their place in the source file.
    /// </summary>
    public class XmlDocumentEx : System.Xml.XmlDocument
    {
        IXmlLineInfo lineInfo;

        public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            // Position is read from the reader at creation time, which is the node's start while
            // the document is loading.
            XmlElementEx elem = new XmlElementEx(prefix, localName, namespaceURI, this, lineInfo);
            return elem;
        }

        public override XmlAttribute CreateAttribute(string prefix, string localName, string namespaceURI)
        {
            XmlAttributeEx attr = new XmlAttributeEx(prefix, localName, namespaceURI, this, lineInfo);
            return attr;
        }

        public override void Load(XmlReader reader)
        {
            // Captured only for the duration of Load; the finally block clears it so nodes created
            // afterwards by code get no line info instead of a stale position.
            this.lineInfo = reader as IXmlLineInfo;
            try
            {
                base.Load(reader);
            }
            finally
            {
                this.lineInfo = null;
            }
        }
    }

    /// <summary>
    /// Gets the line info for the specified node.
    /// </summary>
    public class XmlElementEx : System.Xml.XmlElement, IXmlLineInfo
    {
        int lineNumber;
        int linePosition;
        bool hasLineInfo;

        /// <summary>
        /// Copies line and column once; a null lineInfo leaves HasLineInfo false and both values
        /// zero.
        /// </summary>
        internal XmlElementEx(string prefix, string localName, string namespaceURI, System.Xml.XmlDocument doc, System.Xml.IXmlLineInfo lineInfo)
            : base(prefix, localName, namespaceURI, doc)
        {
            if (lineInfo != null)
            {
                this.lineNumber = lineInfo.LineNumber;
                this.linePosition = lineInfo.LinePosition;
                this.hasLineInfo = true;
            }
        }

        public bool HasLineInfo()
        {
            return this.hasLineInfo;
        }

        public int LineNumber
        {
            get { return this.lineNumber; }
        }

        public int LinePosition
        {
            get { return this.linePosition; }
        }
    }

    /// <summary>
    /// Gets the line info for the specified attribute.
    /// </summary>
    public class XmlAttributeEx : System.Xml.XmlAttribute, IXmlLineInfo
    {
        int lineNumber;
        int linePosition;
        bool hasLineInfo;

        /// <summary>
        /// Same capture rule as for elements: without a reader during Load, the attribute reports
        /// no line info.
        /// </summary>
        internal XmlAttributeEx(string prefix, string localName, string namespaceURI, System.Xml.XmlDocument doc, System.Xml.IXmlLineInfo lineInfo)
            : base(prefix, localName, namespaceURI, doc)
        {
            if (lineInfo != null)
            {
                this.lineNumber = lineInfo.LineNumber;
                this.linePosition = lineInfo.LinePosition;
                this.hasLineInfo = true;
            }
        }

        public bool HasLineInfo()
        {
            return this.hasLineInfo;
        }

        public int LineNumber
        {
            get { return this.lineNumber; }
        }

        public int LinePosition
        {
            get { return this.linePosition; }
        }
    }

    /// <summary>
    /// Extension methods the parser uses on the values it reads and on the strings it hands to the host.
    /// </summary>
    internal static class XmlExtensions
    {
        /// <summary>
        /// True when the text holds an apostrophe that is not escaped by a backslash (Android needs \').
        /// </summary>
        internal static bool ContainsUnescapedApostrophe(this string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != '\'')
                    continue;
                int backslashes = 0;
                for (int j = i - 1; j >= 0 && text[j] == '\\'; j--)
                    backslashes++;
                if (backslashes % 2 == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Stores where the element stands in the source file (line, column of its '&lt;', length of its
        /// markup) with the string, for the source display. An element without line info sets nothing.
        /// </summary>
        internal static void SetHighlightInfo(this Pass.AddIn.Core.CPAIToken token, XmlElementEx element)
        {
            if (element == null || !element.HasLineInfo())
                return;
            token.SetProperty(HighlightInfo.Line, element.LineNumber);
            token.SetProperty(HighlightInfo.Column, element.LinePosition - 1);
            token.SetProperty(HighlightInfo.Length, element.OuterXml.Length);
        }
    }
}
