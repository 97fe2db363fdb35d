// Part of the stand-in for the VMS SDK: the message bus between plug-ins.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VideoOS.Platform.Messaging
{
    public class Message
    {
        public Message(string messageId, object data = null)
        {
            MessageId = messageId;
            Data = data;
        }

        public string MessageId { get; }

        public object Data { get; }

        public FQID ExternalMessageSourceEndPoint { get; internal set; }
    }

    public class MessageIdFilter
    {
        public MessageIdFilter(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; }
    }

    public class CommunicationIdFilter
    {
        public CommunicationIdFilter(string id)
        {
            Id = id;
        }

        public CommunicationIdFilter(string id, string name, object relatedFQID) : this(id) { }

        public string Id { get; }
    }

    public static class MessageId
    {
        public static class System
        {
            public const string LicenseChangedIndication = "System.LicenseChangedIndication";
            public const string SystemConfigurationChangedIndication = "System.SystemConfigurationChangedIndication";
            public const string LocalConfigurationChangedIndication = "System.LocalConfigurationChangedIndication";
        }

        public static class SmartClient
        {
            public const string ThemeChangedIndication = "SmartClient.ThemeChangedIndication";
        }
    }

    public class MessageCommunication : IDisposable
    {
        private readonly ReceiverRegistry<CommunicationIdFilter> filters = new ReceiverRegistry<CommunicationIdFilter>();

        internal MessageCommunication() { }

        public bool IsConnected { get; private set; }

        public event EventHandler ConnectionStateChangedEvent;

        internal void SetConnected(bool connected)
        {
            IsConnected = connected;
            ConnectionStateChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public object RegisterCommunicationFilter(MessageReceiver receiver, CommunicationIdFilter filter) => filters.Register(receiver, filter);

        public void UnRegisterCommunicationFilter(object registration) => filters.Unregister(registration);

        public void WaitForCommunicationFilterRegistration(CommunicationIdFilter filter, TimeSpan timeout)
        {
            var until = DateTime.Now + timeout;
            while (!filters.Matching(registered => registered == filter).Any() && DateTime.Now < until)
            {
                Thread.Sleep(10);
            }
        }

        public void TransmitMessage(Message message, FQID destination, FQID relatedFQID, FQID sender)
        {
            message.ExternalMessageSourceEndPoint = sender;
            foreach (var receiver in filters.Matching(filter => filter.Id == message.MessageId))
            {
                Task.Run(() => receiver(message, destination, sender));
            }
        }

        public void Dispose()
        {
            MessageCommunicationManager.Remove(this);
            SetConnected(false);
        }
    }

    public static class MessageCommunicationManager
    {
        private static readonly ConcurrentDictionary<string, MessageCommunication> communications = new ConcurrentDictionary<string, MessageCommunication>();

        public static void Start(ServerId serverId)
        {
            var created = false;
            var communication = communications.GetOrAdd(serverId.Uri.ToString(), _ => { created = true; return new MessageCommunication(); });
            if (created)
            {
                communication.SetConnected(true);
            }
        }

        public static MessageCommunication Get(ServerId serverId)
        {
            return communications.TryGetValue(serverId.Uri.ToString(), out var communication) ? communication : null;
        }

        internal static void Remove(MessageCommunication communication)
        {
            foreach (var key in communications.Where(c => c.Value == communication).Select(c => c.Key).ToList())
            {
                communications.TryRemove(key, out _);
            }
        }
    }
}
