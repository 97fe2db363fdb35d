/*
 * Turns three platform configuration-change messages into static events. The static constructor
 * registers receivers for the system, local and server configuration-changed ids and unregisters
 * all three when the domain unloads. Each receiver builds one ConfigurationChangedEventArgs,
 * raises its own event and then AnyConfigurationChanged with the same arguments and a source
 * string as sender. A subscriber to AnyConfigurationChanged therefore sees each message of the
 * three kinds once. Instances hold no state of their own.
 */
using System;
using BriroFen.Common.BaseClasses;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace BriroFen.Common.Services.ConfigurationChanged
{
    public class ConfigurationChangedHandler : Disposable
    {
        private static readonly object systemConfigurationChangedIndication;
        private static readonly object localConfigurationChangedIndication;
        private static readonly object configurationChangedIndication;

        public static event EventHandler<ConfigurationChangedEventArgs> SystemConfigurationChanged;
        public static event EventHandler<ConfigurationChangedEventArgs> LocalConfigurationChanged;
        public static event EventHandler<ConfigurationChangedEventArgs> ConfigurationChanged;
        public static event EventHandler<ConfigurationChangedEventArgs> AnyConfigurationChanged;

        /// <summary>
        /// Runs once, on first use of any static member, including adding an event handler; the
        /// three receivers stay registered from then until the domain unloads.
        /// </summary>
        static ConfigurationChangedHandler()
        {
            systemConfigurationChangedIndication = EnvironmentManager.Instance.RegisterReceiver(SystemConfigurationChangedIndication, new MessageIdFilter(MessageId.System.SystemConfigurationChangedIndication));
            localConfigurationChangedIndication = EnvironmentManager.Instance.RegisterReceiver(LocalConfigurationChangedIndication, new MessageIdFilter(MessageId.System.LocalConfigurationChangedIndication));
            configurationChangedIndication = EnvironmentManager.Instance.RegisterReceiver(ConfigurationChangedIndication, new MessageIdFilter("Server.ConfigurationChangedIndication"));
            // The receivers serve the static events for every instance, so they are released with
            // the domain and not by an instance's Dispose.
            AppDomain.CurrentDomain.DomainUnload += (sender, e) =>
            {
                EnvironmentManager.Instance.UnRegisterReceiver(systemConfigurationChangedIndication);
                EnvironmentManager.Instance.UnRegisterReceiver(localConfigurationChangedIndication);
                EnvironmentManager.Instance.UnRegisterReceiver(configurationChangedIndication);
            };
        }

        private static object ConfigurationChangedIndication(Message message, FQID destination, FQID sender)
        {
            // The source string sent as sender tells an AnyConfigurationChanged subscriber which
            // message arrived, for example "LocalConfigurationChangedIndication" for a local
            // change.
            var source = "ConfigurationChangedIndication";
            var eventArgs = new ConfigurationChangedEventArgs(message, destination, sender);

            // The specific event fires first, then the combined one; both get the same args
            // object, so a change one handler makes to it is seen by later handlers.
            ConfigurationChanged?.Invoke(source, eventArgs);
            AnyConfigurationChanged?.Invoke(source, eventArgs);

            return null;
        }

        private static object LocalConfigurationChangedIndication(Message message, FQID destination, FQID sender)
        {
            var source = "LocalConfigurationChangedIndication";
            var eventArgs = new ConfigurationChangedEventArgs(message, destination, sender);

            LocalConfigurationChanged?.Invoke(source, eventArgs);
            AnyConfigurationChanged?.Invoke(source, eventArgs);

            return null;
        }

        private static object SystemConfigurationChangedIndication(Message message, FQID destination, FQID sender)
        {
            var source = "SystemConfigurationChangedIndication";
            var eventArgs = new ConfigurationChangedEventArgs(message, destination, sender);

            SystemConfigurationChanged?.Invoke(source, eventArgs);
            AnyConfigurationChanged?.Invoke(source, eventArgs);

            return null;
        }

        /// <summary>
        /// Only forwards to the base; the receivers are released on domain unload, not here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
