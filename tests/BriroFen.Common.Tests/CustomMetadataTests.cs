/*
 * Tests for the custom metadata layer. The serializer wraps an object in an ONVIF MetadataStream
 * and rejects XML without that envelope. A CustomMetadataChannel delivers queued objects through
 * the stub's MetadataProviderChannel only to live source wrappers of the same device. The
 * wrapper's constructor refuses items of another kind or from a server other than a recording
 * server. MetadataDevice gives each item a fresh ObjectId because the stub matches live sources to
 * devices by ObjectId alone.
 */
using System;
using System.Collections.Generic;
using BriroFen.Common.CustomMetadata;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class Detection
    {
        public string Label { get; set; }

        public int Confidence { get; set; }
    }

    public class CustomMetadataTests
    {
        /// <summary>
        /// The default server type is one the wrapper accepts as a recording server; passing
        /// "ManagementServer" makes it refuse the item.
        /// </summary>
        private static Item MetadataDevice(Guid kind, string serverType = "XPCORS")
        {
            var recorder = new ServerId(serverType, new Uri("http://localhost:7563/"));
            return new Item(new FQID(recorder, Guid.Empty, null, FolderType.No, kind) { ObjectId = Guid.NewGuid() }, "metadata");
        }

        [Fact]
        public void SerializerWrapsTheDataInTheOnvifStream()
        {
            var xml = CustomMetadataSerializer.Serialize(new Detection { Label = "car", Confidence = 90 });

            Assert.Contains("<tt:MetadataStream", xml);
            Assert.Contains("<tt:VideoAnalytics>", xml);
            Assert.Contains("<tt:Extension>", xml);
            Assert.Equal("car", CustomMetadataSerializer.Deserialize<Detection>(xml).Label);
            Assert.ThrowsAny<Exception>(() => CustomMetadataSerializer.Deserialize<Detection>("<Detection><Label>car</Label></Detection>"));
        }

        [Fact]
        public void QueuedMetadataReachesALiveSourceOfTheSameDevice()
        {
            var device = MetadataDevice(Kind.Metadata);
            var channel = new CustomMetadataChannel<Detection>(new MetadataProviderChannel(device));
            var received = new List<Detection>();
            // The channel is not connected yet, so queueing gives false and nothing is delivered.
            Assert.False(channel.QueueMetadata(new Detection { Label = "early" }, DateTime.Now));
            channel.Connect();

            // The second wrapper watches a different device; its handler adds null, so any
            // delivery to it would show up as a second entry below.
            using (var wrapper = new MetadataLiveSourceWrapper<Detection>(device))
            using (var other = new MetadataLiveSourceWrapper<Detection>(MetadataDevice(Kind.Metadata)))
            {
                wrapper.OnDataReceived += (sender, detection) => received.Add(detection);
                other.OnDataReceived += (sender, detection) => received.Add(null);

                // Counts only the live sources initialised for this device, so the wrapper on the
                // other device is left out.
                Assert.Equal(1, channel.ActiveSessions);
                // The channel is connected, so queueing reports true even for text that is not
                // metadata, yet nothing reaches received, as the single entry below shows.
                Assert.True(channel.QueueMetadata("<not metadata/>", DateTime.Now));
                Assert.True(channel.QueueMetadata(new Detection { Label = "person", Confidence = 75 }, DateTime.Now));
            }

            var only = Assert.Single(received);
            Assert.Equal("person", only.Label);
            Assert.Equal(75, only.Confidence);
            // Disposing the wrappers closed their live sources, so no session of the device is
            // left.
            Assert.Equal(0, channel.ActiveSessions);
        }

        [Fact]
        public void WrapperRefusesOtherKindsAndServers()
        {
            // The exact exception messages are part of what is checked, so changing their wording
            // breaks this test.
            Assert.Equal("Item kind is not of type Kind.Metadata", Assert.Throws<Exception>(() => new MetadataLiveSourceWrapper<Detection>(MetadataDevice(Kind.Camera))).Message);
            Assert.Equal("Item serverId is not Recording Server", Assert.Throws<Exception>(() => new MetadataLiveSourceWrapper<Detection>(MetadataDevice(Kind.Metadata, "ManagementServer"))).Message);
        }
    }
}
