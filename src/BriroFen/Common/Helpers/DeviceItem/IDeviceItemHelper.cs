/*
 * Returns device items grouped by kind, with one method and one separate list per kind.
 */
using System.Collections.Generic;
using VideoOS.Platform;

namespace BriroFen.Common.Helpers.DeviceItem
{
    public interface IDeviceItemHelper
    {
        List<Item> GetCameras();

        List<Item> GetMicrophones();

        List<Item> GetSpeakers();

        List<Item> GetMetadata();

        List<Item> GetInputs();

        List<Item> GetOutputs();
    }
}
