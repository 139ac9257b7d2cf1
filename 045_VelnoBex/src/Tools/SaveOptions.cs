/*
 * Chooses between saving all entries or only active ones.
 */
namespace VelnoBex.Tools
{
    public enum SaveOptions
    {
        All,
        Active
    }
}
