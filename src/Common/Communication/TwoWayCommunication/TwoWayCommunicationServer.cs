using Common.Logging;
using BriroFen.Common;
using BriroFen.Common.Collections;
using BriroFen.Common.Helpers;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Common.Communication.TwoWayCommunication
{

    /// <summary>
    /// This class implemented a component which will handle requests from the client components (regardless of client type: websocket/rest, incoming event handler, incoming messsage
    /// </summary>
    public class TwoWayCommunicationServer : TwoWayCommunicationBase
    {
        #region Public constructors

        /// <summary>
        /// Constructor for Server
        /// </summary>
        public TwoWayCommunicationServer() { }
        /// <summary>
        /// Constructor for Server
        /// </summary>
        /// <param name="server"></param>
        public TwoWayCommunicationServer(ServerId server) : base(server) { }
        #endregion

        #region Private fields

        /// <summary>
        /// Guards Dispose so StopListeningAll runs at most once.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Registered concrete responders to the concrete request. Key is a request name (router path, message filter).
        /// </summary>
        private ConcurrentDictionary<string, IResponseHandler> registeredHandlers = new ConcurrentDictionary<string, IResponseHandler>();

        #endregion

        #region Public methods
        /// <summary>
        /// The method registered a handler for the corresponding request. The handler must return a object to the requester.
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="requestFilter"> The filter method requested from the client.</param>
        /// <param name="handler"> The handler for the registered filter.</param>
        public async void ListenForRequest<TResult>(string requestFilter, Func<object, TResult> handler)
        {
            // The async void method cannot surface errors to the caller, so failures are logged
            // here and registration quietly does not happen.
            try 
            {
                var messageReceiver = new MessageReceiver(RequestHandler<object, TResult>);
                var token = await RegisterAsync(messageReceiver, requestFilter, false);
                // The lock keeps this insert from interleaving with StopListening,
                // StopListeningAll and ReinitializeHandlers, which all take the same lock.
                lock (registeredHandlers)
                {
                    // TryAdd leaves an existing entry in place, so a second registration for the
                    // same filter does not replace the first handler, and its receiver is
                    // unregistered again.
                    if (!registeredHandlers.TryAdd(requestFilter, new ResponseHandler<object, TResult>(token, handler, messageReceiver)))
                        UnRegister(token);
                }
            }   catch (Exception e) {Logger.LogException(e); }
            
        }
        /// <summary>
        /// The method registered a handler for the corresponding request. The handler must return a object to the requester.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="requestFilter"> The filter method requested from the client.</param>
        /// <param name="handler"> The handler for the registered filter.</param>
        public async void ListenForRequest<T, TResult>(string requestFilter, Func<T, TResult> handler)
        {
            try 
            {
                var messageReceiver = new MessageReceiver(RequestHandler<T, TResult>);
                var token = await RegisterAsync(messageReceiver, requestFilter, false);
                lock (registeredHandlers)
                {
                    if (!registeredHandlers.TryAdd(requestFilter, new ResponseHandler<T, TResult>(token, handler, messageReceiver)))
                        UnRegister(token);
                }
            }   catch (Exception e) {Logger.LogException(e); }
            
        }

        /// <summary>
        /// The method registered a handler for the corresponding request. The handler don't return a object to the requester. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="requestFilter"> The filter method requested from the client.</param>
        /// <param name="handler"> The handler for the registered filter.</param>
        public async void ListenForMessage<T>(string requestFilter, Action<T> handler)
        {
            try 
            {
                var messageReceiver = new MessageReceiver(RequestHandler<T>);
                var token = await RegisterAsync(messageReceiver, requestFilter, false);
                lock (registeredHandlers)
                {
                    if (!registeredHandlers.TryAdd(requestFilter, new ResponseHandler<T>(token, handler, messageReceiver)))
                        UnRegister(token);
                }
            }   catch (Exception e) {Logger.LogException(e); }
            
        }
        /// <summary>
        /// The method registered a handler for the corresponding request. The handler don't return a object to the requester. 
        /// </summary>
        /// <param name="requestFilter"> The filter method requested from the client.</param>
        /// <param name="handler"> The handler for the registered filter.</param>
        public async void ListenForMessage(string requestFilter, Action<object> handler)
        {
            try 
            {
                var messageReceiver = new MessageReceiver(RequestHandler<object>);
                // The receiver registered here is a second instance, not messageReceiver;
                // ReinitializeHandlers later re-registers the stored messageReceiver.
                var token = await RegisterAsync(new MessageReceiver(RequestHandler<object>), requestFilter, false);
                lock (registeredHandlers)
                {
                    if (!registeredHandlers.TryAdd(requestFilter, new ResponseHandler<object>(token, handler, messageReceiver)))
                        UnRegister(token);
                }
            }   catch (Exception e) {Logger.LogException(e);}
            
        }

        /// <summary>
        /// Stop handle the concrete request.
        /// </summary>
        /// <param name="requestFilter"> The concrete request.</param>
        public void StopListening(string requestFilter)
        {
            lock (registeredHandlers)
            {
                // Throws KeyNotFoundException for a filter that was never registered or was
                // already stopped.
                UnRegister(registeredHandlers[requestFilter].Token);
                registeredHandlers.TryRemove(requestFilter, out _);
            }
        }

        /// <summary>
        /// Stop listening for all registered requests.
        /// </summary>
        public void StopListeningAll()
        {
            lock (registeredHandlers)
            {
                // Keys are copied to a list first because StopListening removes entries while the
                // loop runs; the lock is reentrant, so the nested lock in StopListening does not
                // block.
                foreach (string requestFilter in registeredHandlers.Keys.ToList())
                    StopListening(requestFilter);
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// When the streamer leaves the server, all handlers should be reinitialize.
        /// </summary>
        /// <returns></returns>
        protected override Task ReinitializeHandlers()
        {
            // The old tokens are unregistered and the dictionary cleared, then every handler is
            // registered again with its stored receiver.
            lock (registeredHandlers)
            {
                var registeredHandlersCopy = new ConcurrentDictionary<string, IResponseHandler>(registeredHandlers);
                StopListeningAll();
                foreach (var item in registeredHandlersCopy)
                {
                    // Blocks on the registration result while holding the lock.
                    var token = RegisterAsync(item.Value.MessageReceiver, item.Key, false).Result;
                    item.Value.Token = token;
                    // The same dictionary is refilled, as it is also the lock that the other
                    // methods take.
                    registeredHandlers.TryAdd(item.Key, item.Value);
                }
            }


            return Task.CompletedTask;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// The method parses incoming data from the clients, fetch the concrete handler and return data from it.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="message"></param>
        /// <param name="destination"></param>
        /// <param name="sender"></param>
        /// <returns></returns>
        private async Task RequestHandler<T>(Message message, FQID destination, FQID sender)
        {
            // Null or whitespace payloads are dropped with only a log entry; no reply is sent.
            if (string.IsNullOrWhiteSpace(message.Data?.ToString()))
            {
                Logger.LogError("Internal request message is empty or null.");
                return;
            }

            var request = Serializer.Deserialize<InternalMessage<T>>(message.Data.ToString());
            if (request != null)
            {
                try
                {
                    // A missing filter key throws inside Task.Run and is logged like any handler
                    // exception.
                    await Task.Run(() => registeredHandlers[request.RequestFilter].Invoke(request.Data));
                }
                catch (Exception e)
                {
                    Logger.LogException(e, $"The handler for the request throw an exception! Message: {e.Message}");
                }

            }
        }

        /// <summary>
        /// The method parses incoming data from the clients, fetch the concrete handler and return data from it.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="message"></param>
        /// <param name="destination"></param>
        /// <param name="sender"></param>
        /// <returns></returns>
        private async Task RequestHandler<T, TResult>(Message message, FQID destination, FQID sender)
        {
            if (string.IsNullOrWhiteSpace(message.Data?.ToString()))
            {
                Logger.LogError("Internal request message is empty or null.");
                return;
            }

            // The payload is XML for InternalMessage<T>; if the result is not that type,
            // Deserialize<T> yields null and no reply is sent.
            var request = Serializer.Deserialize<InternalMessage<T>>(message.Data.ToString());
            if (request != null)
            {
                // Handler failures become a ServerException reply rather than leaving the client
                // waiting.
                InternalMessage<Response<TResult>> response = new InternalMessage<Response<TResult>>(await Task.Run(() =>
                {
                    Response<TResult> result = new Response<TResult>();

                    try
                    {
                        // The cast throws InvalidCastException if the stored handler returns
                        // another type; that ends up as a ServerException reply.
                        result.Data = (TResult)registeredHandlers[request.RequestFilter].Invoke(request.Data);
                        result.Status = ResponseStatuses.Ok;
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e, $"The handler for the request throw an exception! Message: {e.Message}");
                        result.ErrorMessage = $"The handler for the request throw an exception! Message: {e.Message}";
                        result.Status = ResponseStatuses.ServerException;
                    }

                    return result;
                }), request.MessageId, request.ChannelId);

                // The reply goes to the channel the client put in the request, carrying its
                // MessageId so the client can match it.
                await SendMessage(request.ChannelId, response);
            }
            else
            {
                Response<TResult> result = new Response<TResult> { Status = ResponseStatuses.BadRequest, ErrorMessage = "Cannot read the message request." };
            }
        }
        #endregion

        #region Disposable implementation

        /// <summary>
        /// Just basic IDisposable implementation.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                StopListeningAll();
            }

            disposed = true;

            base.Dispose(disposing);
        }
        #endregion
    }
}
