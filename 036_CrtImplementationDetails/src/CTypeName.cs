/// <summary>
/// Pairs a type's name with the name of its base type.
/// </summary>
internal class CTypeName
{
    // Public Fields
    public string TypeName;
    public string BaseTypeName;

    // Constructor
    public CTypeName()
    {
    }
}
