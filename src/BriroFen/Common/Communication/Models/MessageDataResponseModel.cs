/*
 * Marks a payload as a response, adding nothing to the shared base fields.
 */
namespace BriroFen.Common.Communication.Models
{
    public class MessageDataResponseModel : MessageDataBase
    {
        public MessageDataResponseModel()
        { }
    }
}
