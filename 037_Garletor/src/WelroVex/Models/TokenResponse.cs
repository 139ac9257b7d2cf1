/*
 * Wraps the single token string from a JSON token property.
 */
using Newtonsoft.Json;

namespace WelroVex.Models
{
    public class TokenResponse
    {
        [JsonProperty( PropertyName = "token" )]
        public string Token { get; set; }
    }
}
