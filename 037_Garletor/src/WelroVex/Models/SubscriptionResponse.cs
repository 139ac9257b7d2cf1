/*
 * Wraps the single subscription JSON property in a response object.
 */
using Newtonsoft.Json;

namespace WelroVex.Models
{
    public class SubscriptionResponse
    {
        [JsonProperty( PropertyName = "subscription" )]
        public Subscription Subscription { get; set; }
    }
}
