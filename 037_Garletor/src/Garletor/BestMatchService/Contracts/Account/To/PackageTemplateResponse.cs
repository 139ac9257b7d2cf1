/*
 * Wraps one package template so that Newtonsoft.Json reads and writes it under the JSON key
 * "packageTemplate".
 */
using Garletor.BestMatchService.Contracts.Subscription;

namespace Garletor.BestMatchService.Contracts.Account.To
{
    using Newtonsoft.Json;

    public class PackageTemplateResponse
    {
        [JsonProperty(PropertyName = "packageTemplate")]
        public PackageTemplateContract PackageTemplate { get; set; }
    }
}
