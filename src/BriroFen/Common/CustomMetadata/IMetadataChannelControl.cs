/*
 * Connect and disconnect contract shared by both metadata channel interfaces.
 */
namespace BriroFen.Common.CustomMetadata
{
    public interface IMetadataChannelControl
    {
        void Connect();

        void Disconnect();
    }
}
