/*
 * Enumerates the two WPF framework versions handled: 3.0 and 4.0.
 */
namespace Pass.BamlParser
{
	public enum WPFFramework
	{
			Framework30,
			Framework40
	}
}
