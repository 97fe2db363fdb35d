/*
 * Exercises Logger end to end. File logging writes per-day files under a per-integration folder,
 * and a config file written beside them sets the level and maximum size. The Mip logger types
 * write to the host's log instead. Each test instance uses a fresh integration name, so its files
 * are separate, and Dispose deletes the folder afterwards. Because writes can be delayed or lost,
 * entries are checked by polling.
 */
using System;
using System.IO;
using System.Linq;
using BriroFen.Common.Logging;
using Common.Logging;
using VideoOS.Platform;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class LoggingTests : IDisposable
    {
        /// <summary>
        /// A new name per test instance keeps each test's log folder and config file apart.
        /// </summary>
        private readonly string integration = "LoggingTest" + Guid.NewGuid().ToString("N");
        private readonly string folder;

        public LoggingTests()
        {
            // All files for this integration live under the common application data folder, so
            // deleting this one folder removes them.
            folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Milestone", integration);
        }

        public void Dispose()
        {
            // The logger is switched to another configuration before the folder is deleted, so it
            // no longer writes into it.
            Logger.ConfigureLogger("Default Logger", LoggerType.File);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Today's log path for the SmartClientPlugin environment; a suffix such as "_1" names a
        /// rolled-over file.
        /// </summary>
        private string DayFile(string suffix = "") => Path.Combine(folder, "SmartClientPluginLogs", $"{integration}_SmartClientPlugin_{DateTime.Now:yyyyMMdd}{suffix}.log");

        private static string ReadShared(string path)
        {
            // FileShare.ReadWrite lets the file be read while the logger still has it open for
            // writing.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        private void LogUntilWritten(string path, string marker)
        {
            // Under Mono the entry whose write creates a file is lost (file ACLs), so a marker is
            // logged until it appears.
            Assert.True(Wait.Until(() =>
            {
                // Each pass logs the marker again, so it can appear in the file more than once.
                Logger.Log(marker);
                System.Threading.Thread.Sleep(50);
                return File.Exists(path) && ReadShared(path).Contains(marker);
            }));
        }

        [Fact]
        public void FileLoggerWritesLevelEnvironmentClassAndMethod()
        {
            Logger.ConfigureLogger(integration, LoggerType.File, MipEnvironmentType.SmartClientPlugin);
            // Confirms that the file exists and takes writes before the real entries are logged.
            LogUntilWritten(DayFile(), "ready");

            Logger.LogError("went wrong");
            Logger.LogException(new InvalidOperationException("inner"), "failed");
            Logger.LogDebug("hidden");
            LogUntilWritten(DayFile(), "done");

            var lines = ReadShared(DayFile()).Split(new[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // Shows the line layout: level, environment padded to a fixed width, class->method(),
            // then the message.
            Assert.Contains(lines, line => line.Contains("Error Environment: SmartClientPlugin      LoggingTests->FileLoggerWritesLevelEnvironmentClassAndMethod(): went wrong"));
            // An exception's message is appended in brackets after the given text.
            Assert.Contains(lines, line => line.Contains("failed (inner "));
            Assert.Contains(lines, line => line.Contains("Info  Environment: SmartClientPlugin") && line.EndsWith(": done"));
            // The default level is Normal, so debug entries are dropped; the last assertion reads
            // that level back from the config file that configuring created.
            Assert.DoesNotContain(lines, line => line.Contains("hidden"));
            Assert.Equal(LogLevel.Normal, global::Common.Communication.TwoWayCommunication.Helpers.Serializer.Deserialize<LoggerConfiguration>(File.ReadAllText(Path.Combine(folder, integration + "_LoggerConfig.config"))).SmartClientPlugin.LogLevel);
        }

        [Fact]
        public void DebugEntriesFollowTheConfigFileButNeverInDefault()
        {
            Logger.ConfigureLogger(integration, LoggerType.File, MipEnvironmentType.SmartClientPlugin);
            var configFile = Path.Combine(folder, integration + "_LoggerConfig.config");
            var configuration = File.ReadAllText(configFile);
            // The config file is re-read on each ConfigureLogger, so switching its LogLevel to
            // Debug and configuring again turns debug entries on.
            File.WriteAllText(configFile, configuration.Replace("<LogLevel>Normal</LogLevel>", "<LogLevel>Debug</LogLevel>"));

            Logger.ConfigureLogger(integration, LoggerType.File, MipEnvironmentType.SmartClientPlugin);
            LogUntilWritten(DayFile(), "ready");
            Logger.LogDebug("debug entry");
            LogUntilWritten(DayFile(), "done");

            // The Default environment writes to its own DefaultLogs file and leaves debug entries
            // out even though the config now says Debug.
            Logger.ConfigureLogger(integration, LoggerType.File, MipEnvironmentType.Default);
            var defaultFile = Path.Combine(folder, "DefaultLogs", $"{integration}_Default_{DateTime.Now:yyyyMMdd}.log");
            LogUntilWritten(defaultFile, "ready");
            Logger.LogDebug("default debug entry");
            LogUntilWritten(defaultFile, "done");

            Assert.Contains("debug entry", ReadShared(DayFile()));
            Assert.DoesNotContain("default debug entry", ReadShared(defaultFile));
        }

        [Fact]
        public void AFullFileRollsOverToTheNextNumber()
        {
            Logger.ConfigureLogger(integration, LoggerType.File, MipEnvironmentType.SmartClientPlugin);
            var configFile = Path.Combine(folder, integration + "_LoggerConfig.config");
            // Lowering the limit to 1 MB and filling today's file with exactly 1,048,576 bytes
            // makes it count as full.
            File.WriteAllText(configFile, File.ReadAllText(configFile).Replace("<MaxLogFileSizeInMb>100</MaxLogFileSizeInMb>", "<MaxLogFileSizeInMb>1</MaxLogFileSizeInMb>"));
            File.WriteAllBytes(DayFile(), new byte[1024 * 1024]);

            Logger.ConfigureLogger(integration, LoggerType.File, MipEnvironmentType.SmartClientPlugin);
            // The next entry goes to the "_1" file, and the full file keeps its size unchanged.
            LogUntilWritten(DayFile("_1"), "after the roll-over");

            Assert.Equal(1024 * 1024, new FileInfo(DayFile()).Length);
        }

        [Fact]
        public void MipLoggersWriteToTheHostsLog()
        {
            // These logger types write to the host's log; the first line is checked to carry the
            // level, the integration and class name, and the method name before the message.
            Logger.ConfigureLogger(integration, LoggerType.Mip);
            Logger.LogError("through mip");
            Logger.ConfigureLogger(integration, LoggerType.MIPOrFile);
            Logger.Log("through mip or file");

            // Host log entries are polled for, as they need not be present as soon as Log returns.
            Assert.True(Wait.Until(() => EnvironmentManager.Instance.ReadLog().Any(line => line.Contains("Error") && line.Contains(integration + ".LoggingTests") && line.EndsWith("MipLoggersWriteToTheHostsLog: through mip"))));
            Assert.True(Wait.Until(() => EnvironmentManager.Instance.ReadLog().Any(line => line.EndsWith("through mip or file"))));
        }
    }
}
