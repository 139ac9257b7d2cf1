/*
 * Picks the parser for a stored resource: XamlParser for the Xaml format, BamlParser for every
 * other format.
 */
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    public class ParserFactory
    {
        public static IWpfParser GetParser(IDotNetStream data, SupportedFormats format)
        {
            if (format == SupportedFormats.Xaml)
            {
                return new XamlParser(data);
            }
            return new BamlParser(data);
        }
    }
}
