/*
 * Relays access control events from the platform's message communication to one static event. The
 * static constructor starts communication for the master site, registers a filter for new-event
 * indications of the access control kind, and removes that filter when the domain unloads. Each
 * matching message's event list is narrowed to AccessControlEvent items, raised one at a time.
 */
using System;
using BriroFen.Common.BaseClasses;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using System.Linq;

namespace BriroFen.Common.Services.AccessControl
{
    public class AccessControlHandler : Disposable
    {
        private static readonly MessageCommunication messageCommunication;
        private static readonly object accessControlMessageReference;

        /// <summary>
        /// Runs once, on first use of any static member, so subscribing to the static event is
        /// enough to start listening; if it throws, the type stays unusable for the rest of the
        /// domain.
        /// </summary>
        static AccessControlHandler()
        {
            var serverId = EnvironmentManager.Instance.MasterSite.ServerId;
            MessageCommunicationManager.Start(serverId);
            messageCommunication = MessageCommunicationManager.Get(serverId);
            accessControlMessageReference = messageCommunication.RegisterCommunicationFilter(NewEvent, new CommunicationIdFilter("Server.NewEventsIndication", "Access Control System Event", null));
            // The filter serves the static event for every instance, so it is released with the
            // domain and not by an instance's Dispose.
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => messageCommunication?.UnRegisterCommunicationFilter(accessControlMessageReference);
        }

        public static event EventHandler<AccessControlEvent> OnAccessControlEventReceived;

        private static object NewEvent(VideoOS.Platform.Messaging.Message message, FQID destination, FQID sender)
        {
            // Messages whose Data is not a List<BaseEvent> are ignored.
            var events = message.Data as System.Collections.Generic.List<BaseEvent>;

            if (events != null)
            {
                var accessControlEvents = events.OfType<AccessControlEvent>().ToList();
                foreach (var accessControlEvent in accessControlEvents)
                {
                    // The sender is the fixed string "AccessControlHandler", not an instance.
                    OnAccessControlEventReceived?.Invoke("AccessControlHandler", accessControlEvent);
                }
            }
            return null;
        }

        /// <summary>
        /// Holds no per-instance resources; the filter is not released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
