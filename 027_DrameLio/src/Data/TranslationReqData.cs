/*
 * Holds the data passed to translation-memory calls. A lookup request carries a minimum match, a
 * maximum count, a cookie and the source text. A store request carries target text, a user name
 * and custom properties. Both give languages as integers.
 */
namespace DrameLio.Data
{
    public class TranslationReqData :  DrameLio.Contracts.ITranslationReqData, DrameLio.Contracts.ITMSearchReqData
    {
        public int MinimumMatch { get; set; }
        public int MaximumCount { get; set; }
        public int Cookie { get; set; }
        public string SourceString { get; set; }
        public int SourceLanguage { get; set; }
        public int TargetLanguage { get; set; }
        public TranslationReqData() { }
    }

    public class TranslationStoreData :  DrameLio.Contracts.ITranslationStoreData, DrameLio.Contracts.ITMSearchReqData
    {
        public string TargetString { get; set; }
        public string SourceString { get; set; }
        public int SourceLanguage { get; set; }
        public int TargetLanguage { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// A list of pairs rather than a dictionary, so keys may repeat and order is kept.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> CustomProperties { get; set; }
        public TranslationStoreData() { }
    }

}
