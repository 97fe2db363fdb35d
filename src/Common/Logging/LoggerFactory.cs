/*
 * Builds loggers: each one is an AsyncLogger whose background worker feeds a single writer chosen
 * by LoggerType. Every call creates a fresh writer, so two loggers for the same integration and
 * file type get separate FileWriter instances on the same folder.
 */
using Common.Logging.Loggers;
using Common.Logging.LogWriters;
using BriroFen.Common.Logging;

namespace Common.Logging
{
    public static class LoggerFactory
    {
        public static ILogger GetLogger(string integrationName, LoggerType loggerType, MipEnvironmentType environmentType = MipEnvironmentType.Default)
        {
            var logWriter = GetLogWriter(integrationName, loggerType, environmentType);
            return new AsyncLogger(logWriter);
        }

        private static LogWriterBase GetLogWriter(string integrationName, LoggerType loggerType, MipEnvironmentType environmentType = MipEnvironmentType.Default)
        {
            LogWriterBase logWriter = null;
            // An unlisted LoggerType leaves the writer null, and the AsyncLogger constructor then
            // throws a NullReferenceException when it reads the writer's configuration.
            switch (loggerType)
            {
                case LoggerType.Mip:
                    logWriter = new MipWriter(integrationName);
                    break;
                case LoggerType.File:
                    logWriter = new FileWriter(integrationName, environmentType);
                    break;
                case LoggerType.MIPOrFile:
                    logWriter = new MipOrFileWriter(integrationName, environmentType);
                    break;
            }
            return logWriter;
        }
    }
}
