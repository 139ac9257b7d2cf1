namespace DnDotNet.Tools
{
    // Parse sugession for multiple parsers is combined in this file

    class ParserSuggestion
    {
        /// <summary>
        /// These are fixed integer ids for the kinds of parser input. A value stored elsewhere
        /// relies on these numbers staying the same.
        /// </summary>
        public const int Assembly           = 0;
        public const int SatelliteAssembly  = 1;
        public const int ResXResource       = 2;
        public const int ResWResource       = 3;
    }
}
