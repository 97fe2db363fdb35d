/*
 * Sends platform messages on the current site's message communication channel, holding them in a
 * queue while the channel is not connected and flushing that queue on each Transmit and on each
 * connection state change. The constructor gets or starts the channel for the site's server.
 * Receivers can be registered by communication id, and the registrations are tracked so
 * UnregisterCommunicationFilters and Dispose can remove them.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;



namespace BriroFen.Common.Helpers
{
    public class MessageTransmitter : IDisposable
    {
        private MessageCommunication messageCommunication;
        private bool disposed;

        /// <summary>
        /// Messages waiting for a connection, in send order; locked on itself for both enqueue and
        /// flush.
        /// </summary>
        private Queue<Message> queuedMessages = new Queue<Message>();
        /// <summary>
        /// Tokens returned by RegisterCommunicationFilter, kept so each registration can be undone
        /// later.
        /// </summary>
        private readonly List<object> messageCommunicationFilters = new List<object>();



        public MessageTransmitter()
        {
            Init();
        }

        /// <summary>
        /// Enqueue first, then flush: if the channel is down the message stays queued and is sent
        /// later, in order with any earlier ones.
        /// </summary>
        public void Transmit(Message message)
        {
            lock (queuedMessages)
                queuedMessages.Enqueue(message);
            TransmitMessages();
        }

        public void RegisterCommunicationFilter(MessageReceiver messageReceiver, string messageReceiverId)
        {
            messageCommunicationFilters.Add(messageCommunication.RegisterCommunicationFilter(messageReceiver, new CommunicationIdFilter(messageReceiverId)));
        }

        public void UnregisterCommunicationFilters()
        {
            foreach (var messageCommunicationFilter in messageCommunicationFilters)
                messageCommunication.UnRegisterCommunicationFilter(messageCommunicationFilter);
            messageCommunicationFilters.Clear();
        }



        private void Init()
        {
            var serverId = EnvironmentManager.Instance.CurrentSite.ServerId;
            messageCommunication = MessageCommunicationManager.Get(serverId);
            // When no channel exists yet for this server, one is started and then fetched again.
            if(messageCommunication == null)
            {
                MessageCommunicationManager.Start(serverId);
                messageCommunication = MessageCommunicationManager.Get(serverId);
            }

            messageCommunication.ConnectionStateChangedEvent += MessageCommunication_ConnectionStateChangedEvent;
        }

        private void TransmitMessages()
        {
            // Nothing is sent while disconnected; the queue keeps its messages for the next
            // Transmit or state change.
            if (messageCommunication.IsConnected)
            {
                lock (queuedMessages)
                    while (queuedMessages.Count > 0)
                    {
                        Message message = queuedMessages.Dequeue();
                        messageCommunication.TransmitMessage(message, null, null, null);
                    }
            }
        }

        /// <summary>
        /// Runs on any state change; since TransmitMessages checks IsConnected itself, only a
        /// change to connected actually sends anything.
        /// </summary>
        private void MessageCommunication_ConnectionStateChangedEvent(object sender, EventArgs e)
        {
            TransmitMessages();
        }



        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Set before cleanup so a second Dispose does nothing; messages still queued at
                // this point are not transmitted.
                disposed = true;
                if (disposing)
                {
                    // Filters are removed while the channel is still alive, since unregistering
                    // goes through it.
                    UnregisterCommunicationFilters();
                    if (messageCommunication != null)
                    {
                        messageCommunication.ConnectionStateChangedEvent -= MessageCommunication_ConnectionStateChangedEvent;
                        messageCommunication.Dispose();
                        messageCommunication = null;
                    }
                }
            }
        }
    }
}
