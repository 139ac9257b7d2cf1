/*
 * Job that builds a connection's index on a BackgroundWorker and can reset it.
 */
using System.ComponentModel;

using VelnoBex.Data;

namespace VelnoBex.Interfaces
{
    public interface ITMCreateJob
    {
        TMType TMCreateType { get; }
        ITMConnection Connection { get; }
        bool Execute(BackgroundWorker worker);
        bool ResetTM();
    }
}
