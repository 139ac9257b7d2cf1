using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace WelroVex
{
    /// <summary>Builds and sends the providers' web requests; a failed request throws WebException.</summary>
    internal class HttpRequestHandler
    {
        /// <summary>
        /// Headers are added as given; a body is sent as UTF-8, as JSON for REST requests and for
        /// the JSON services alike.
        /// </summary>
        public HttpWebRequest CreateWebRequest(string url, NameValueCollection headers, string method, string body = null, bool isRestRequest = true)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            if (headers != null)
                foreach (string key in headers.AllKeys)
                    request.Headers.Add(key, headers[key]);
            if (isRestRequest)
                request.Accept = "application/json";
            if (!string.IsNullOrEmpty(body))
            {
                byte[] data = Encoding.UTF8.GetBytes(body);
                request.ContentType = "application/json; charset=utf-8";
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
            }
            return request;
        }

        public string HandleWebRequest(HttpWebRequest request)
        {
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
