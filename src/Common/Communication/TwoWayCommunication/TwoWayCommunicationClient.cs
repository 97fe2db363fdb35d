using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;
using BriroFen.Common.Collections;
using BriroFen.Common.Helpers;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Common.Communication.TwoWayCommunication {
    /// <summary>
    /// Callback-based client. Each reply is delivered through the RequestInfo stored for it.
    /// Finished and timed-out requests are cleared only when some response arrives.
    /// </summary>
    public class TwoWayCommunicationClient : TwoWayCommunicationBase {
        /// <summary>
        /// Initializes a new instance of the <see cref="TwoWayCommunicationClient"/> class.
        /// </summary>
        public TwoWayCommunicationClient() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TwoWayCommunicationClient"/> class.
        /// </summary>
        /// <param name="serverId">The Recording Server.</param>
        public TwoWayCommunicationClient(ServerId serverId) : base(serverId) { }

        /// <summary>
        /// Sends the request.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="callback">The callback.</param>
        public void SendRequest<TResult>(string requestFilter, Action<Response<TResult>> callback) => 
            SendRequest<object, TResult>(requestFilter, null, callback);

        /// <summary>
        /// Sends the request.
        /// </summary>
        /// <typeparam name="T">The type of the argument.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="payload">The status.</param>
        /// <param name="callback">The callback.</param>
        public async void SendRequest<T, TResult>(string requestFilter, T payload, Action<Response<TResult>> callback) {
            // Being async void, this returns to the caller at the first await. Errors are only
            // logged; the callback hears about a missing connection only.
            try {
                InternalMessage<T> message;

                // If there is an existing channel for the filter use it, otherwise create a new one
                if (responseChannels.ContainsKey(requestFilter)) {
                    message = new InternalMessage<T>(payload, requestFilter, responseChannels[requestFilter]);
                } else {

                    // Generate new channel info
                    string newChannelId = Guid.NewGuid().ToString();

                    message = new InternalMessage<T>(payload, requestFilter, newChannelId);

                    // We need to register a callback method for the new Info Channel
                    var token = await Task.Run(() => { return RegisterAsync(CallbackHandler<T,TResult>, message.ChannelId, true); });
                    if (token == null) {
                        // A missing connection is reported through the callback as BadRequest
                        // instead of an exception.
                        Response<TResult> returnValue = new Response<TResult>() { Status = ResponseStatuses.BadRequest, ErrorMessage = "No connection to the server! Please retry!" };

                        // return the information with error message
                        callback(returnValue);
                        return;
                    }

                    // Tokens are kept for Dispose, which unregisters each filter.
                    lock (tokens)
                        tokens.Add(token);

                    // register the channel
                    responseChannels.Add(requestFilter, newChannelId);
                }

                // register the request
                requests.Add(message.MessageId, new RequestInfo<TResult>(callback, DateTime.Now.AddSeconds(TimeoutInSeconds)));

                // broadcast message
                await SendMessage(requestFilter, message);
            } catch (Exception ex) {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Callbacks the handler.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="sender">The sender.</param>
        private object CallbackHandler<T, TResult>(Message message, VideoOS.Platform.FQID destination, VideoOS.Platform.FQID sender) {

            // This early return happens before the try, so the cleanup in finally does not run for
            // empty messages.
            if (string.IsNullOrWhiteSpace(message.Data?.ToString())) {
                Logger.LogError("Internal request message is empty or null.");
                return null;
            }

            try {
                InternalMessage<Response<TResult>> response = Serializer.Deserialize<InternalMessage<Response<TResult>>>(message.Data.ToString());

                if (response == null) {
                    Logger.LogError($"Cannot read the message: {message.Data}");
                    return null;
                }

                // A missing key throws KeyNotFoundException, which is logged below. The cleanup in
                // finally still runs.
                requests[response.RequestFilter].InvokeCallbackMethod(response.Data);
            } catch (Exception ex) {
                Logger.LogException(ex, "Exception was thrown when handling the response.");
            } finally {
                // Timeouts are only detected here. A request whose reply never comes is timed out
                // only when some later response arrives on this client.
                ClearFinishedOrTimedOutRequests<TResult>();
            }

            return null;
        }

        /// <summary>
        /// Clears the completed requests.
        /// </summary>
        private void ClearFinishedOrTimedOutRequests<T>() {
            // Keys are collected during the scan and removed afterwards.
            List<string> itemsForRemoval = new List<string>();

            // look for completed requests 
            foreach (var request in requests) {
                IRequestInfo requestInfo = request.Value;

                if (requestInfo.IsCompleted) {
                    itemsForRemoval.Add(request.Key);
                } else if (request.Value.TimeoutAt <= DateTime.Now) {
                    Response<T> response = new Response<T>() { Status = ResponseStatuses.Timeout, ErrorMessage = "The request timeouted!" };
                    requestInfo.InvokeCallbackMethod(response);
                    itemsForRemoval.Add(request.Key);
                }
            }


            foreach (var itemForRemoval in itemsForRemoval) {
                requests.Remove(itemForRemoval);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c>
        /// to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing) {
            if (disposed) {
                return;
            }

            if (disposing) {
                foreach (var token in tokens) {
                    UnRegister(token);
                }
                // Pending requests are dropped without invoking their callbacks.
                requests.Clear();
            }

            disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Kept separate from the base class flag, which is private; each level guards its own
        /// cleanup.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Saved callbacks from each request
        /// </summary>
        private ConcurrentDictionary<string, IRequestInfo> requests = new ConcurrentDictionary<string, IRequestInfo>();

        /// <summary>
        /// Dictionary holding the Filter and its responce Channel ID
        /// </summary>
        ConcurrentDictionary<string, string> responseChannels = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// The tokens
        /// </summary>
        private readonly List<object> tokens = new List<object>();
    }
}
