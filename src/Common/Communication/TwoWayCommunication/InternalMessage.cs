namespace Common.Communication.TwoWayCommunication {
    /// <summary>
    /// The args for the internal request
    /// </summary>
    [System.Serializable]
    public class InternalMessage<T> {
        /// <summary>
        /// Initializes a new instance of the <see cref="InternalMessage{T}"/> class.
        /// </summary>
        public InternalMessage() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalMessage{T}"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="requestFilter">The request filter.</param>
        public InternalMessage(T data, string requestFilter) : this(data, requestFilter, string.Empty) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalMessage{T}"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="channelId">The channel identifier.</param>
        public InternalMessage(T data, string requestFilter, string channelId) : this(requestFilter, channelId) {
            // The chained constructor runs first, so MessageId and ChannelId are already set when
            // Data is assigned.
            Data = data;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalMessage{T}"/> class.
        /// </summary>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="channelId">The communication channel identifier.</param>
        public InternalMessage(string requestFilter, string channelId) {
            // Each message gets a fresh GUID, so two messages with the same data and filter still
            // have different ids. The async client tracks pending results by this id.
            MessageId = System.Guid.NewGuid().ToString();
            // The two-argument data constructor passes an empty channel id. BroadcastMessage uses
            // that constructor, so a broadcast carries no reply channel.
            ChannelId = channelId;
            RequestFilter = requestFilter;
        }

        /// <summary>
        /// Gets or sets the request filter.
        /// </summary>
        /// <value>
        /// The request filter.
        /// </value>
        public string RequestFilter { get; set; }

        /// <summary>
        /// Gets or sets the message identifier.
        /// </summary>
        /// <value>
        /// The message identifier.
        /// </value>
        public string MessageId { get; set; }

        /// <summary>
        /// Gets or sets the communication channel identifier.
        /// </summary>
        /// <value>
        /// The info channel identifier.
        /// </value>
        public string ChannelId { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public T Data { get; set; }
    }

}
