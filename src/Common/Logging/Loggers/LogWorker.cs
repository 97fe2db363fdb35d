using Common.Logging.LogWriters;
using Common.Logging.Models;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Common.Logging.Loggers
{
    internal class LogWorker
    {
        public LogWriterBase LogWriter { get; set; }

        private BlockingCollection<LogEntryModel> logEntries = new BlockingCollection<LogEntryModel>();
        private volatile bool isRunning = false;

        public void AddLog(LogEntryModel logEntryModel)
        {
            if (!logEntries.IsAddingCompleted)
            {
                logEntries.Add(logEntryModel);
            }
        }

        public void Start()
        {
            isRunning = true;
            Task myLongRunningTask = new Task
            (
                () =>
                {
                    while (isRunning)
                    {
                        try
                        {
                            foreach (var log in logEntries.GetConsumingEnumerable())
                            {
                                LogWriter.Write(log);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                },
                TaskCreationOptions.LongRunning
            );
            myLongRunningTask.Start();
        }

        public void Stop()
        {
            isRunning = false;
            logEntries.CompleteAdding();
        }
    }
}
