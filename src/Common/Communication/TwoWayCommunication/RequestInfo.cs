namespace Common.Communication.TwoWayCommunication {
    /// <summary>
    /// A pending callback request held by the callback client. It is removed once IsCompleted is
    /// set or TimeoutAt has passed.
    /// </summary>
    public class RequestInfo<T> : IRequestInfo {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequestInfo{T}"/> class.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="timeoutAt">The timeout at.</param>
        public RequestInfo(System.Action<Response<T>> callback, System.DateTime timeoutAt)
        {
            this.callback = callback;
            TimeoutAt = timeoutAt;
        }

        /// <summary>
        /// Gets the timeout at.
        /// </summary>
        /// <value>
        /// The timeout at.
        /// </value>
        public System.DateTime TimeoutAt { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is completed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is completed; otherwise, <c>false</c>.
        /// </value>
        public bool IsCompleted { get; private set; } = false;

        /// <summary>
        /// Invokes the callback method.
        /// </summary>
        /// <param name="data">The data.</param>
        public void InvokeCallbackMethod(object data)
        {
            // There are three outcomes. A Response<T> is passed through unchanged. Any other
            // non-null object becomes a NoResponse error. Null reaches the callback as null.
            if (data != null)
            {
                Response<T> typedResponse = data as Response<T>;
                if (typedResponse != null)
                {
                    callback(typedResponse);
                }
                else
                {
                    callback(new Response<T>()
                    {
                        Status = ResponseStatuses.NoResponse,
                        ErrorMessage = "Cannot read the response."
                    });
                }
            }
            else
            {
                callback(null);
            }

            // This is set only after the callback returns. If the callback throws, the request
            // stays incomplete and can still be timed out later.
            IsCompleted = true;
        }

        /// <summary>
        /// The callback
        /// </summary>
        private System.Action<Response<T>> callback;
    }

}
