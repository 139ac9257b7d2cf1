/*
 * Holds a response's language pair and its list of translation results, plus a separate class of
 * count statistics.
 */
using System.Collections.Generic;
using Garletor.BestMatchService.Contracts.Translation.V2;

namespace Garletor.BestMatchService.Contracts.MTProxy.To.V2
{
    public class TranslationResponse
    {
        public LanguagePairContract LanguagePair { get; set; }
        public IList<TranslationResultContract> Results { get; set; }
    }

    public class StatisticsContract
    {
        /// <summary>
        /// Score is typed object, so any JSON value, whether a number, a string or a nested object,
        /// fits it.
        /// </summary>
        public object Score { get; set; }
        public int OutputByteCount { get; set; }
        public int CharCount { get; set; }
        public int WordCount { get; set; }
        public int ByteCount { get; set; }
        public int OutputWordCount { get; set; }
    }
}
