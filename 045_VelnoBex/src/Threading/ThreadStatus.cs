/*
 * States a worker thread can report, each with a fixed numeric value.
 */
namespace VelnoBex.Threading
{
    public enum ThreadStatus
    {
        Init = 0,
        Aborted = 1,
        Aborting = 2,
        Complete = 3,
        Overdue = 4,
        Running = 5,
        Waiting = 6,
    }
}
