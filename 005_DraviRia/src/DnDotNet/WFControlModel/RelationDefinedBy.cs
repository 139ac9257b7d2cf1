/*
 * Lists how a relation is defined: assignment, constructor pattern, add method, or Unknown.
 */
namespace DnDotNet.WFControlModel
{
    public enum RelationDefinedBy
    {
        Assignment,
        ConstructorPattern,
        AddMethod,
        Unknown
    }
}
