/// <summary>
/// Empty class used only as a type whose assembly can be looked up.
/// </summary>
internal class __thisassembly
{
    // Constructor
    public __thisassembly()
    {
    }
}
