/*
 * Pairs a message handler with the id it filters on. RegisteredFilterObject starts null and is
 * only set from outside this class.
 */
using VideoOS.Platform;

namespace BriroFen.Common.Communication.Models
{
    public class CommunicationFilterModel
    {
        public CommunicationFilterModel()
        { }

        public CommunicationFilterModel(MessageReceiver messageReceiver, string filterId)
        {
            MessageReceiver = messageReceiver;
            FilterId = filterId;
        }

        public MessageReceiver MessageReceiver { get; set; }

        public string FilterId { get; set; }

        public object RegisteredFilterObject { get; set; } = null;
    }
}
