/*
 * Tracks one outgoing request: destination, payload, response callback and retry count, plus a
 * timer started at construction. Each time the timeout elapses, the timer passes this request to
 * the owner's callback. The timer repeats until Dispose stops it.
 */
using BriroFen.Common.Communication.Models;
using System;
using VideoOS.Platform;

namespace BriroFen.Common.Communication
{
    internal class MessageRequest : IDisposable
    {
        private Action<MessageRequest> timerCallback;
        private bool disposed = false;

        public MessageRequest(int requestTimeoutSeconds, Action<MessageRequest> timerCallback)
        {
            this.timerCallback = timerCallback;

            // 30 seconds becomes 30000 ms. A zero or negative timeout makes the timer constructor
            // throw ArgumentException.
            Timer = new System.Timers.Timer(new TimeSpan(0, 0, requestTimeoutSeconds).TotalMilliseconds);
            Timer.Elapsed += Timer_Tick;
            Timer.Start();
        }

        public FQID DestinationEndPoint { get; set; }

        public MessageDataRequestModel Data { get; set; }

        public Action<MessageDataResponseModel> ResponseCallback { get; set; }

        public System.Timers.Timer Timer { get; set; }

        /// <summary>
        /// Nothing here changes Retries; the owner counts attempts.
        /// </summary>
        public int Retries { get; set; }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // With no synchronizing object, this runs on a thread-pool thread, not the creating
            // thread.
            timerCallback?.Invoke(this);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;

                if (disposing)
                {
                    // Clearing the callback first means a tick already in flight after this point
                    // finds it null and does nothing.
                    timerCallback = null;

                    if (Timer != null)
                    {
                        Timer.Stop();
                        Timer.Elapsed -= Timer_Tick;
                        Timer = null;
                    }
                }
            }
        }
    }
}
