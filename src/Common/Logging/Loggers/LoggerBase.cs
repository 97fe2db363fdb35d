using Common.Logging.Models;
using BriroFen.Common.Logging;
using System;
using System.Runtime.CompilerServices;

namespace Common.Logging.Loggers
{
    /// <summary>
    /// Turns log calls into LogEntryModel instances for WriteLogEntry and decides whether debug
    /// messages are written.
    /// </summary>
    internal abstract class LoggerBase : ILogger, IDisposable
    {
        protected LoggerConfiguration loggerConfiguration;

        protected abstract void WriteLogEntry(LogEntryModel input);

        /// <summary>
        /// Writes a message to the log using the configured logger.
        /// </summary>
        /// <param name="message">The message that will be written in the log file.</param>
        /// <param name="filePath">The informed value will always be informed when this method is called besides certain cases like on the view constructor.</param>
        /// <param name="methodName">The informed value will always be informed when this method is called besides certain cases like on component constructors  .</param>
        public void Log(string message, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null)
        {
            WriteLogEntry(new LogEntryModel() { Message = message, FilePath = filePath, MethodName = methodName, IsError = false });
        }

        /// <summary>
        /// Writes an error message to the log using the configured logger.
        /// </summary>
        /// <param name="message">The message that will be written in the log file.</param>
        /// <param name="filePath">The informed value will always be informed when this method is called besides certain cases like on the view constructor.</param>
        /// <param name="methodName">The informed value will always be informed when this method is called besides certain cases like on component constructors  .</param>
        public void LogError(string message, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null)
        {
            WriteLogEntry(new LogEntryModel() { Message = message, FilePath = filePath, MethodName = methodName, IsError = true });
        }

        /// <summary>
        /// Writes an error message about an exception to the log using the configured logger.
        /// </summary>
        /// <param name="exception">The exception that ocurred.</param>
        /// <param name="message">Additional information that will be written in the log file along with the exception message, stacktrace, etc. This is an optional field.</param>
        /// <param name="filePath">The informed value will always be informed when this method is called besides certain cases like on the view constructor.</param>
        /// <param name="methodName">The informed value will always be informed when this method is called besides certain cases like on component constructors  .</param>
        public void LogException(Exception exception, string message = null, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null)
        {
            WriteLogEntry(new LogEntryModel()
            {
                Message = ExceptionMessageToString(exception, message),
                FilePath = filePath,
                MethodName = methodName,
                IsError = true
            });
        }

        /// <summary>
        /// Writes a debug message to the log using the configured logger.
        /// </summary>
        /// <param name="message">The message that will be written in the log file.</param>
        /// <param name="filePath">The informed value will always be informed when this method is called besides certain cases like on the view constructor.</param>
        /// <param name="methodName">The informed value will always be informed when this method is called besides certain cases like on component constructors  .</param>
        public void LogDebug(string message, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null)
        {
            // Filtered at call time with the current configuration, so skipped debug messages are
            // never queued.
            if (LogDebugMessagesInCurrentEnvironment())
            {
                WriteLogEntry(new LogEntryModel() { Message = message, FilePath = filePath, MethodName = methodName, IsError = false });
            }
        }

        private string ExceptionMessageToString(Exception exception, string message)
        {
            // Without a message only the exception text is written. With one, the result is
            // "message (exception text)".
            if (message == null)
            {
                return ExceptionToString(exception);
            }
            return message + " (" + ExceptionToString(exception) + ")";
        }

        private string ExceptionToString(Exception exception)
        {
            return GetExceptionVerboseMessages(exception);
        }

        /// <summary>
        /// Concatenates message and stack trace for each exception down the inner chain, separated
        /// by spaces. A null exception gives an empty string, so the text ends with a space. Only
        /// InnerException is followed, so for an AggregateException only its first inner exception
        /// is included.
        /// </summary>
        private string GetExceptionVerboseMessages(Exception exception)
        {
            string finalMessage = string.Empty;
            if (exception != null)
            {
                finalMessage = exception.Message + " " + exception.StackTrace + " " + GetExceptionVerboseMessages(exception.InnerException);
            }

            return finalMessage;
        }

        private bool LogDebugMessagesInCurrentEnvironment()
        {
            // With no configuration, and always for the Default environment or an unlisted one,
            // debug messages are skipped.
            if (loggerConfiguration != null)
            {
                switch (loggerConfiguration.CurrentEnvironmentType)
                {
                    case MipEnvironmentType.Default:
                        return false;
                    case MipEnvironmentType.ManagementClientPlugin:
                        return loggerConfiguration.ManagementClientPlugin.LogLevel == LogLevel.Debug;
                    case MipEnvironmentType.SmartClientPlugin:
                        return loggerConfiguration.SmartClientPlugin.LogLevel == LogLevel.Debug;
                    case MipEnvironmentType.EventServerPlugin:
                        return loggerConfiguration.EventServerPlugin.LogLevel == LogLevel.Debug;
                    case MipEnvironmentType.WindowsService:
                        return loggerConfiguration.WindowsService.LogLevel == LogLevel.Debug;
                    case MipEnvironmentType.WindowsServiceTray:
                        return loggerConfiguration.WindowsServiceTray.LogLevel == LogLevel.Debug;
                    default:
                        break;
                }
            }
            return false;
        }

        #region Disposable

        /// <summary>
        /// For AsyncLogger this stops the worker after its queue is written, and later entries are
        /// dropped.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        { }

        #endregion
    }
}
