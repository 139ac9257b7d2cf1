/*
 * Request state pairing a typed response with its HttpClient, and an overridable hook for adding
 * URL parameters.
 */
using System.Net.Http;

namespace CloudAccess
{
	public class LCRequest<T> : LCResponse<T>
	{
		public string request;
		public string uid;
		public HttpClient client;
	}

	public class LCRequestOptions
	{
		public virtual string appendParams(string url)
		{
			return url;
		}
	}


}
