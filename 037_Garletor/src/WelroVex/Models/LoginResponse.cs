using Newtonsoft.Json;

namespace WelroVex.Models
{
    /// <summary>Reply of the classic cloud service's login: the session id.</summary>
    public class LoginResponse
    {
        [JsonProperty( PropertyName = "token" )]
        public string Token { get; set; }
    }

    /// <summary>Reply of the classic cloud service's translation of one text.</summary>
    public class SingleTranslationResponse
    {
        [JsonProperty( PropertyName = "translation" )]
        public string Translation { get; set; }
    }
}
