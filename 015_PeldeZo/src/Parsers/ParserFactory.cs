/*
 * Picks the parser for a file extension, ignoring case and any leading dots, so ".ARB" gives an
 * ArbFileParser; unknown extensions give null and a null extension throws.
 */
using System;

namespace PeldeZo.Parsers
{
    internal static class ParserFactory
    {
        public static FileParser Get(string extension)
        {
            if (extension == null)
            {
                throw new NullReferenceException("extension");
            }

            switch (extension.ToLower().TrimStart('.'))
            {
                case "json":
                    return new JsonFileParser();

                case "resjson":
                    return new ResjsonFileParser();

                case "arb":
                    return new ArbFileParser();
                default:
                    return null;
            }
        }
    }
}
