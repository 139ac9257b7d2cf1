/*
 * Request data for a terminology lookup, adding a minimum match and a long Cookie to the shared
 * request fields.
 */
using VelnoBex.Data;
using VelnoBex.Interfaces;

namespace VelnoBex.Data
{
    public class TerminologyReqData : ITerminologyReqData
    {
        public int ProjectId { get; set; }

        public string SrcStr { get; set; }
        public int SrcLang { get; set; }
        public int TrgLang { get; set; }
        public int MinMatch { get; set; }
        public long Cookie { get; set; }

        public TerminologyReqData()
        {}
    }
}
