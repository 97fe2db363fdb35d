/*
 * Configures a request and response channel by two message ids, with defaults of 3 retries and a
 * 30 second timeout.
 */
namespace BriroFen.Common.Communication.Models
{
    public class CustomCommunicationModel
    {
        public string MessageRequestId { get; set; }

        public string MessageResponseId { get; set; }

        public int RetriesCount { get; set; } = 3;

        public int RequestTimeoutSeconds { get; set; } = 30;

        public CustomCommunicationModel()
        { }
    }
}
