/*
 * Token property names for source positions, hidden from property lists and read by
 * TextDisplayInfo.
 */
namespace PeldeZo
{
    static class PropertyNames
    {
        internal const string Line = "Line";
        internal const string Column = "Column";
        internal const string Length = "Length";
    }
}
