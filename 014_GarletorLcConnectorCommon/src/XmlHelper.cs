using System;

namespace Garletor.Lc.Connector.Common
{
    /// <summary>
    /// Generic helper method for XMl manipulation.
    /// </summary>
    public static class XmlHelper
    {
        private const string InvalidResponseHeader = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
        private const string InvalidResponseHeaderNewLine = "\r\n";

        /// <summary>
        /// Removes unwanted and unreadable data from response content. It might
        /// arise due to environment character encoding.
        /// </summary>
        /// <param name="xmlContent">The complete content of response.</param>
        /// <returns>Normalize xml content.</returns>
        public static string RemoveInvalidHeader(string xmlContent)
        {
            // The lower-cased header is removed first, then the exact one, so both casings of the
            // declaration disappear anywhere in the content.
            var normalizedXmlContent = xmlContent.Replace(InvalidResponseHeader.ToLower(), string.Empty);
            normalizedXmlContent = normalizedXmlContent.Replace(InvalidResponseHeader, string.Empty);
            // Only one leading CRLF left behind by the removed declaration is stripped; further
            // blank lines stay.
            if (normalizedXmlContent.StartsWith(InvalidResponseHeaderNewLine))
            {
                normalizedXmlContent = normalizedXmlContent.Remove(0, InvalidResponseHeaderNewLine.Length);
            }

            return normalizedXmlContent;
        }
    }
}
