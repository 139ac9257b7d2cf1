/*
 * Search request adding a minimum match, a result cap and an int cookie.
 */
using VelnoBex.Data;

namespace VelnoBex.Interfaces
{
    public interface ITranslationReqData : ITMReqData
    {
        int MinMatch { get; set; }
        int MaxCount { get; set; }
        int Cookie { get; set; }
    }
}
