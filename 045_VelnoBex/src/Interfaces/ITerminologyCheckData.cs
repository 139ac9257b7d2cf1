/*
 * Check request adding target text, check switches and a list of collected error messages.
 */
using System.Collections.Generic;

namespace VelnoBex.Interfaces
{
    public interface ITerminologyCheckData : ITMReqData
    {
        string TrgStr { get; set; }
        bool TermCheck { get; set; }
        bool BlockCheck { get; set; }
        bool CheckTarget { get; set; }
        List<string> ErrMsgList { get; set; }
    }
}
