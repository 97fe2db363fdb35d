/*
 * Subscribes to live metadata from a recording-server metadata item and turns each content packet
 * into a T. The constructor checks the item, starts the platform live source in live mode and
 * attaches its handler. Each packet's XML string goes through
 * CustomMetadataSerializer.Deserialize, and the result is raised through OnDataReceived. Errors on
 * a packet are logged and caught, so they never leave the event handler. Dispose closes the source
 * and detaches the handler.
 */
using System;
using Common.Logging;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Live;
using VideoOS.Platform.Util;

namespace BriroFen.Common.CustomMetadata
{
    public class MetadataLiveSourceWrapper<T> : IDisposable where T : new()
    {
        public event EventHandler<T> OnDataReceived;
        private readonly MetadataLiveSource metadataLiveSource;

        public MetadataLiveSourceWrapper(Item metadataItem)
        {
            // Only metadata items are accepted; any other kind throws before a live source is
            // created.
            if (metadataItem.FQID.Kind != Kind.Metadata)
            {
                throw new Exception($@"Item kind is not of type Kind.Metadata");
            }

            // The server type must equal the literal exactly (case-sensitive string comparison),
            // or the constructor throws.
            if (metadataItem.FQID.ServerId.ServerType != "XPCORS")
            {
                throw new Exception($@"Item serverId is not Recording Server");
            }

            metadataLiveSource = new MetadataLiveSource(metadataItem);
            // LiveModeStart is set before Init is called.
            metadataLiveSource.LiveModeStart = true;
            metadataLiveSource.Init();
            // The handler is attached after Init, and IsInitialized becomes true only if every
            // step above succeeded.
            metadataLiveSource.LiveContentEvent += MetadataLiveSource_LiveContentEvent;
            this.IsInitialized = true;
        }

        public bool IsInitialized { get; private set; }

        private void MetadataLiveSource_LiveContentEvent(MetadataLiveSource liveSource, MetadataLiveContent liveContent)
        {
            try
            {
                // Deserialize rethrows on malformed XML and the catch below logs it, so
                // OnDataReceived fires only for packets that deserialize.
                T deserializedXmlData = CustomMetadataSerializer.Deserialize<T>(liveContent.Content.GetMetadataString());
                this.OnDataReceived?.Invoke(this, deserializedXmlData);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        public void Dispose()
        {
            if (this.metadataLiveSource != null)
            {
                // Close is called before the handler is removed.
                this.metadataLiveSource.Close();
                this.metadataLiveSource.LiveContentEvent -= MetadataLiveSource_LiveContentEvent;
            }
        }
    }
}
