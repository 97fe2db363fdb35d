namespace Common.Communication.TwoWayCommunication {
    /// <summary>
    /// Information about each reponse handler
    /// </summary>
    public class ResponseHandler<T> : IResponseHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResponseHandler{T}"/> class.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="handler">The handler.</param>
        /// <param name="messageReceiver">The message receiver.</param>
        public ResponseHandler(object token, System.Action<T> handler, VideoOS.Platform.MessageReceiver messageReceiver)
        {
            // Token holds the registration that was returned for this handler, kept so the handler
            // can be released later.
            Token = token;
            Handler = handler;
            MessageReceiver = messageReceiver;
        }

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>
        /// The token.
        /// </value>
        public object Token { get; set; }

        /// <summary>
        /// Gets the handler.
        /// </summary>
        /// <value>
        /// The handler.
        /// </value>
        public System.Action<T> Handler { get; private set; }

        /// <summary>
        /// Gets the message receiver.
        /// </summary>
        /// <value>
        /// The message receiver.
        /// </value>
        public VideoOS.Platform.MessageReceiver MessageReceiver { get; private set; }

        /// <summary>
        /// Invokes the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        public object Invoke(object model)
        {
            // The cast throws InvalidCastException when model is not a T. When T is a value type,
            // a null model also throws.
            Handler((T)model);

            // An Action produces no result, so callers always get null back from this handler.
            return null;
        }
    }

/// <summary>
/// Information about each reponse handler
/// </summary>
    public class ResponseHandler<T, TResult> : IResponseHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResponseHandler{T, TResult}"/> class.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="handler">The handler.</param>
        /// <param name="messageReceiver">The message receiver.</param>
        public ResponseHandler(object token, System.Func<T, TResult> handler, VideoOS.Platform.MessageReceiver messageReceiver)
        {
            // Same layout as the single-type handler, except that here the handler's result is
            // returned.
            Token = token;
            Handler = handler;
            MessageReceiver = messageReceiver;
        }

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>
        /// The token.
        /// </value>
        public object Token { get; set; }

        /// <summary>
        /// Gets the handler.
        /// </summary>
        /// <value>
        /// The handler.
        /// </value>
        public System.Func<T, TResult> Handler { get; private set; }

        /// <summary>
        /// Gets the message receiver.
        /// </summary>
        /// <value>
        /// The message receiver.
        /// </value>
        public VideoOS.Platform.MessageReceiver MessageReceiver { get; private set; }

        /// <summary>
        /// Invokes the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        public object Invoke(object model)
        {
            // The same cast rules apply as in the single-type handler. The handler's TResult comes
            // back boxed as object.
            return Handler((T)model);
        }
    }
}
