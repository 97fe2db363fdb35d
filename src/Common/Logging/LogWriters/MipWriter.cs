/*
 * Forwards each entry to the platform's EnvironmentManager log with the caller's class name, the
 * error flag, the integration name and a "Method: message" text; it needs
 * EnvironmentManager.Instance to be set.
 */
using Common.Logging.Models;
using VideoOS.Platform;

namespace Common.Logging.LogWriters
{
    internal class MipWriter : LogWriterBase
    {
        public MipWriter(string loggerName) : base(loggerName)
        {
        }

        public override void Write(LogEntryModel logEntryModel)
        {
            EnvironmentManager.Instance.Log(ExtractClassName(logEntryModel.FilePath), logEntryModel.IsError,
                                           IntegrationName, $"{logEntryModel.MethodName}: {logEntryModel.Message}", null);
        }
    }
}
