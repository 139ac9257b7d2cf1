namespace DnDotNet
{
	/// <summary>Result codes of the parse steps (IResource.Parse, ToFromPassolo, GenerateTarget): 0 is success.</summary>
	internal static class Defines
	{
		internal const long ELNEMEX_ERROR_NONE = 0;
	}
}
