/*
 * Lifecycle states of a connection's index, from NoIndex through Error.
 */
namespace VelnoBex.Data
{
    public enum TMState
    {
        Unknown,
        NoIndex,
        Indexing,
        Indexed,
        Opened,
        Closed,
        Invalid,
        Error
    }
}
