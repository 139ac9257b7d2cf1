/*
 * Implemented in the Ver assembly; its result replaces the add-in definition's assembly file name.
 */
namespace Pass.AddIn.Framework
{
    public interface IAddInMultiVer
    {
        string GetAddInFileName();
    }
}
