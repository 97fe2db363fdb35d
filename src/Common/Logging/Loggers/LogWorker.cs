using Common.Logging.LogWriters;
using Common.Logging.Models;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Common.Logging.Loggers
{
    /// <summary>
    /// Single consumer: one long-running task drains the queue, so LogWriter.Write is called from
    /// that thread only.
    /// </summary>
    internal class LogWorker
    {
        public LogWriterBase LogWriter { get; set; }

        private BlockingCollection<LogEntryModel> logEntries = new BlockingCollection<LogEntryModel>();
        private volatile bool isRunning = false;
        private Task myLongRunningTask;

        public void AddLog(LogEntryModel logEntryModel)
        {
            // Entries added after Stop are dropped without an error.
            if (!logEntries.IsAddingCompleted)
            {
                try
                {
                    logEntries.Add(logEntryModel);
                }
                catch (InvalidOperationException)
                {
                    // Stop completed the collection after the check above.
                }
            }
        }

        public void Start()
        {
            isRunning = true;
            myLongRunningTask = new Task
            (
                () =>
                {
                    // The queue is read at least once, so entries added before a Stop that comes
                    // before this thread runs are still written.
                    do
                    {
                        try
                        {
                            // Blocks while the queue is empty, and ends only after CompleteAdding
                            // once the queue is drained. If a write throws, that entry is lost,
                            // and the enumeration restarts only while isRunning is true.
                            foreach (var log in logEntries.GetConsumingEnumerable())
                            {
                                LogWriter.Write(log);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    while (isRunning);
                },
                TaskCreationOptions.LongRunning
            );
            myLongRunningTask.Start();
        }

        public void Stop()
        {
            isRunning = false;
            // isRunning is cleared first so the loop does not restart once the drained enumeration
            // ends.
            logEntries.CompleteAdding();
            // Waits until the entries still queued are written.
            myLongRunningTask?.Wait();
        }
    }
}
