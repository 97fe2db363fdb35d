/*
 * Returns the configuration's items of the requested kind directly, folders included, without
 * expanding any children.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace BriroFen.Common.Helpers.DeviceItem
{
    internal class EventServerDeviceItemHelper : DeviceItemHelperBase
    {
        protected override List<Item> GetItemsByKind(Guid kind)
        {
            return Configuration.Instance.GetItemsByKind(kind);
        }
    }
}
