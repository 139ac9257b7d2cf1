/*
 * Declares a delegate that hands a translation-memory search job to a receiver.
 */
using DrameLio.Contracts;

namespace DrameLio
{
    public delegate void SetTMJobHandler(ITMSearchJob tmJob);
}
