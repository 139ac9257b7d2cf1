/*
 * Request data for fuzzy match and concordance searches, adding a minimum match, a result cap and
 * an int Cookie to the shared fields.
 */
using VelnoBex.Data;
using VelnoBex.Interfaces;

namespace VelnoBex.Data
{
    public class TranslationReqData : ITranslationReqData
    {
        public int ProjectId { get; set; }

        public string SrcStr { get; set; }
        public int SrcLang { get; set; }
        public int TrgLang { get; set; }
        public int MinMatch { get; set; }
        public int MaxCount { get; set; }
        public int Cookie { get; set; }

        public TranslationReqData()
        {}
    }
}
