using System;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Common.Communication.TwoWayCommunication {
    /// <summary>
    /// A facade that lazily creates one async client, one callback client and one server. They
    /// share the same serverId and timeout, and only the ones actually used are ever created.
    /// </summary>
    public class TwoWayCommunicationChannel : IDisposable {
        public TwoWayCommunicationChannel() { }

        /// <summary>
        /// Without this constructor serverId stays null, and each lazily created part uses its own
        /// parameterless constructor.
        /// </summary>
        public TwoWayCommunicationChannel(ServerId serverId) {
            this.serverId = serverId;
        }

        /// <summary>
        /// The value only reaches parts created after it is set. A part that already exists keeps
        /// the timeout it was given.
        /// </summary>
        public uint TimeoutInSeconds {
            get => timeoutInSeconds;

            set {
                timeoutInSeconds = value;
            }
        }

        private TwoWayCommunicationAsyncClient AsyncClient {
            get {
                if (asyncClient == null) {
                    // A null serverId selects the parameterless constructor, which targets the
                    // master site.
                    asyncClient = serverId == null ? new TwoWayCommunicationAsyncClient() : new TwoWayCommunicationAsyncClient(serverId);
                    // A value of 0, the field default, leaves the base default of 100 seconds in
                    // place.
                    if (timeoutInSeconds > 0) {
                        asyncClient.TimeoutInSeconds = timeoutInSeconds;
                    }
                }
                return asyncClient;
            }
        }

        private TwoWayCommunicationClient Client {
            get {
                if (client == null) {
                    // Creation follows the same serverId and timeout rules as the async client
                    // above.
                    client = serverId == null ? new TwoWayCommunicationClient() : new TwoWayCommunicationClient(serverId);
                    if (timeoutInSeconds > 0) {
                        client.TimeoutInSeconds = timeoutInSeconds;
                    }
                }
                return client;
            }
        }

        private TwoWayCommunicationServer Server {
            get {
                if (server == null) {
                    // Creation follows the same serverId and timeout rules as the async client
                    // above.
                    server = serverId == null ? new TwoWayCommunicationServer() : new TwoWayCommunicationServer(serverId);
                    if (timeoutInSeconds > 0) {
                        server.TimeoutInSeconds = timeoutInSeconds;
                    }
                }
                return server;
            }
        }

        /// <summary>
        /// Connecting through the server part creates it if it does not exist yet.
        /// </summary>
        public async Task TryToInitiateCommunicationChannels() => await Server.TryToInitiateCommunicationChannels();

        #region Asynchronous methods

        /// <summary>
        /// Broadcasts the specified sends a status to the Client
        /// from the Server
        /// </summary>
        /// <typeparam name="T">The type of the argument.</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="payload">The payload.</param>
        public void BroadcastMessage<T>(string requestFilter, T payload) => 
            Server.BroadcastMessage(requestFilter, payload);

        /// <summary>
        /// Sends the request asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of the argument.</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <returns>
        /// Return the response from the server
        /// </returns>
        public async Task<Response<T>> SendRequestAsync<T>(string requestFilter) =>
            await AsyncClient.SendRequestAsync<T>(requestFilter);

        /// <summary>
        /// Sends the request asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of the argument.</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="payload">The status.</param>
        /// <returns>Return the response from the server</returns>
        public async Task<Response<T>> SendRequestAsync<T>(string requestFilter, T payload) =>
            await AsyncClient.SendRequestAsync<T>(requestFilter, payload);

        /// <summary>
        /// Sends the request asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of the argument.</typeparam>
        /// <typeparam name="TResult">The type of the result</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="payload">The status.</param>
        /// <returns>Return the response from the server</returns>
        public async Task<Response<TResult>> SendRequestAsync<T, TResult>(string requestFilter, T payload) =>
            await AsyncClient.SendRequestAsync<T, TResult>(requestFilter, payload);
        #endregion

        #region Synchronous methods
        /// <summary>
        /// Sends the request.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="callback">The callback.</param>
        public void SendRequest<TResult>(string requestFilter, Action<Response<TResult>> callback) => 
            Client.SendRequest(requestFilter, callback);

        /// <summary>
        /// Sends the request.
        /// </summary>
        /// <typeparam name="T">The type of the argument.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="payload">The status.</param>
        /// <param name="callback">The callback.</param>
        public void SendRequest<T, TResult>(string requestFilter, T payload, Action<Response<TResult>> callback) => 
            Client.SendRequest(requestFilter, payload, callback);

        /// <summary>
        /// Listens for the request.
        /// </summary>
        /// <typeparam name="TResult">The type of the return status.</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="handler">The handler.</param>
        public void ListenForRequest<TResult>(string requestFilter, Func<object, TResult> handler) => 
            Server.ListenForRequest(requestFilter, handler);

        /// <summary>
        /// Listens for the request.
        /// </summary>
        /// <typeparam name="T">The type of the argument.</typeparam>
        /// <typeparam name="TResult">The type of the return status.</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="handler">The handler.</param>
        public void ListenForRequest<T, TResult>(string requestFilter, Func<T, TResult> handler) =>
            Server.ListenForRequest(requestFilter, handler);

        /// <summary>
        /// Listens for a message.
        /// </summary>
        /// <typeparam name="T">The type of the argument.</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="handler">The handler.</param>
        public void ListenForMessage<T>(string requestFilter, Action<T> handler) => 
            Server.ListenForMessage(requestFilter, handler);

        /// <summary>
        /// Stops the listening.
        /// </summary>
        /// <param name="requestFilter">The request filter.</param>
        public void StopListening(string requestFilter) => 
            Server.StopListening(requestFilter);

        /// <summary>
        /// Stops all listeners.
        /// </summary>
        public void StopListeningAll() => 
            Server.StopListeningAll();

        #endregion

        #region IDispose interface methods

        /// <summary>
        /// Only parts that were actually created are disposed; null fields are skipped.
        /// </summary>
        protected void Dispose(bool disposing) {
            if (disposed) {
                return;
            }

            if (disposing) {
                // Free any other managed objects here.
                asyncClient?.Dispose();
                client?.Dispose();
                server?.Dispose();
            }

            disposed = true;
        }

        public void Dispose() {
            // Dispose of unmanaged resources.
            Dispose(true);

            // Suppress finalization.
            System.GC.SuppressFinalize(this);
        }

        #endregion

        private bool disposed = false;
        private readonly ServerId serverId;
        private TwoWayCommunicationAsyncClient asyncClient;
        private TwoWayCommunicationClient client;
        private TwoWayCommunicationServer server;
        /// <summary>
        /// Zero means the timeout was never set.
        /// </summary>
        private uint timeoutInSeconds;
    }
}
