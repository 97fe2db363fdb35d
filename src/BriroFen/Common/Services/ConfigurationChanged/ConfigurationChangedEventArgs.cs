/*
 * Event data carrying the platform message with its destination and sender FQIDs; values are
 * stored as given, null included, and all three properties can be replaced later.
 */
using System;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace BriroFen.Common.Services.ConfigurationChanged
{
    public class ConfigurationChangedEventArgs : EventArgs
    {
        public ConfigurationChangedEventArgs(Message message, FQID destination, FQID sender)
        {
            this.Message = message;
            this.Destination = destination;
            this.Sender = sender;
        }

        public Message Message { get; set; }
        public FQID Destination { get; set; }
        public FQID Sender { get; set; }
    }
}
