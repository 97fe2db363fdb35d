/*
 * Metadata channels that can be connected and fed either raw strings or objects of a newable type,
 * each with a start time.
 */
using System;
using VideoOS.Platform;

namespace BriroFen.Common.CustomMetadata
{
    public interface ICustomMetadataChannel : IMetadataChannelControl
    {
        bool QueueMetadata(string metadata, DateTime startTime);
    }

    public interface ICustomMetadataChannel<T> : IMetadataChannelControl where T: new()
    {
        bool QueueMetadata(T metadata, DateTime startTime);
    }
}
