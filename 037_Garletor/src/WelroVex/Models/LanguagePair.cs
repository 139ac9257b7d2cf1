using Newtonsoft.Json;

namespace WelroVex.Models
{
    /// <summary>A language pair of the classic cloud service, with the engine (domain) it is offered by.</summary>
    public class LanguagePair
    {
        [JsonProperty( PropertyName = "from" )]
        public LanguageCode From { get; set; }
        [JsonProperty( PropertyName = "to" )]
        public LanguageCode To { get; set; }
        [JsonProperty( PropertyName = "domainCode" )]
        public string DomainCode { get; set; }
        [JsonProperty( PropertyName = "domainDescription" )]
        public string DomainDescription { get; set; }
    }

    public class LanguageCode
    {
        [JsonProperty( PropertyName = "code" )]
        public string Code { get; set; }
        [JsonProperty( PropertyName = "name" )]
        public string Name { get; set; }
    }
}
