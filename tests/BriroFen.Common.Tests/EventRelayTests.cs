/*
 * Tests that the common handlers turn platform messages into their own events. These cover access
 * control events picked out of a new-events message, configuration change indications, theme
 * changes, MessageTransmitter's filter delivery and CustomCommunicationResponseListener's handling
 * of requests. Bus starts the stub message communication for the master site's server and returns
 * it. The stub's TransmitMessage runs each receiver on a thread-pool task, so tests that transmit
 * poll with Wait.Until or sleep. EnvironmentManager.SendMessage calls receivers on the caller's
 * thread, so tests that use it assert at once.
 */
using System.Collections.Generic;
using BriroFen.Common.Communication;
using BriroFen.Common.Communication.Models;
using BriroFen.Common.Helpers;
using BriroFen.Common.Services.AccessControl;
using BriroFen.Common.Services.ConfigurationChanged;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class EventRelayTests
    {
        private static MessageCommunication Bus()
        {
            var serverId = EnvironmentManager.Instance.MasterSite.ServerId;
            // Start only creates a communication the first time for a server URI, so every test
            // calling Bus shares the same one.
            MessageCommunicationManager.Start(serverId);
            return MessageCommunicationManager.Get(serverId);
        }

        [Fact]
        public void AccessControlEventsAreRaisedOncePerEvent()
        {
            var received = new List<AccessControlEvent>();
            var first = new AccessControlEvent();
            var second = new AccessControlEvent();
            // Receivers run on pool threads, so the list is locked while events are added.
            System.EventHandler<AccessControlEvent> handler = (sender, e) => { lock (received) received.Add(e); };
            AccessControlHandler.OnAccessControlEventReceived += handler;
            new AccessControlHandler().Dispose();

            // A plain BaseEvent sits between the two access control events; only the two
            // AccessControlEvent instances must come through, in their order.
            Bus().TransmitMessage(new Message("Server.NewEventsIndication", new List<BaseEvent> { first, new BaseEvent(), second }), null, null, null);

            Assert.True(Wait.Until(() => received.Count == 2));
            // The event is static, so the handler is removed to keep it from collecting events in
            // later tests.
            AccessControlHandler.OnAccessControlEventReceived -= handler;
            Assert.Equal(new[] { first, second }, received);
        }

        [Fact]
        public void ConfigurationChangesRaiseTheirEventThenAny()
        {
            var raised = new List<string>();
            ConfigurationChangedHandler.SystemConfigurationChanged += (s, e) => raised.Add("system");
            ConfigurationChangedHandler.LocalConfigurationChanged += (s, e) => raised.Add("local");
            ConfigurationChangedHandler.ConfigurationChanged += (s, e) => raised.Add("server");
            ConfigurationChangedHandler.AnyConfigurationChanged += (s, e) => raised.Add("any");
            new ConfigurationChangedHandler().Dispose();

            EnvironmentManager.Instance.SendMessage(new Message(MessageId.System.SystemConfigurationChangedIndication));
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.System.LocalConfigurationChangedIndication));
            EnvironmentManager.Instance.SendMessage(new Message("Server.ConfigurationChangedIndication"));

            // The order shows that each indication raises its own event first and
            // AnyConfigurationChanged after it, and that "Server.ConfigurationChangedIndication"
            // maps to ConfigurationChanged.
            Assert.Equal(new[] { "system", "any", "local", "any", "server", "any" }, raised);
        }

        [Fact]
        public void ThemeChangeIsRelayedWithTheHostsTheme()
        {
            var helper = ThemeHelper.Instance;
            var changed = 0;
            helper.ThemeChanged += (s, e) => changed++;
            var theme = new Theme();
            // The host's theme is set before the indication, so the helper can read it when
            // relaying; Same checks it keeps that instance rather than a copy.
            ClientControl.Instance.Theme = theme;

            EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.ThemeChangedIndication));

            Assert.Equal(1, changed);
            Assert.Same(theme, helper.Theme);
        }

        [Fact]
        public void TransmittedMessageReachesItsFilter()
        {
            var transmitter = new MessageTransmitter();
            object received = null;
            // The stub delivers a transmitted message to filters whose id equals the message id,
            // so the filter and the message share "transmitter-test".
            transmitter.RegisterCommunicationFilter((message, destination, sender) => received = message.Data, "transmitter-test");

            transmitter.Transmit(new Message("transmitter-test", "payload"));

            Assert.True(Wait.Until(() => received != null));
            transmitter.UnregisterCommunicationFilters();
            Assert.Equal("payload", received);
        }

        /// <summary>
        /// Subclass that passes the request id and callback to the base listener.
        /// </summary>
        private class RequestListener : CustomCommunicationResponseListener
        {
            public RequestListener(string requestId, System.Action<MessageDataRequestModel> callback)
                : base(new CustomCommunicationModel { MessageRequestId = requestId }, callback) { }
        }

        [Fact]
        public void CustomListenerGetsRequestsWithTheirSourceUntilDisposed()
        {
            var received = new List<MessageDataRequestModel>();
            var sender = EnvironmentManager.Instance.MasterSite;
            var listener = new RequestListener("custom-listener-test", data => { lock (received) received.Add(data); });

            // Data that is not a MessageDataRequestModel is ignored, so only the second message
            // counts toward the single expected request.
            Bus().TransmitMessage(new Message("custom-listener-test", "not a request"), null, null, sender);
            Bus().TransmitMessage(new Message("custom-listener-test", new MessageDataRequestModel()), null, null, sender);
            Assert.True(Wait.Until(() => received.Count == 1));
            listener.Dispose();
            Bus().TransmitMessage(new Message("custom-listener-test", new MessageDataRequestModel()), null, null, sender);

            // Gives a delivery made after Dispose time to arrive before checking that none was
            // added.
            System.Threading.Thread.Sleep(300);

            Assert.Single(received);
            // The listener's SourceEndPoint comes from the sender passed to TransmitMessage, which
            // the stub stores on the message.
            Assert.Same(sender, received[0].SourceEndPoint);
        }
    }
}
