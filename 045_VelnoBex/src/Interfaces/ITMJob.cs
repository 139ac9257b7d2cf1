/*
 * Base job contract: the job's kind, plus a way to report failure.
 */
using VelnoBex.Data;

namespace VelnoBex.Interfaces
{
    public interface ITMJob
    {
        TMJobType Type { get; }
        void Failed(string message);
    }
}
