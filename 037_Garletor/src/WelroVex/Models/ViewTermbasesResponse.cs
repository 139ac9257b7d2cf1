/*
 * Holds the termbases JSON array together with the separate totalCount number given in the
 * response.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelroVex.Models
{
    public class ViewTermbasesResponse
    {
        [JsonProperty( PropertyName = "totalCount" )]
        public long TotalCount { get; set; }
        [JsonProperty( PropertyName = "termbases" )]
        public List<Termbase> Termbases { get; set; }
    }
}
