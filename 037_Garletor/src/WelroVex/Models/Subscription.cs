using Newtonsoft.Json;

namespace WelroVex.Models
{
    /// <summary>The account's subscription as the classic cloud service returns it.</summary>
    public class Subscription
    {
        [JsonProperty( PropertyName = "currentSubscriptionDetails" )]
        public SubscriptionDetails CurrentSubscriptionDetails { get; set; }
    }
}
