/*
 * Supplies one shared device lookup chosen on first access. The Service environment gets
 * EventServerDeviceItemHelper, which returns configuration items unchanged. Every other
 * environment gets DefaultDeviceItemHelper, which expands folders into their device items.
 */
using VideoOS.Platform;

namespace BriroFen.Common.Helpers.DeviceItem
{
    public static class DeviceItemHelper
    {
        private static IDeviceItemHelper instance;

        public static IDeviceItemHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    Init();
                }
                return instance;
            }
        }

        private static void Init()
        {
            var environmentType = EnvironmentManager.Instance.EnvironmentType;
            if (environmentType == EnvironmentType.Service)
            {
                instance = new EventServerDeviceItemHelper();
            }
            else
            {
                instance = new DefaultDeviceItemHelper();
            }
        }
    }
}
