/*
 * Base for log writers. It holds the integration name and a LoggerConfiguration, which starts as a
 * default instance until a subclass replaces it. It also exposes the change event, which
 * subclasses raise through OnLoggerConfigurationChanged after a replacement, and subclasses
 * implement Write.
 */
using Common.Logging.Models;
using BriroFen.Common.Logging;
using System;
using System.IO;
using System.Linq;

namespace Common.Logging.LogWriters
{
    internal abstract class LogWriterBase
    {
        protected string IntegrationName { get; private set; }
        public LoggerConfiguration LoggerConfiguration { get; protected set; }
        public event EventHandler LoggerConfigurationChanged;

        public abstract void Write(LogEntryModel logEntryModel);

        public LogWriterBase(string integrationName)
        {
            IntegrationName = integrationName;
            LoggerConfiguration = new LoggerConfiguration();
        }

        /// <summary>
        /// Turns a caller file path into a class name by dropping the directory and the last
        /// extension: C:\src\Foo.cs gives Foo. A name whose only dot is its first character is kept
        /// whole.
        /// </summary>
        protected string ExtractClassName(string filePath)
        {
            var className = Path.GetFileName(filePath);
            var dotIndex = className.LastIndexOf('.');
            if (dotIndex > 0)
            {
                className = new string (className.Take(dotIndex).ToArray());
            }
            return className;
        }

        protected void OnLoggerConfigurationChanged()
        {
            // Raised with null event data; subscribers read the new configuration from the writer
            // itself.
            LoggerConfigurationChanged?.Invoke(this, null);
        }
    }
}
