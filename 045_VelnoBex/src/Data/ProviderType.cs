/*
 * Kinds of source a translation lookup can draw from, including Unknown.
 */
namespace VelnoBex.Data
{
    public enum ProviderType
    {
        Unknown,
        CommonGlossary,
        ProjectGlossary,
        Project
    }
}
