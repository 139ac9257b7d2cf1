/*
 * Maps each key of the languageExpertise JSON object to its list of verticals.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelroVex.Models
{
    public class ViewLanguageExpertiseResponse
    {
        [JsonProperty( PropertyName = "languageExpertise" )]
        public Dictionary<string, List<Vertical>> LanguageExpertise { get; set; }
    }
}
