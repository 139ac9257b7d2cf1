using System;
using System.IO;
using System.Net;

namespace WelroVex.Forms
{
    /// <summary>
    /// Access tokens of the translator service, issued for the subscription key; a token is reused for
    /// five minutes (it lives ten).
    /// </summary>
    internal class AzureAuthToken
    {
        private static readonly TimeSpan TokenCacheDuration = new TimeSpan(0, 5, 0);

        private readonly string _subscriptionKey;
        private readonly string _serviceUrl;
        private string _storedToken;
        private DateTime _storedTokenTime = DateTime.MinValue;

        public AzureAuthToken(string subscriptionKey, string serviceUrl)
        {
            _subscriptionKey = subscriptionKey;
            _serviceUrl = serviceUrl;
        }

        public string GetAccessToken()
        {
            if (string.IsNullOrEmpty(_subscriptionKey))
                throw new InvalidOperationException("No subscription key.");
            if (_storedToken != null && DateTime.Now - _storedTokenTime < TokenCacheDuration)
                return _storedToken;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_serviceUrl);
            request.Method = "POST";
            request.ContentLength = 0;
            request.Headers.Add("Ocp-Apim-Subscription-Key", _subscriptionKey);
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                _storedToken = reader.ReadToEnd();
            _storedTokenTime = DateTime.Now;
            return _storedToken;
        }
    }
}
