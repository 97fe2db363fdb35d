/*
 * Runs an action on the thread pool under one shared cancellation source, so callers can start
 * work, cancel it and dispose it. Run starts the work without waiting, RunAndGet awaits it, and
 * both replace currentTask, the task Cancel looks at. After the action returns, a requested
 * cancellation makes the task end as cancelled; the action can stop earlier by calling
 * CancelationCheck. The source is created once, so after one cancellation every later run on the
 * same instance is cancelled too.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BriroFen.Common.Helpers
{
    public class RunTask : IDisposable
    {
        CancellationTokenSource cancellationTokenSource;
        // Kept apart from its source, which Dispose drops while a run may still read the token.
        CancellationToken cancellationToken;
        Task currentTask;
        bool disposed;

        public RunTask()
        {
            cancellationTokenSource = new CancellationTokenSource();
            cancellationToken = cancellationTokenSource.Token;
        }

        public RunTask(Action cancelAction): this()
        {
            // cancelAction runs when the source is cancelled, whether through Cancel or Dispose.
            cancellationTokenSource.Token.Register(cancelAction);
        }

        public void  Run(Action runAction)
        {
            // Passing the token to Task.Run means a run started after cancellation never calls
            // runAction; the throw after it marks the task Canceled rather than faulted.
            currentTask = Task.Run(() =>
            {
                runAction();
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

            }, cancellationToken);
           

        }

        /// <summary>
        /// Same as Run but awaited, so an exception from runAction reaches the caller, and a
        /// cancellation arrives as a TaskCanceledException.
        /// </summary>
        public async Task RunAndGet(Action runAction)
        {
            currentTask = Task.Run(() =>
            {
                runAction();
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

            }, cancellationToken);


           await currentTask;

        }

        /// <summary>
        /// Throws OperationCanceledException once cancellation is requested; called from inside a
        /// running action it ends that run early.
        /// </summary>
        public void CancelationCheck()
        {
            if (cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        public void Cancel()
        {
            // Only signals while a run is in progress; calling Cancel before any Run, or after the
            // last one finished, does nothing and does not trigger cancelAction.
            if (currentTask != null && !currentTask.IsCompleted && !currentTask.IsCanceled)
            {
                cancellationTokenSource.Cancel();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    disposed = true;
                    if (cancellationTokenSource != null)
                    {
                        // Cancels any running task, firing cancelAction, before the source is
                        // released.
                        Cancel();
                        cancellationTokenSource.Dispose();
                        cancellationTokenSource = null;
                    }
                }
            }
        }
    }
}
