using VideoOS.Platform.Data;

namespace BriroFen.Common.CustomMetadata
{
    /// <summary>
    /// Wrapper for <see cref="MetadataProviderChannel"/> which can
    /// store objects of type <see cref="T"/> (additonally).
    /// </summary>
    /// <typeparam name="T">
    /// A type which can be serialized (cf. also <see cref="CustomMetadataSerializer"/>)
    /// </typeparam>
    public class CustomMetadataChannel<T> : ICustomMetadataChannel, IMetadataChannelControl,
        ICustomMetadataChannel<T> where T : new()
    {
        /// <summary>
        /// Every member forwards to this instance and nothing is cached. Channel, ActiveSessions
        /// and IsConnected are read again on each access.
        /// </summary>
        private readonly MetadataProviderChannel metadataProviderChannel;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="metadataProviderChannel">
        /// A <see cref="MetadataProviderChannel"/> instance to which this
        /// object should delegate all its methods.
        /// </param>
        public CustomMetadataChannel(MetadataProviderChannel metadataProviderChannel)
        {
            // The argument is not checked, so a null channel fails only when a member is first
            // used.
            this.metadataProviderChannel = metadataProviderChannel;
        }

        /// <summary>
        /// Delegate property to <see cref="MetadataProviderChannel"/>
        /// </summary>
        public int Channel
        {
            get { return this.metadataProviderChannel.Channel; }
        }

        /// <summary>
        /// Delegate property to <see cref="MetadataProviderChannel"/>
        /// </summary>
        public int ActiveSessions
        {
            get { return this.metadataProviderChannel.ActiveSessions; }
        }

        /// <summary>
        /// Delegate property to <see cref="MetadataProviderChannel"/>
        /// </summary>
        public bool IsConnected
        {
            get { return this.metadataProviderChannel.IsConnected; }
        }

        /// <summary>
        /// Delegate method to <see cref="MetadataProviderChannel"/>
        /// </summary>
        public void Connect()
        {
            this.metadataProviderChannel.Connect();
        }

        /// <summary>
        /// Delegate method to <see cref="MetadataProviderChannel"/>
        /// </summary>
        public void Disconnect()
        {
            this.metadataProviderChannel.Disconnect();
        }

        /// <summary>
        /// Extends <see cref="MetadataProviderChannel.QueueMetadata"/>,
        /// @see ICustomMetadataChannel.QueueMetadata
        /// </summary>
        public virtual bool QueueMetadata(T metadata, System.DateTime startTime)
        {
            // Serialize returns null if serialization fails, and that null is passed on to the
            // string overload as is. That overload is virtual, so overriding it also catches every
            // typed call.
            return this.QueueMetadata(CustomMetadataSerializer.Serialize(metadata), startTime);
        }

        /// <summary>
        /// Delegates to <see cref="MetadataProviderChannel.QueueMetadata(string, System.DateTime, System.Nullable{TimeSpan})"/>,
        /// @see ICustomMetadataChannel.QueueMetadata
        /// </summary>
        public virtual bool QueueMetadata(string metadata, System.DateTime startTime)
        {
            // Only the metadata and start time are passed on; the provider call's optional third
            // argument keeps its default.
            return this.metadataProviderChannel.QueueMetadata(metadata, startTime);
        }
    }
}
