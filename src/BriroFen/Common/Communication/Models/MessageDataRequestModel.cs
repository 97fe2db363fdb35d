/*
 * Marks a payload as a request, adding nothing to the shared base fields.
 */
namespace BriroFen.Common.Communication.Models
{
    public class MessageDataRequestModel : MessageDataBase
    { 
        public MessageDataRequestModel()
        { }
    }
}
