/*
 * Writes log entries as text lines to daily, size-capped files under the all-users application
 * data folder. Logger settings live in an XML file beside them, which is created with defaults and
 * reloaded whenever it is saved. The constructor builds the folder layout, loads or creates the
 * configuration, starts a watcher on that file and launches a purge of expired log files, in that
 * order, because each step uses paths set by the step before. Purges run one at a time under
 * deleteOldFilesTaskLocker and report errors through Write, which holds writeLocker. After a
 * reload, LoggerConfigurationChanged is raised so the owning logger uses the new settings.
 */
using Common.Communication.TwoWayCommunication.Helpers;
using Common.Logging.Models;
using BriroFen.Common.Logging;
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Logging.LogWriters
{
    internal class FileWriter : LogWriterBase
    {
        /// <summary>
        /// Root for every integration's folder: the all-users application data directory plus a
        /// fixed subfolder.
        /// </summary>
        private string milestoneProgramDataFolderPath =
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Milestone");

        private const string fileNameDateTimeFormat = "yyyyMMdd";
        private const string fileContentDateTimeFormat = "dd-MM-yyyy HH:mm:ss";
        /// <summary>
        /// Fixed at construction and used in log file names; the environment type printed inside
        /// each line comes from the configuration instead.
        /// </summary>
        private readonly MipEnvironmentType environmentType;
        private object deleteOldFilesTaskLocker = new object();
        private object writeLocker = new object();

        /// <summary>
        /// These paths are set by EnsureDirectoryStructureExists before anything else reads them;
        /// currentLogFilePath later changes as the day rolls over or files fill up.
        /// </summary>
        private string currentIntegrationFolderPath;
        private string currentLogFileFolderPath;
        private string currentLogFilePath;
        private string currentLogConfigurationFilePath;
        private string currentLogConfigurationFileName;
        /// <summary>
        /// Suffix of the current overflow file, where 0 means the unsuffixed file. It returns to 0
        /// when the date changes and starts at 0 on construction, so the search for a file with
        /// room always begins at the unsuffixed file.
        /// </summary>
        private uint currentDayLogFileCounter;
        private FileSystemWatcher configFileWatcher;

        public FileWriter(string integrationName, MipEnvironmentType environmentType = MipEnvironmentType.Default) : base(integrationName)
        {
            this.environmentType = environmentType;
            EnsureDirectoryStructureExists(integrationName, this.environmentType);
            InitializeCurrentLoggerConfiguration(environmentType);
            InitializeConfigFileWatcher();

            Task.Run(() => DeleteOldFiles());
        }

        private void InitializeConfigFileWatcher()
        {
            // Only last-write changes to the configuration file, matched by name in the
            // integration folder, trigger a reload.
            configFileWatcher = new FileSystemWatcher(currentIntegrationFolderPath);
            configFileWatcher.NotifyFilter = NotifyFilters.LastWrite;
            configFileWatcher.Filter = currentLogConfigurationFileName;
            configFileWatcher.EnableRaisingEvents = true;
            configFileWatcher.Changed += LoggerConfigurationChangedHandler;
        }

        /// <summary>
        /// For integration Foo and type Default this yields &lt;root&gt;\Foo,
        /// &lt;root&gt;\Foo\DefaultLogs, the log file Foo_Default_&lt;yyyyMMdd&gt;.log and the
        /// configuration file &lt;root&gt;\Foo\Foo_LoggerConfig.config. Folders are created only
        /// when missing.
        /// </summary>
        private void EnsureDirectoryStructureExists(string integrationName, MipEnvironmentType environmentType)
        {
            currentIntegrationFolderPath = Path.Combine(milestoneProgramDataFolderPath, integrationName);
            if (!Directory.Exists(currentIntegrationFolderPath))
            {
                Directory.CreateDirectory(currentIntegrationFolderPath);
            }

            currentLogFileFolderPath = Path.Combine(currentIntegrationFolderPath, $"{environmentType}Logs");
            if (!Directory.Exists(currentLogFileFolderPath))
            {
                Directory.CreateDirectory(currentLogFileFolderPath);
            }

            currentLogFilePath = Path.Combine(currentLogFileFolderPath, $"{IntegrationName}_{environmentType}_{DateTime.Now.ToString(fileNameDateTimeFormat)}.log");

            currentLogConfigurationFileName = IntegrationName + "_LoggerConfig.config";
            currentLogConfigurationFilePath = Path.Combine(currentIntegrationFolderPath, currentLogConfigurationFileName);
        }

        private void LoggerConfigurationChangedHandler(object sender, FileSystemEventArgs e)
        {
            // Keeps the environment type already in use, because the value stored in the file is
            // overwritten on every load. It also starts a purge, since the retention period may
            // have changed.
            InitializeCurrentLoggerConfiguration(LoggerConfiguration.CurrentEnvironmentType);
            Task.Run(() => DeleteOldFiles());
        }
        /// <summary>
        /// Starts from a copy of the current configuration with the given environment type. A
        /// missing file is created from that copy; an existing one is read after waiting up to five
        /// seconds for read access. If reading or parsing fails, the copy is kept and no event is
        /// raised, so a half-written file leaves the earlier settings in force until the next save
        /// fires the watcher again.
        /// </summary>
        private void InitializeCurrentLoggerConfiguration(MipEnvironmentType environmentType)
        {
            var oldConfig = new LoggerConfiguration(LoggerConfiguration);
            var newConfig = new LoggerConfiguration(LoggerConfiguration)
            {
                CurrentEnvironmentType = environmentType
            };

            bool configurationLoaded = false;
            if (!File.Exists(currentLogConfigurationFilePath))
            {
                var loggerConfigurationString = Serializer.SerializeWithoutXmlNamespaces(newConfig);
                File.WriteAllText(currentLogConfigurationFilePath, loggerConfigurationString);
                configurationLoaded = true;
            }
            else
            {
                try
                {
                    WaitForConfigFileReadAccess(5);
                    newConfig = Serializer.Deserialize<LoggerConfiguration>(File.ReadAllText(currentLogConfigurationFilePath));
                    newConfig.CurrentEnvironmentType = environmentType;
                    configurationLoaded = true;
                }
                catch (Exception)
                {
                    // Possibly it could not deserialize the content because it is not readable yet
                }
            }
            // Assigned in every case, so the environment type is updated even when the file could
            // not be read.
            LoggerConfiguration = newConfig;

            if (configurationLoaded)
            {
                // The event lets AsyncLogger take a reference to the new configuration object,
                // which its debug filtering reads.
                OnLoggerConfigurationChanged();
                WriteLoggerConfigurationChanges(oldConfig, LoggerConfiguration);
            }
        }

        private void WriteLoggerConfigurationChanges(LoggerConfiguration oldConfig, LoggerConfiguration newConfig)
        {
            var oldManagementPluginLogLevel = oldConfig.ManagementClientPlugin.LogLevel;
            var newManagementPluginLogLevel = newConfig.ManagementClientPlugin.LogLevel;
            var oldSmartClientPluginLogLevel = oldConfig.SmartClientPlugin.LogLevel;
            var newSmartClientPluginLogLevel = newConfig.SmartClientPlugin.LogLevel;
            var oldEventServerPluginLogLevel = oldConfig.EventServerPlugin.LogLevel;
            var newEventServerPluginLogLevel = newConfig.EventServerPlugin.LogLevel;
            var oldWindowsServiceLogLevel = oldConfig.WindowsService.LogLevel;
            var newWindowsServiceLogLevel = newConfig.WindowsService.LogLevel;
            var oldWindowsServiceTrayLogLevel = oldConfig.WindowsServiceTray.LogLevel;
            var newWindowsServiceTrayLogLevel = newConfig.WindowsServiceTray.LogLevel;
        }

        /// <summary>
        /// Polls every 500 ms, opening and closing the file, until one open succeeds or the timeout
        /// passes; with 5 seconds that is about ten tries. If none succeeds, it rethrows the last
        /// open error, which the caller catches.
        /// </summary>
        private void WaitForConfigFileReadAccess(int timeoutInSeconds)
        {
            var startTime = DateTime.Now;
            bool isReadable = false;
            Exception exception = new Exception();
            while ((DateTime.Now - startTime).TotalSeconds <= timeoutInSeconds)
            {
                try
                {
                    File.OpenRead(currentLogConfigurationFilePath).Close();
                    isReadable = true;
                    break;
                }
                catch (Exception e)
                {
                    exception = e;
                }
                Thread.Sleep(500);
            }
            if (!isReadable)
            {
                throw exception;
            }
        }

        public override void Write(LogEntryModel logEntryModel)
        {
            // The timestamp is taken once, before the lock, so the file chosen and the time
            // printed in the line agree even if the wait for the lock crosses midnight.
            var now = DateTime.Now;
            // The old-file deletion task also writes its errors here.
            lock (writeLocker)
            {
                EnsureCorrectFileIsUsed(now);
                File.AppendAllText(currentLogFilePath, LogEntryToString(logEntryModel, now));
            }
        }

        /// <summary>
        /// Picks the file for this entry. Today's date string is matched against the whole path, so
        /// a new day switches to that day's unsuffixed file, resets the counter and starts a purge.
        /// Then, while the chosen file is at the size limit, the counter grows:
        /// Foo_Default_&lt;date&gt;.log, then _1.log, _2.log and so on, each created if missing.
        /// </summary>
        private void EnsureCorrectFileIsUsed(DateTime now)
        {
            //Check if current log file is still valid
            if (!currentLogFilePath.Contains(now.ToString(fileNameDateTimeFormat)))
            {
                currentLogFilePath = Path.Combine(currentLogFileFolderPath, $"{IntegrationName}_{environmentType}_{now.ToString(fileNameDateTimeFormat)}.log");
                currentDayLogFileCounter = 0;
                Task.Run(() => DeleteOldFiles());
            }

            //Check if the file exist. If it does, make sure the size is smaller then the defined max
            EnsureFileExists(currentLogFilePath);
            while (CurrentFileSizeIsAtOrOverTheLimit(currentLogFilePath))
            {
                currentDayLogFileCounter++;
                currentLogFilePath = Path.Combine(currentLogFileFolderPath, $"{IntegrationName}_{environmentType}_{now.ToString(fileNameDateTimeFormat)}_{currentDayLogFileCounter}.log");
                EnsureFileExists(currentLogFilePath);
            }
        }

        private void DeleteOldFiles()
        {
            // FilePath and MethodName are empty rather than null because ExtractClassName calls
            // LastIndexOf on the file name, which fails on null.
            var logEntryModel = new LogEntryModel()
            {
                IsError = true,
                FilePath = String.Empty,
                MethodName = String.Empty
            };
            try
            {
                lock (deleteOldFilesTaskLocker)
                {
                    var logDirInfo = new DirectoryInfo(currentLogFileFolderPath);
                    // The file date is the eight characters after the name prefix, parsed as
                    // yyyyMMdd, so overflow files such as _<date>_2.log are judged by the same
                    // date. A file is removed when its date is strictly before today minus the
                    // retention days: with 7 days, a file dated exactly 7 days ago stays. ToList
                    // runs the whole query first, so a name that fails to parse throws into the
                    // outer catch and nothing is deleted in that pass.
                    var logFileList = logDirInfo.GetFiles($"{IntegrationName}_{environmentType}_**.log")
                        .Where(fi => DateTime.ParseExact(fi.Name.Substring($"{IntegrationName}_{environmentType}_".Length, fileNameDateTimeFormat.Length), fileNameDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture) < DateTime.Today.AddDays(value: -LoggerConfiguration.CurrentEnvironmentConfiguration.LogFilesRetentionTimeInDays)).ToList();

                    foreach (var file in logFileList)
                    {
                        // A file that cannot be deleted is logged and skipped without stopping the
                        // rest.
                        try
                        {
                            GrantDeletePermissionsToFile(file.FullName);
                            file.Delete();
                        }
                        catch (Exception e)
                        {
                            logEntryModel.Message = e.ToString();
                            Write(logEntryModel);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logEntryModel.Message = e.ToString();
                Write(logEntryModel);
            }
        }

        private bool CurrentFileSizeIsAtOrOverTheLimit(string logFilePath)
        {
            // Integer division truncates to whole megabytes. With a 10 MB limit, a 10,485,759-byte
            // file counts as 9 and is still used, while 10,485,760 bytes counts as 10 and moves
            // writing to the next file.
            return new FileInfo(logFilePath).Length / 1024 / 1024 >= LoggerConfiguration.CurrentEnvironmentConfiguration.MaxLogFileSizeInMb;
        }

        /// <summary>
        /// Produces one line such as &lt;dd-MM-yyyy HH:mm:ss&gt; Error Environment: &lt;type padded
        /// to 22&gt; Foo-&gt;Bar(): message. Padding the level to five characters lines up Info and
        /// Error entries.
        /// </summary>
        private string LogEntryToString(LogEntryModel logEntryModel, DateTime time)
        {
            string logLevel = logEntryModel.IsError ? "Error" : "Info";
            logLevel = logLevel.PadRight(5);
            var className = ExtractClassName(logEntryModel.FilePath);
            var environmentType = LoggerConfiguration.CurrentEnvironmentType.ToString();
            environmentType = environmentType.PadRight(22);

            return $"{time.ToString(fileContentDateTimeFormat)} {logLevel} Environment: {environmentType} {className}->{logEntryModel.MethodName}(): {logEntryModel.Message}{Environment.NewLine}";
        }

        /// <summary>
        /// A new file is closed by the using block right after its write permission is granted, so
        /// later AppendAllText calls can open it.
        /// </summary>
        private void EnsureFileExists(string filePath)
        {
            if (!File.Exists(filePath))
            {
                using (File.Create(filePath))
                {
                    GrantWritePermissionsToFile(filePath);
                }
            }
        }

        /// <summary>
        /// Adds an allow rule for the World SID (Everyone), so accounts other than the one that
        /// created the file can append to it.
        /// </summary>
        private void GrantWritePermissionsToFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                FileSecurity fileSecurity = File.GetAccessControl(filePath);

                // Add the FileSystemAccessRule to the security settings.
                FileSystemAccessRule fileAccessRule = new FileSystemAccessRule(
                                                    new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.Write, AccessControlType.Allow);
                fileSecurity.AddAccessRule(fileAccessRule);

                // Set the new access settings.
                File.SetAccessControl(filePath, fileSecurity);
            }
        }

        /// <summary>
        /// Adds an allow Delete rule for the World SID before the purge removes the file.
        /// </summary>
        private void GrantDeletePermissionsToFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                FileSecurity fileSecurity = File.GetAccessControl(filePath);

                // Add the FileSystemAccessRule to the security settings.
                FileSystemAccessRule fileAccessRule = new FileSystemAccessRule(
                                                    new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.Delete, AccessControlType.Allow);
                fileSecurity.AddAccessRule(fileAccessRule);

                // Set the new access settings.
                File.SetAccessControl(filePath, fileSecurity);
            }
        }
    }
}
