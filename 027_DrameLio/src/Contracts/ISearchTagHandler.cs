using Garletor.LanguagePlatform.Core;
using System.Globalization;

namespace DrameLio.Contracts
{
    /// <summary>
    /// Converts between Passolo PTX strings and GARLETOR segments so that tagged text can be searched.
    /// </summary>
    public interface ISearchTagHandler
    {
        Segment SearchSegment { get; }
        /// <summary>
        /// Builds SearchSegment from the PTX string and returns false if that fails.
        /// </summary>
        bool CreateSegmentFromPTX(string searchString, CultureInfo culture);
        string GetPTXFromSegment(Segment segment);
    }
}
