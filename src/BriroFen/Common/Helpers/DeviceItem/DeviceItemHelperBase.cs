/*
 * Implements each device getter by passing the matching Kind GUID (camera, microphone, speaker,
 * metadata, input event, output) to GetItemsByKind. Subclasses override GetItemsByKind to decide
 * how configuration items are fetched and shaped.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace BriroFen.Common.Helpers.DeviceItem
{
    internal abstract class DeviceItemHelperBase : IDeviceItemHelper
    {
        protected abstract List<Item> GetItemsByKind(Guid kind);

        public List<Item> GetCameras()
        {
            return GetItemsByKind(Kind.Camera);
        }

        public List<Item> GetMicrophones()
        {
            return GetItemsByKind(Kind.Microphone);
        }

        public List<Item> GetSpeakers()
        {
            return GetItemsByKind(Kind.Speaker);
        }

        public List<Item> GetMetadata()
        {
            return GetItemsByKind(Kind.Metadata);
        }

        public List<Item> GetInputs()
        {
            return GetItemsByKind(Kind.InputEvent);
        }

        public List<Item> GetOutputs()
        {
            return GetItemsByKind(Kind.Output);
        }
    }
}
