/*
 * Maps subscription JSON fields onto camelCase-named properties. The two lists are untyped, so
 * Json.NET fills them with generic JSON objects. A missing date property leaves DateTime.MinValue,
 * while the nullable limits stay null when absent.
 */
using Newtonsoft.Json;
using System;
using System.Collections;

namespace WelroVex.Models
{
    public class SubscriptionDetails
    {
        [JsonProperty( PropertyName = "packageTemplateId" )]
        public string PackageTemplateId { get; set; }
        [JsonProperty( PropertyName = "anniversary" )]
        public DateTime Anniversary { get; set; }
        [JsonProperty( PropertyName = "verticalSubscriptionDetailsList" )]
        public IList VerticalSubscriptionDetailsList { get; set; }
        [JsonProperty( PropertyName = "termbaseSubscriptionDetailsList" )]
        public IList TermbaseSubscriptionDetailsList { get; set; }
        [JsonProperty( PropertyName = "startDate" )]
        public DateTime StartDate { get; set; }
        [JsonProperty( PropertyName = "endDate" )]
        public DateTime EndDate { get; set; }
        [JsonProperty( PropertyName = "extraUsageAmountLimit" )]
        public long? ExtraUsageAmountLimit { get; set; }
        [JsonProperty( PropertyName = "extraUsageCharacterLimit" )]
        public long? ExtraUsageCharacterLimit { get; set; }
    }
}
