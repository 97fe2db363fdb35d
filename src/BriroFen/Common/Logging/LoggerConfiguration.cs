/*
 * Holds logging settings with one section per host environment, and picks the active section from
 * CurrentEnvironmentType. Each environment class only specializes
 * BaseEnvironmentLoggerConfiguration, which carries level, maximum file size and retention time.
 * The current type and the selected section are marked XmlIgnore, so XML serialization stores only
 * the five environment sections.
 */
using System;
using Newtonsoft.Json;

namespace BriroFen.Common.Logging
{
    [Serializable]
    public class LoggerConfiguration
    {
        /// <summary>
        /// Current environment type.
        /// Indicates where the software is currently running.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public MipEnvironmentType CurrentEnvironmentType { get; set; }

        /// <summary>
        /// Returns the stored section object itself, not a copy, so changes made through it change
        /// that section.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public BaseEnvironmentLoggerConfiguration CurrentEnvironmentConfiguration
        {
            get
            {
                switch (CurrentEnvironmentType)
                {
                    case MipEnvironmentType.WindowsService:
                        return WindowsService;
                    case MipEnvironmentType.WindowsServiceTray:
                        return WindowsServiceTray;
                    case MipEnvironmentType.EventServerPlugin:
                        return EventServerPlugin;
                    case MipEnvironmentType.ManagementClientPlugin:
                        return ManagementClientPlugin;
                    case MipEnvironmentType.SmartClientPlugin:
                        return SmartClientPlugin;
                    // Any type without a section gets a new default object on every read (100 MB,
                    // 30 days, default LogLevel); changes made to it are lost.
                    default:
                        return new BaseEnvironmentLoggerConfiguration();
                }
            }
        }

        public ManagementClientPlugin ManagementClientPlugin { get; set; } = new ManagementClientPlugin();

        public SmartClientPlugin SmartClientPlugin { get; set; } = new SmartClientPlugin();

        public EventServerPlugin EventServerPlugin { get; set; } = new EventServerPlugin();

        public StandaloneWindowsService WindowsService { get; set; } = new StandaloneWindowsService();

        public WindowsServiceTray WindowsServiceTray { get; set; } = new WindowsServiceTray();

        public LoggerConfiguration()
        {
        }

        /// <summary>
        /// The sections are copied by reference, so both configurations share the same objects;
        /// changing one section's LogLevel shows in both.
        /// </summary>
        public LoggerConfiguration(LoggerConfiguration other) {
            this.ManagementClientPlugin = other.ManagementClientPlugin;
            this.SmartClientPlugin = other.SmartClientPlugin;
            this.EventServerPlugin = other.EventServerPlugin;
            this.WindowsService = other.WindowsService;
            this.WindowsServiceTray = other.WindowsServiceTray;
            this.CurrentEnvironmentType = other.CurrentEnvironmentType;
        }
    }

    [Serializable]
    public class ManagementClientPlugin : BaseEnvironmentLoggerConfiguration
    {
    }

    [Serializable]
    public class SmartClientPlugin : BaseEnvironmentLoggerConfiguration
    {
    }

    [Serializable]
    public class EventServerPlugin : BaseEnvironmentLoggerConfiguration
    {
    }

    [Serializable]
    public class StandaloneWindowsService : BaseEnvironmentLoggerConfiguration
    {
    }

    [Serializable]
    public class WindowsServiceTray : BaseEnvironmentLoggerConfiguration
    {
    }

    [Serializable]
    public class BaseEnvironmentLoggerConfiguration
    {
        /// <summary>
        /// No initializer, so the level starts at the enum's default value.
        /// </summary>
        public LogLevel LogLevel { get; set; }

        /// <summary>
        /// 100 MB and 30 days hold for any section whose values are not set afterwards.
        /// </summary>
        public uint MaxLogFileSizeInMb { get; set; } = 100;

        public uint LogFilesRetentionTimeInDays { get; set; } = 30;
    }
}
