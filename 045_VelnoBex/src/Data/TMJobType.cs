/*
 * Kinds of work item a translation memory job can carry.
 */
namespace VelnoBex.Data
{
    public enum TMJobType
    {
        TMCreate,
        TMOpen,
        FuzzyMatch,
        Concordance,
        StoreTrans,
        Terminology,
        AutoTranslate
    }
}
