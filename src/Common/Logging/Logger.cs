/*
 * Static entry point for logging. Each call captures the caller's file path and member name
 * through caller-info attributes and passes them, with the message, to the current ILogger. That
 * logger is the one last set by ConfigureLogger or, if none was set, a file logger named Default
 * Logger created on first use. Reading and replacing the configured logger both happen under
 * padlock.
 */
using BriroFen.Common.Logging;
using System;
using System.Runtime.CompilerServices;

namespace Common.Logging
{
    public sealed class Logger
    {
        /// <summary>
        /// Lazy, so the default file writer, with its folders and purge task, is created only if
        /// something logs before ConfigureLogger runs; it is never disposed.
        /// </summary>
        private static readonly Lazy<ILogger> defaultImplementation = new Lazy<ILogger>(
           () => LoggerFactory.GetLogger("Default Logger", LoggerType.File, MipEnvironmentType.Default));
        internal static ILogger Implementation
        {
            get
            {
                lock (padlock)
                {
                    return configuredImplementation ?? defaultImplementation.Value;
                }
            }
        }

        private static readonly object padlock = new object();
        private static ILogger configuredImplementation;
        /// <summary>
        /// Each call builds a new writer and worker. Entries later handed to a replaced instance
        /// are dropped, because its queue no longer accepts additions.
        /// </summary>
        public static void ConfigureLogger(string integrationName, LoggerType loggerType, MipEnvironmentType environmentType = MipEnvironmentType.Default)
        {
            lock (padlock)
            {
                // The logger it replaces is disposed, which ends its worker once its queue is written.
                (configuredImplementation as IDisposable)?.Dispose();
                configuredImplementation = LoggerFactory.GetLogger(integrationName, loggerType, environmentType);
            }
        }
        public static void LogError(string message, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null)
        {
            // Passing filePath and methodName on explicitly keeps the original caller in the
            // entry, not this method.
            Implementation.LogError(message, filePath, methodName);
        }

        public static void LogException(Exception exception, string message = null, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null)
        {
            Implementation.LogException(exception, message, filePath, methodName);
        }

        public static void Log(string message, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null)
        {
            Implementation.Log(message, filePath, methodName);
        }

        public static void LogDebug(string message, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null)
        { 
           Implementation.LogDebug(message,filePath, methodName); 
        }
    }
}
