using System.Runtime.Serialization;

namespace WelroVex
{
    /// <summary>Token reply of the retired translator hub's access control service.</summary>
    [DataContract]
    internal class MTHubAccessToken
    {
        [DataMember]
        public string access_token { get; set; }
        [DataMember]
        public string token_type { get; set; }
        [DataMember]
        public string expires_in { get; set; }
        [DataMember]
        public string scope { get; set; }
    }
}
