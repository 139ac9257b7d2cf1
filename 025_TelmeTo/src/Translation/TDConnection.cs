using Com.Idiominc.Webservices.Client;
using Com.Idiominc.Webservices.Client.Linguistic;
using Com.Idiominc.Webservices.Client.Tm;
using Com.Idiominc.Webservices.Data;
using Com.Idiominc.Webservices.Client.Td;
using TelmeTo.Data;

namespace TelmeTo.Translation
{
    /// <summary>
    /// Connections to TMs and TDs used to perform term lookups.
    /// </summary>
    public class TDConnection
    {
        public WSTd TD { get; set; }
        public WSLanguage SrcLang { get; set; }
        public WSLanguage TrgLang { get; set; }
        public TDSettings Settings { get; set; }
        public bool Active { get; set; }      // true if ready to use for term lookups
    }
}
