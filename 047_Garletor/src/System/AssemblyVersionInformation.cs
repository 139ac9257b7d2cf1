/*
 * Gathers the product name, version strings and a COM visibility flag as internal compile-time
 * constants.
 */
namespace System
{
	internal static class AssemblyVersionInformation
	{
		internal const string AssemblyProduct = "GroupShareKit";
		internal const string AssemblyVersion = "1.2.0";
		internal const string AssemblyFileVersion = "1.2.0";
		internal const bool ComVisible = false;
	}
}
