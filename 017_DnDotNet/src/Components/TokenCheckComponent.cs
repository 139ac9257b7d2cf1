using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using DnDotNet.Checks.WFChecks;

namespace DnDotNet.Components
{
	/// <summary>
	/// The host's token-check call: each resource of the .NET parser is checked once, when the host
	/// begins checking its strings (placeholders and mnemonics of string tables, form layout, menu
	/// shortcuts, BAML elements); findings go to the checker's ErrorOutput.
	/// </summary>
	public class TokenCheckComponent : TokenCheck
	{
		public override uint BeginCheckTokens(CPAIResource resource, CPAITokenCheck checker)
		{
			return new CheckResource().Check(resource, checker);
		}
	}
}
