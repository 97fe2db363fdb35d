/*
 * Sends log entries to a file writer until the platform's EnvironmentManager exists, then switches
 * to the platform log for good. The first write that finds EnvironmentManager.Instance set
 * replaces the writeLogEntry delegate, so the check is no longer made after that. Before the
 * switch, every write repeats the check.
 */
using Common.Logging.Models;
using BriroFen.Common.Logging;
using System;
using VideoOS.Platform;

namespace Common.Logging.LogWriters
{
    internal class MipOrFileWriter : LogWriterBase
    {
        private readonly FileWriter fileWriter;
        private readonly MipWriter mipWriter;
        private Action<LogEntryModel> writeLogEntry;

        public MipOrFileWriter(string loggerName, MipEnvironmentType environmentType = MipEnvironmentType.Default) : base(loggerName)
        {
            // Both writers are built up front, so the log folders, configuration file and purge
            // task exist even if every entry ends up in the platform log.
            fileWriter = new FileWriter(loggerName, environmentType);
            mipWriter = new MipWriter(loggerName);
            SetWriter(logEntryModel =>
            {
                if (EnvironmentManager.Instance != null)
                {
                    SetWriter(innerLogEntryModel =>
                    {
                        mipWriter.Write(innerLogEntryModel);
                    });
                    // The entry that triggered the switch goes to the MIP writer directly, because
                    // the new delegate only applies from the next call.
                    mipWriter.Write(logEntryModel);
                }
                else
                {
                    fileWriter.Write(logEntryModel);
                }
            });
        }

        public override void Write(LogEntryModel logEntryModel)
        {
            writeLogEntry(logEntryModel);
        }

        private void SetWriter(Action<LogEntryModel> action)
        {
            writeLogEntry = action;
        }
    }
}
