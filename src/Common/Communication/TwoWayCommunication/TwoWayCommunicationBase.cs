using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BriroFen.Common.Helpers;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Common.Communication.TwoWayCommunication {
    /// <summary>
    /// Shared connection handling for one server: starting MessageCommunication on demand,
    /// registering filters on channel ids, and sending serialized InternalMessage objects.
    /// </summary>
    public abstract class TwoWayCommunicationBase : IDisposable {
        /// <summary>
        /// Gets the timeoutInSeconds of the communiction channel (100 seconds by default)
        /// </summary>
        /// <value>
        /// The timeout in seconds.
        /// </value>
        public uint TimeoutInSeconds { get; set; } = 100;

          /// <summary>
          /// Initializes a new instance of the <see cref="TwoWayCommunicationBase"/> class.
          /// </summary>
        protected TwoWayCommunicationBase() : this(EnvironmentManager.Instance.MasterSite.ServerId) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TwoWayCommunicationBase"/> class.
        /// </summary>
        /// <param name="serverId">The Server.</param>
        protected TwoWayCommunicationBase(ServerId serverId) {
            // A null serverId is stored as given. The parameterless constructor supplies the
            // master site's ServerId instead.
            this.serverId = serverId;
        }

        /// <summary>
        /// The service is looked up again on every access. If the manager has none for this server,
        /// the result is false, not an exception.
        /// </summary>
        public bool IsConnected => (CommunicationService?.IsConnected).GetValueOrDefault(false);

        /// <summary>
        /// Gets the communication service.
        /// </summary>
        /// <value>
        /// The communication service.
        /// </value>
        private MessageCommunication CommunicationService => MessageCommunicationManager.Get(serverId);

        /// <summary>
        /// Broadcasts the message.
        /// </summary>
        /// <typeparam name="T">The data type.</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="payload">The payload.</param>
        public async void BroadcastMessage<T>(string requestFilter, T payload) {
            // As an async void method, it gives callers nothing to await and no exceptions. All
            // failures are only logged here. The message has no channel id, so no reply is
            // possible.
            try {
                InternalMessage<T> message = new InternalMessage<T>(payload, requestFilter);

                await SendMessage(requestFilter, message);
            } catch (Exception ex) {
                Logger.LogException(ex);
            }
        }

        public async Task TryToInitiateCommunicationChannels() => await EnsureCommunicationChannelsAreOpen();
        
        /// <summary>
        /// Register as an asynchronous operation.
        /// </summary>
        /// <param name="messageReceiver">The message receiver.</param>
        /// <param name="communicationChannelId">The data source channel identifier.</param>
        /// <param name="ensureCommunicationFilterRegistration">if set to <c>true</c> [ensure info filter registration].</param>
        /// <returns></returns>
        protected async Task< object> RegisterAsync(MessageReceiver messageReceiver, string communicationChannelId, bool ensureCommunicationFilterRegistration = false) {
            // A null token means no connection after waiting, or a failed registration. Callers
            // treat null as no connection.
            object token = null;

            try {
                // Ensure the communication channel is open
                await EnsureCommunicationChannelsAreOpen();

                if (IsConnected) {
                    CommunicationIdFilter filter = new CommunicationIdFilter(communicationChannelId);

                    // Register the communication filter
                    token = CommunicationService.RegisterCommunicationFilter(messageReceiver, filter);

                    // if user requested it ensure that the registration of the filter is also enured
                    if (ensureCommunicationFilterRegistration) {
                        // This blocks the calling thread for up to TimeoutInSeconds (100 s by
                        // default) while the filter registration completes.
                        CommunicationService.WaitForCommunicationFilterRegistration(filter, TimeSpan.FromSeconds(TimeoutInSeconds));
                    }
                }
            } catch (Exception ex) {
                Logger.LogException(ex);
            }

            return token;
        }

        /// <summary>
        /// Uns the register.
        /// </summary>
        /// <param name="token">The token.</param>
        protected void UnRegister(object token) {
            // When disconnected, nothing is unregistered and the token is simply dropped.
            if (IsConnected) {
                CommunicationService.UnRegisterCommunicationFilter(token);
            }
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <typeparam name="T">The type of the request message</typeparam>
        /// <param name="filterString">The filter string.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        protected async Task<bool> SendMessage<T>(string filterString, InternalMessage<T> message) {
            // True means only that TransmitMessage was called, not that anyone received the
            // message. False means no connection after waiting.
            bool messageSentSuccessfully = false;

            await EnsureCommunicationChannelsAreOpen();

            if (IsConnected) {
                // The filter string is the broadcast topic that listeners match. The payload
                // travels as serialized text.
                Message sentMessage = new Message(filterString, Serializer.Serialize(message));

                // broadcast message
                CommunicationService.TransmitMessage(sentMessage, null, null, null);

                messageSentSuccessfully = true;
            }

            return messageSentSuccessfully;
        }

        /// <summary>
        /// Ensures the communication channels are open.
        /// </summary>
        protected async Task EnsureCommunicationChannelsAreOpen() {
            // Fast path without taking the lock.
            if (IsConnected) {
                return;
            }

            // The semaphore is static, so every instance and every server shares it. A slow
            // connection to one server delays connection attempts to all others.
            try {
                // Asynchronous Lock to avoid double enrollment
                await semaphoreSlim?.WaitAsync();

                // Checked again after acquiring the lock, because another caller may have
                // connected while this one waited.
                if (IsConnected) {
                    return;
                }

                MessageCommunicationManager.Start(serverId);
                // On reconnection this event triggers ReinitializeHandlers. Dispose detaches it. It
                // is detached first, so a later attempt while disconnected attaches it only once.
                CommunicationService.ConnectionStateChangedEvent -= CommunicationService_ConnectionStateChangedEvent;
                CommunicationService.ConnectionStateChangedEvent += CommunicationService_ConnectionStateChangedEvent;
                
                // Wait at most the configured timeout
                var timeoutAt = DateTime.Now.AddSeconds(TimeoutInSeconds);
                // Polls every 100 ms until connected or the timeout passes; with the default 100
                // s, about 1000 checks.
                while (!IsConnected && DateTime.Now < timeoutAt) {
                    await Task.Delay(100);
                }

                if (IsConnected) {
                    Logger.Log("Connection to " + serverId.ServerHostname + " was successful!");
                } else {
                    Logger.Log("Cannot communicate with server " + serverId.ServerHostname + ".");
                }
            } catch (Exception ex) {
                // Failures are logged and not rethrown. Callers see the failure only through
                // IsConnected staying false.
                Logger.LogException(ex, "Error while trying to Ensure communication chanells are open!");
            } finally {
                // The finally block also releases the lock on the early return above.
                semaphoreSlim?.Release();
            }
        }

        /// <summary>
        /// Reinitializes the handlers.
        /// </summary>
        protected virtual async Task ReinitializeHandlers() => 
                await Task.CompletedTask;


        /// <summary>
        /// Handles the ConnectionStateChangedEvent event of the CommunicationService.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void CommunicationService_ConnectionStateChangedEvent(object sender, EventArgs e) {
            if (IsConnected) {
                // The task is discarded, so exceptions thrown by an override are not observed
                // here.
                _ = ReinitializeHandlers();
            }
        }

        #region Dispose methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose() {
            // Dispose of unmanaged resources.
            Dispose(true);

            // Suppress finalization.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        ~TwoWayCommunicationBase() {
            // Passes false so that the finalizer never touches the communication service or other
            // managed objects.
            Dispose(false);
        }


        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c>
        /// to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing) {

            if (disposed) {
                return;
            }

            // The handler is removed only on explicit Dispose, and only if the manager still has a
            // service for this server.
            if (disposing && CommunicationService != null) {
                CommunicationService.ConnectionStateChangedEvent -= CommunicationService_ConnectionStateChangedEvent;
            }

            disposed = true;
        }
        #endregion


        private bool disposed = false;

        /// <summary>
        /// Communication Server
        /// </summary>
        private readonly ServerId serverId;

        /// <summary>
        /// Asynchronous Locking
        /// </summary>
        private static readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);
    }
}
