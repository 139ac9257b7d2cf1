// Stand-in for the host application's UI thread: posted callbacks (background workers' progress and completion)
// run one after another, in the order they were posted, on one thread of their own.
using System.Collections.Concurrent;
using System.Threading;

namespace PassHost
{
    public class OrderedSynchronizationContext : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();

        public OrderedSynchronizationContext()
        {
            Thread thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach ((SendOrPostCallback callback, object state) in _queue.GetConsumingEnumerable())
                    callback(state);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _queue.Add((d, state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}
