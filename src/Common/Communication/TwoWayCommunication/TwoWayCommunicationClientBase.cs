using Common.Logging;
using BriroFen.Common;
using BriroFen.Common.Collections;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Common.Communication.TwoWayCommunication
{
    /// <summary>
    /// The class should be used when it is required to get some information from the Server component (regardless of
    /// responder type: rest/websocket handler, incoming events, incoming messages).
    /// </summary>
    public abstract class TwoWayCommunicationClientBase : TwoWayCommunicationBase
    {
        #region Private fields

        private bool disposed;

        /// <summary>
        /// Received responses from server. Key is method to get the specific response.
        /// </summary>
        private ConcurrentDictionary<string, string> responseChannels = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Receivers
        /// </summary>
        private List<object> tokens = new List<object>();
        #endregion

        #region Public constructors
        /// <summary>
        /// Constructor for Client
        /// </summary>
        public TwoWayCommunicationClientBase() { }
        /// <summary>
        /// Constructor for Client
        /// </summary>
        /// <param name="serverId"></param>
        public TwoWayCommunicationClientBase(ServerId serverId) : base(serverId) { }
        #endregion

        #region Protected properties

        /// <summary>
        /// The handler handles callback/request messages from the connected component to the client.
        /// </summary>
        protected abstract MessageReceiver CallbackHandler { get; }
        #endregion

        #region Protected methods
        /// <summary>
        /// Get a channel for the concrete request or create a new channel.
        /// </summary>
        /// <param name="requestFilter"></param>
        /// <returns></returns>
        protected async Task<string> GetCommunicationChannelIdAsync(string requestFilter)
        {
            // A filter already seen reuses its channel, so each request filter registers at most
            // one receiver for the life of this client.
            if (responseChannels.ContainsKey(requestFilter))
            {
                return responseChannels[requestFilter];
            }

            // A fresh GUID per filter keeps replies for different requests on separate channels.
            string newChannelId = Guid.NewGuid().ToString();
            // The final argument is true here and false on the server side; its meaning lies in
            // the base class.
            var token = await RegisterAsync(CallbackHandler, newChannelId, true);
            if (token == null)
            {
                Logger.LogError("No connection to the server! Please retry!");
                // An empty string means no channel was created; nothing is cached, so the next
                // call for the same filter tries to register again.
                return string.Empty;
            }
            // Tokens are kept so Dispose can unregister every receiver this client created.
            lock (tokens)
                tokens.Add(token);

            responseChannels.Add(requestFilter, newChannelId);
            return newChannelId;
        }
        #endregion
        #region Disposable implementation

        /// <summary>
        /// Just basic IDisposable implementation.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so receivers are unregistered once only.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Receivers are only unregistered on explicit disposal, not from a finalizer path.
                foreach (var token in tokens)
                {
                    UnRegister(token);
                }
            }

            disposed = true;

            base.Dispose(disposing);
        }
        #endregion
    }
}
