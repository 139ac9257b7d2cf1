/*
 * Integer identifiers for two targets: Android strings and the APK.
 */
namespace BelviVel
{
    internal class TargetFilePath
    {
        internal const int AndroidStrings = 0;
        internal const int AndroidAPK = 1;
    }
}
