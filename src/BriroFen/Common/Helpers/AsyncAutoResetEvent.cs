using System.Collections.Generic;
using System.Threading.Tasks;

//golden rule in async is that there are no thread or synchonicity gurantees because tasks are distributed onto a thread pool
namespace BriroFen.Common.Helpers
{
    /// <summary>
    /// Async auto-reset event: each Set releases at most one waiter, and waiters are released in
    /// arrival order.
    /// </summary>
    public class AsyncAutoResetEvent
    {
        /// <summary>
        /// A task just for return purposes
        /// </summary>
        private static readonly Task completed = Task.FromResult(true);
        private readonly Queue<TaskCompletionSource<bool>> waits = new Queue<TaskCompletionSource<bool>>();
        private bool doSignal;

        public Task WaitAsync()
        {
            lock (waits)
            {
                // A signal stored by a Set that found no waiter is consumed here, so this caller
                // continues at once.
                if (doSignal)
                {
                    doSignal = false;
                    return completed;
                }

                var tcs = new TaskCompletionSource<bool>();
                waits.Enqueue(tcs);
                return tcs.Task;
            }
        }

        /// <summary>
        /// set task as an event and be triggered
        /// </summary>
        public void Set()
        {
            TaskCompletionSource<bool> toComplete = null;
            lock (waits)
            {
                if (waits.Count > 0)
                {
                    toComplete = waits.Dequeue();
                }
                else if (!doSignal)
                {
                    // Signals do not add up. Several Sets with no waiter release only one later
                    // WaitAsync.
                    doSignal = true;
                }
            }

            // Completed outside the lock, so continuations that run synchronously on SetResult do
            // not run while the lock is held.
            if (toComplete != null)
            {
                toComplete.SetResult(true);
            }
        }
    }
}
