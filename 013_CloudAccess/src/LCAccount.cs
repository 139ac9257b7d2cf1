/*
 * Account records as the cloud service returns them, plus the validated sign-in result: the
 * selected account and all available accounts.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CloudAccess
{
	public class LCAccount
	{
		public string id { get; set; }
		public string name { get; set; }
		public string languageCloudUIBaseUrl { get; set; }
		[JsonIgnore]
		public string DisplayName { get { return name; } }

		public string GetURL()
		{
			return languageCloudUIBaseUrl;
			
		}

	}

	public class LCValidatedAcount
	{
		public LCAccount Account;
		public List<LCAccount> Accounts;
	}

}
