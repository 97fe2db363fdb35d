// Part of the stand-in for the VMS SDK: metadata provider channels, live sources and event types.
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Live;

namespace VideoOS.Platform.Data
{
    public class MetadataProviderChannel
    {
        private readonly Item metadataDevice;

        /// <summary>Host side: a provider channel of one metadata device.</summary>
        public MetadataProviderChannel(Item metadataDevice, int channel = 0)
        {
            this.metadataDevice = metadataDevice;
            Channel = channel;
        }

        public int Channel { get; }

        public int ActiveSessions => MetadataLiveSource.Initialised(metadataDevice).Count;

        public bool IsConnected { get; private set; }

        public void Connect() => IsConnected = true;

        public void Disconnect() => IsConnected = false;

        public bool QueueMetadata(string metadata, DateTime startTime, TimeSpan? timeout = null)
        {
            if (!IsConnected)
            {
                return false;
            }

            foreach (var liveSource in MetadataLiveSource.Initialised(metadataDevice))
            {
                liveSource.Raise(metadata);
            }

            return true;
        }
    }

    public class BaseEvent { }

    public class AccessControlEvent : BaseEvent { }
}

namespace VideoOS.Platform.Live
{
    public class MetadataLiveSource
    {
        private static readonly List<MetadataLiveSource> initialised = new List<MetadataLiveSource>();
        private readonly Item item;

        public MetadataLiveSource(Item item)
        {
            this.item = item;
        }

        public bool LiveModeStart { get; set; }

        public event Action<MetadataLiveSource, MetadataLiveContent> LiveContentEvent;

        public void Init()
        {
            lock (initialised)
            {
                initialised.Add(this);
            }
        }

        public void Close()
        {
            lock (initialised)
            {
                initialised.Remove(this);
            }
        }

        internal static List<MetadataLiveSource> Initialised(Item device)
        {
            lock (initialised)
            {
                return initialised.Where(s => s.item.FQID.ObjectId == device.FQID.ObjectId).ToList();
            }
        }

        internal void Raise(string metadata)
        {
            if (LiveModeStart)
            {
                LiveContentEvent?.Invoke(this, new MetadataLiveContent(new MetadataContent(metadata)));
            }
        }
    }

    public class MetadataLiveContent
    {
        internal MetadataLiveContent(MetadataContent content)
        {
            Content = content;
        }

        public MetadataContent Content { get; }
    }

    public class MetadataContent
    {
        private readonly string metadata;

        internal MetadataContent(string metadata)
        {
            this.metadata = metadata;
        }

        public string GetMetadataString() => metadata;
    }
}
