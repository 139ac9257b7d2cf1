/*
 * Request body for a text translation: the text, its from and to languages, a domain code, and a
 * list of termbase ids, serialized under the camelCase JSON names shown.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelroVex.Models
{
    public class TranslationPostParam
    {
        [JsonProperty( PropertyName = "text" )]
        public string Text { get; set; }
        [JsonProperty( PropertyName = "from" )]
        public string From { get; set; }
        [JsonProperty( PropertyName = "to" )]
        public string To { get; set; }
        [JsonProperty( PropertyName = "domainCode" )]
        public string DomainCode { get; set; }
        [JsonProperty( PropertyName = "termbaseIds" )]
        public IList<string> TermbaseIds { get; set; }
    }
}
