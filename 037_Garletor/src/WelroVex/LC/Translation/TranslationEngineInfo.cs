/*
 * Holds the engine data needed to send a request, and converts it to and from a ';'-separated
 * definition string so the selection can be saved as text.
 */
using System.Linq;

namespace WelroVex.LC.Translation
{
    public class TranslationEngineInfo
    {
        public string Id;
        public string SourceCultureName;
        public string TargetCultureName;
        public bool IsNMT;
        private const char Separator = ';';

        public TranslationEngineInfo(LCTranslationEngine engine)
        {
            Id = engine.EngineId;
            SourceCultureName = engine.SourceCultureName;
            TargetCultureName = engine.TargetCultureName;
            IsNMT = engine.IsNMT;
        }

        public TranslationEngineInfo(string engineDefinition)
        {
            // For example "e1;en-US;de-DE;1" gives Id e1, the two culture names, and IsNMT true;
            // with fewer than three parts, the indexing throws.
            var arr = engineDefinition.Split(Separator);
            Id = arr[0];
            SourceCultureName = arr[1];
            TargetCultureName = arr[2];
            if (arr.Count() < 4)
                IsNMT = false;
            else
                IsNMT = arr[3] == "1";
        }

        /// <summary>
        /// Always writes four parts with a trailing "0" or "1", so the output round-trips through
        /// the parsing constructor.
        /// </summary>
        public string GetDefinition()
        {
            return (Id + Separator + SourceCultureName + Separator + TargetCultureName + Separator) + (IsNMT ? "1" : "0");
        }
    }
}
