/*
 * Data for storing one translation: source and target text, language ids, project id and GloPath.
 */
using VelnoBex.Data;
using VelnoBex.Interfaces;

namespace VelnoBex.Data
{
    public class TranslationStoreData : ITranslationStoreData
    {
        public int ProjectId { get; set; }

        public string SrcStr { get; set; }
        public int SrcLang { get; set; }
        public int TrgLang { get; set; }

        public string GloPath { get; set; }
        public string TrgStr { get; set; }

        public TranslationStoreData()
        {}
    }
}
