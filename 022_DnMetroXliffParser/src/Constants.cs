/*
 * Names of custom properties that tokens carry from the XLIFF file.
 */
namespace DnMetroXliffParser
{
    static class Constants
    {
        public const string STRTRGElementState = "state";
    }
}
