/*
 * Queues entries for a LogWorker thread that calls the writer, so logging calls return without
 * waiting for I/O. It copies the writer's configuration at construction and again whenever the
 * writer raises LoggerConfigurationChanged, which keeps debug filtering in the base class current.
 */
using Common.Logging.LogWriters;
using Common.Logging.Models;

namespace Common.Logging.Loggers
{
    internal class AsyncLogger : LoggerBase
    {
        private readonly LogWorker logWorker = new LogWorker();

        public AsyncLogger(LogWriterBase logWriter)
        {
            loggerConfiguration = logWriter.LoggerConfiguration;
            logWriter.LoggerConfigurationChanged += LogWriter_LoggerConfigurationChanged;
            logWorker.LogWriter = logWriter;
            // Started last, so the worker never sees a null LogWriter.
            logWorker.Start();
        }

        private void LogWriter_LoggerConfigurationChanged(object sender, System.EventArgs e)
        {
            loggerConfiguration = logWorker.LogWriter.LoggerConfiguration;
        }

        protected override void WriteLogEntry(LogEntryModel input)
        {
            logWorker.AddLog(input);
        }

        protected override void Dispose(bool disposing)
        {
            // Stop waits for the worker, so Dispose blocks until queued entries are written.
            logWorker.Stop();
        }
    }
}
