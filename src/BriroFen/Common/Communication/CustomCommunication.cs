/*
 * Each call to AddCommunicationFilter fetches the message communication of the current site's
 * server, starting it first when none exists yet, and registers the filter's receiver under a
 * CommunicationIdFilter for its filter id. The returned registration object is kept on the filter
 * model, and the model is kept in a list so that Dispose can unregister each one. The
 * messageCommunication field is overwritten on every add, so Dispose unregisters everything
 * through the one fetched by the latest add. Dispose works only once, and it does nothing harmful
 * when no filter was ever added.
 */
using BriroFen.Common.Communication.Models;
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace BriroFen.Common.Communication
{
    /// <summary>
    /// Registers message receivers under filter ids on the current site's message communication
    /// and unregisters them on Dispose.
    /// </summary>
    public abstract class CustomCommunication : IDisposable
    {
        protected CustomCommunicationModel customCommunicationModel;
        private readonly List<CommunicationFilterModel> communicationFilters = new List<CommunicationFilterModel>();
        private MessageCommunication messageCommunication;
        private bool disposed;

        protected CustomCommunication(CustomCommunicationModel customCommunicationModel)
        {
            this.customCommunicationModel = customCommunicationModel;
        }

        protected void AddCommunicationFilter(CommunicationFilterModel communicationFilter)
        {
            var serverId = EnvironmentManager.Instance.CurrentSite.ServerId;
            messageCommunication = MessageCommunicationManager.Get(serverId);
            // A null result means no message communication exists yet for this server, so it is
            // started and fetched again.
            if (messageCommunication == null)
            {
                MessageCommunicationManager.Start(serverId);
                messageCommunication = MessageCommunicationManager.Get(serverId);
            }

            // UnRegisterCommunicationFilter needs the object returned here, not the receiver, so
            // it is stored on the model.
            communicationFilter.RegisteredFilterObject = messageCommunication.RegisterCommunicationFilter(communicationFilter.MessageReceiver, new CommunicationIdFilter(communicationFilter.FilterId));
            communicationFilters.Add(communicationFilter);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // The flag is set before unregistering, so any later call does nothing, even one
                // made after a failing first pass.
                disposed = true;
                // Only the disposing path unregisters the filters and empties the list.
                if (disposing)
                {
                    foreach (var communicationFilter in communicationFilters)
                    {
                        messageCommunication.UnRegisterCommunicationFilter(communicationFilter.RegisteredFilterObject);
                    }

                    communicationFilters.Clear();
                }
            }
        }
    }
}
