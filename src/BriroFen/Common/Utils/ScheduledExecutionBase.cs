/*
 * Runs the abstract Execute once a day at the time of day given to the constructor. A thread-pool
 * loop waits for the next occurrence, calls Execute, and then waits again. Subclasses supply
 * Execute and may override CalculateNextExecutionTime to change how long each wait lasts. Start
 * begins the loop, and calling it again cancels the running loop's token before starting a new
 * loop. Dispose cancels the loop. Start must not be called after Dispose, because the token source
 * is then null. Exceptions from Execute are logged and the loop continues.
 */
using Common.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BriroFen.Common.Utils
{
    public abstract class ScheduledExecutionBase : IDisposable
    {
        private readonly TimeSpan time;
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private bool disposed;
        private bool running;

        public ScheduledExecutionBase(TimeSpan time)
        {
            this.time = time;
        }

        public virtual void Start()
        {
            if (running)
            {
                // Cancelling the old token makes the earlier worker leave its loop, so only one
                // loop keeps running.
                cancellationTokenSource.Cancel();
                cancellationTokenSource = new CancellationTokenSource();
            }

            running = true;

            // The token travels as the work item's state and is unboxed in Worker.
            _ = ThreadPool.QueueUserWorkItem(Worker, cancellationTokenSource.Token);
        }

        /// <summary>
        /// The token is taken once, so Dispose, which cancels it and drops its source, ends the loop
        /// at any moment without calling Execute or waiting again.
        /// </summary>
        private async void Worker(object state)
        {
            var token = (CancellationToken)state;
            while (!token.IsCancellationRequested)
            {
                await Waiter(token);

                try
                {
                    if (!token.IsCancellationRequested)
                        Execute();
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
        }

        private async Task Waiter(CancellationToken token)
        {
            try
            {
                // The delay is recomputed on every pass, so each execution schedules the next one.
                await Task.Delay(CalculateNextExecutionTime(), token);

                // This loop polls every 100 ms until the clock has reached the target time, so
                // Execute does not run early if the delay ends too soon. The polling ignores the
                // token, but the check before Execute still stops a cancelled run.
                while (DateTime.Now.TimeOfDay < time)
                    await Task.Delay(100);
            }
            catch (TaskCanceledException)
            {
                // Cancellation ends the wait normally instead of throwing. Worker then sees the
                // cancelled token and exits.
                running = false;
            }
        }

        protected abstract void Execute();

        protected virtual TimeSpan CalculateNextExecutionTime()
        {
            var now = DateTime.Now;
            // Only the hours, minutes and seconds of time are used. With time 07:30 and now 09:00,
            // today's 07:30 has passed, so tomorrow's is taken and the wait is 22:30:00.
            var nextDateTime = new DateTime(now.Year, now.Month, now.Day, time.Hours, time.Minutes, time.Seconds);

            if (nextDateTime <= now)
                nextDateTime = nextDateTime.AddDays(1);

            var nextExecutionTime = new TimeSpan(nextDateTime.Ticks - now.Ticks);
            Logger.Log($"Next execution time after {nextExecutionTime}");
            return nextExecutionTime;
        }

        #region Disposing

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The disposed flag is set first, so repeated calls do nothing. Only Dispose() calls this
        /// method, so disposing is always true.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;

                if (disposing)
                {
                    if (cancellationTokenSource != null)
                    {
                        cancellationTokenSource.Cancel();
                        cancellationTokenSource.Dispose();
                        cancellationTokenSource = null;
                    }
                }
            }
        }
        #endregion
    }
}
