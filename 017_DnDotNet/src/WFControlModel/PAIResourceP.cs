/*
 * Wraps a CPAIResource and forwards property and token calls to it. GetToken wraps each returned
 * token in a CPAIToken2 and returns null when the resource gives no token.
 */
using Pass.AddIn.Core;

namespace DnDotNet.WFControlModel
{
	public class PAIResourceP
	{
		public CPAIResource Resource { get; private set; }
		public PAIResourceP(CPAIResource resource)
		{
			this.Resource = resource;
		}
		public object GetProperty(enmDefaultResourceProperties prop)
		{
			return Resource.GetProperty(prop);
		}
		public CPAIToken2 GetToken(int index, bool forUpdate)
		{
			CPAIToken token = Resource.GetToken(index, forUpdate);
			if (token == null)
				return null;
			return new CPAIToken2(token);
		}
		public int SetProperty(enmResourceProperties name, int value)
		{
			return Resource.SetProperty(name, value);
		}
		public int HandleToken()
		{
			return Resource.HandleToken();
		}
	}
}
