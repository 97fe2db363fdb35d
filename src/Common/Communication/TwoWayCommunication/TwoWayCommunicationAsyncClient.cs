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
    /// Asynchronous client responsible for sync for sync communication between xProtect plugins
    /// </summary>
    public class TwoWayCommunicationAsyncClient : TwoWayCommunicationBase {
        /// <summary>
        /// Initializes a new instance of the <see cref="TwoWayCommunicationAsyncClient"/> class.
        /// </summary>
        public TwoWayCommunicationAsyncClient() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TwoWayCommunicationAsyncClient"/> class.
        /// </summary>
        /// <param name="server">The Recording Server.</param>
        public TwoWayCommunicationAsyncClient(ServerId server) : base(server) { }

        /// <summary>
        /// Sends the request asynchronously.
        /// </summary>
        /// <typeparam name="TResult">The type of the status.</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <returns>
        /// Task with return value of the given response
        /// </returns>
        public async Task<Response<TResult>> SendRequestAsync<TResult>(string requestFilter) {
            return await SendRequestAsync<object, TResult>(requestFilter, null);
        }

        /// <summary>
        /// Sends the request asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of the argument.</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="payload">The status.</param>
        /// <returns>
        /// Task with return value of the given response
        /// </returns>
        public async Task<Response<T>> SendRequestAsync<T>(string requestFilter, T payload) {
            return await SendRequestAsync<T, T>(requestFilter, payload);
        }

        /// <summary>
        /// Sends the request asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of the argument.</typeparam>
        /// <typeparam name="TResult">The type of the result</typeparam>
        /// <param name="requestFilter">The request filter.</param>
        /// <param name="payload">The status.</param>
        /// <returns>
        /// Task with return value of the given response
        /// </returns>
        public async Task<Response<TResult>> SendRequestAsync<T, TResult>(string requestFilter, T payload) {
            InternalMessage<T> message;

            // If there is an existing channel for the filter use it, otherwise create a new one
            if (responseChannels.ContainsKey(requestFilter)) {
                message = new InternalMessage<T>(payload, requestFilter, responseChannels[requestFilter]);
            } else {
                string newChannelId = Guid.NewGuid().ToString();

                message = new InternalMessage<T>(payload, requestFilter, newChannelId);

                // The receiver is bound to the TResult of this first request. Later requests with
                // the same filter reuse the channel and therefore this handler.
                var token = await RegisterAsync(CallbackHandler<TResult>, message.ChannelId, true);
                // RegisterAsync returns null when no connection came up or registration threw. In
                // that case the caller gets null, not a Response.
                if (token == null) {
                    Logger.LogError("No connection to the server! Please retry!");
                    return null;
                }

                // Tokens are kept so that Dispose can unregister every filter this client created.
                tokens.Add(token);

                // register the channel
                responseChannels.Add(requestFilter, newChannelId);
            }

            // Add the message Id. This is used to keep track of the callback methods
            requestResults.Add(message.MessageId, null);

            // broadcast message
            await SendMessage(requestFilter, message);

            // This never throws on timeout or close. Those outcomes come back as Response objects
            // with status Timeout or NoResponse.
            return await AwaitResponse<TResult>(message.MessageId);
        }

        /// <summary>
        /// Callbacks the handler.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="sender">The sender.</param>
        private object CallbackHandler<T>(Message message, VideoOS.Platform.FQID destination, VideoOS.Platform.FQID sender) {

            // Empty data is dropped without recording anything, so a waiting request keeps polling
            // until its timeout.
            if (string.IsNullOrWhiteSpace(message.Data?.ToString())) {
                Logger.LogError("Internal request message is empty or null.");
                return null;
            }

            Response<T> result = null;

            // Replies are expected as InternalMessage wrapping a Response<T>, the same shape
            // SendMessage serializes.
            InternalMessage<Response<T>> response = Serializer.Deserialize<InternalMessage<Response<T>>>(message.Data.ToString());

            if (response == null) {
                var errorMessage = $"Cannot read the message: {message.Data}";
                Logger.LogError(errorMessage);
                result = new Response<T>() { ErrorMessage = errorMessage, Status = ResponseStatuses.BadRequest };
                // This object goes back to the messaging layer, not to the waiting request.
                return result;
            }

            if (!requestResults.ContainsKey(response.RequestFilter)) {
                var errorMessage = $"Trying to handle unknown request with filter: {response.RequestFilter}";
                    Logger.Log(errorMessage);
                result = new Response<T>() { ErrorMessage = errorMessage, Status = ResponseStatuses.BadRequest };
            }

            // Precedence: the unknown-filter error wins. Otherwise the sender's Response is used.
            // If that is null, a NoResponse error is built.
            if (result == null) {
                result = response.Data;
            }

            if (result == null) {
                Logger.LogError($"Cannot understand the response: {response.Data}");
                result = new Response<T>() { Status = ResponseStatuses.NoResponse, ErrorMessage = $"Cannot understand the response: {response.Data}" };
            }

            requestResults[response.RequestFilter] = result;
            // The outcome is delivered through requestResults, so the messaging layer gets null
            // here.
            return null;
        }

        /// <summary>
        /// Awaits the response.
        /// </summary>
        /// <param name="messageId">The message id.</param>
        /// <returns></returns>
        private async Task<Response<T>> AwaitResponse<T>(string messageId) {
            // The indexer throws KeyNotFoundException if the id was never added. An entry added
            // before sending holds null until a result arrives.
            Response<T> returnValue = requestResults[messageId] as Response<T>;

            // With the default 100 seconds, the deadline is now plus 100 s. At one check per 100
            // ms, that is about 1000 polls at most.
            var timeoutAt = DateTime.Now.AddSeconds(TimeoutInSeconds);
            while (returnValue == null) {
                // Timeout
                if (timeoutAt < DateTime.Now) {
                    returnValue = new Response<T>();
                    returnValue.Status = ResponseStatuses.Timeout;
                    returnValue.ErrorMessage = "The request timeouted!";
                    break;
                }

                // Set by Dispose, so pending waits end on their next poll instead of running to
                // the timeout.
                if (areCommunicationChannelsClosed) {
                    returnValue = new Response<T>();
                    returnValue.Status = ResponseStatuses.NoResponse;
                    returnValue.ErrorMessage = "The communication channels were closed!";
                    break;
                }

                await Task.Delay(100);
                returnValue = requestResults[messageId] as Response<T>;
            }

            // Removed on every exit, whether result, timeout or close, so finished ids do not
            // build up.
            requestResults.Remove(messageId);

            return returnValue;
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
                // Mark communication channels as closed
                areCommunicationChannelsClosed = true;

                for (int i = 0; i < tokens.Count; i++) {
                    UnRegister(tokens[i]);
                }

                // Clearing this means a later request would register a fresh channel.
                responseChannels.Clear();
            }

            disposed = true;

            // The base call detaches the connection-state handler.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Kept separate from the base class flag, which is private; each level guards its own
        /// cleanup.
        /// </summary>
        private bool disposed = false;

        private bool areCommunicationChannelsClosed = false;

        /// <summary>
        /// Saved results from each request
        /// </summary>
        private ConcurrentDictionary<string, IResponse> requestResults = new ConcurrentDictionary<string, IResponse>();

        /// <summary>
        /// The tokens
        /// </summary>
        ConcurrentList<object> tokens = new ConcurrentList<object>();

        /// <summary>
        /// Dictionary holding the Filter and its responce Channel ID
        /// </summary>
        ConcurrentDictionary<string, string> responseChannels = new ConcurrentDictionary<string, string>();

    }
}
