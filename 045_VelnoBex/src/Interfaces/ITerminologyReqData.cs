/*
 * Terminology request adding a minimum match and a long cookie.
 */
namespace VelnoBex.Interfaces
{
    public interface ITerminologyReqData : ITMReqData
    {
        int MinMatch { get; set; }
        long Cookie { get; set; }
    }
}
