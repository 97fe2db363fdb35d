/*
 * Reads and writes configuration objects derived from ConfigurationBase through the VideoOS
 * platform's options configuration, either shared or for the current user. Each stored object is
 * keyed by the GUID that ConfigurationBase.GetId returns for its type. Saving serializes the
 * object to XML, stores its root element, and then broadcasts the object over a two-way channel.
 * Callbacks registered with RegisterConfigurationChangedCallback listen under the type's GUID
 * string, while the broadcast uses the saved instance's Id string. Reading deserializes the stored
 * XML, or builds a new default instance when nothing is stored. Failures are logged rather than
 * thrown, and Dispose stops every listener before disposing the channel.
 */
using BriroFen.Common.BaseClasses;
using BriroFen.Common.Helpers;
using Common.Communication.TwoWayCommunication;
using Common.Logging;
using System;
using System.Xml;
using VideoOS.Platform;

namespace BriroFen.Common.Services.Configuration
{
    public class ConfigurationService : Disposable
    {
        private readonly TwoWayCommunicationChannel communicationChannel = new TwoWayCommunicationChannel();

        public T GetConfiguration<T>() where T : ConfigurationBase
        {
            return GetConfiguration<T>(false);
        }

        public bool SaveConfiguration<T>(T data) where T : ConfigurationBase
        {
            return SaveConfiguration(data, false);
        }

        public T GetConfigurationForCurrentUser<T>() where T : ConfigurationBase
        {
            return GetConfiguration<T>(true);
        }

        public bool SaveConfigurationForCurrentUser<T>(T data) where T : ConfigurationBase
        {
            return SaveConfiguration(data, true);
        }

        public void RegisterConfigurationChangedCallback<T>(Action<T> callback) where T : ConfigurationBase
        {
            // The listen key is the type's GUID as a string. GetId may construct an instance of T
            // first, if no instance of that type has been created yet.
            communicationChannel.ListenForMessage<T>(ConfigurationBase.GetId(typeof(T)).ToString(), callback);
        }

        public void Unregister<T>()
        {
            communicationChannel.StopListening(ConfigurationBase.GetId(typeof(T)).ToString());
        }

        public void UnregisterAll()
        {
            communicationChannel.StopListeningAll();
        }

        /// <summary>
        /// Callers get one of three outcomes. When nothing is stored, they get a fresh instance
        /// with its default values. Any exception gives default(T), which is null, so callers must
        /// handle null. LastRead is stamped only on the deserialized path.
        /// </summary>
        private T GetConfiguration<T>(bool userSpecific) where T : ConfigurationBase
        {
            T result = default(T);
            try
            {
                XmlNode configurationXmlNode = VideoOS.Platform.Configuration.Instance.GetOptionsConfiguration(ConfigurationBase.GetId(typeof(T)), userSpecific);

                if (configurationXmlNode != null)
                {
                    result = Serializer.Deserialize<T>(configurationXmlNode.OuterXml);
                    result.LastRead = DateTime.Now;
                }
                else
                {
                    result = (T)Activator.CreateInstance(typeof(T));
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Cannot read the configuration");
            }
            return result;
        }

        private bool SaveConfiguration<T>(T data, bool userSpecific) where T : ConfigurationBase
        {
            var result = false;
            // LastSaved is stamped before serializing, so the stored XML carries the new time. The
            // stamp stays on the object even if the save then fails.
            data.LastSaved = DateTime.Now;

            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(Serializer.Serialize(data));
                // LastChild is the document's last top-level node, so the root element is passed
                // rather than an XML declaration that may come before it.
                VideoOS.Platform.Configuration.Instance.SaveOptionsConfiguration(ConfigurationBase.GetId(typeof(T)), userSpecific, doc.LastChild);
                result = true;

                // The broadcast runs only after the store succeeded. If the broadcast throws, the
                // exception is logged, but result is already true and is returned.
                communicationChannel.BroadcastMessage<T>(data.Id.ToString(), data);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Cannot save the configuration!");
            }
            return result;
        }

        private bool disposed;
        /// <summary>
        /// The disposed flag makes later calls do nothing, so the channel is stopped and disposed
        /// only once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                communicationChannel.StopListeningAll();
                communicationChannel.Dispose();
            }
            disposed = true;
            base.Dispose(disposing);
        }
    }
}
