/*
 * Holds the fields all payloads share: an id plus destination and source endpoints, all unset
 * until assigned.
 */
using System;
using VideoOS.Platform;

namespace BriroFen.Common.Communication.Models
{
    public class MessageDataBase
    { 
        public Guid Id { get; set; }

        public FQID DestinationEndPoint { get; set; }

        public FQID SourceEndPoint { get; set; }

        public MessageDataBase()
        { }
    }
}
