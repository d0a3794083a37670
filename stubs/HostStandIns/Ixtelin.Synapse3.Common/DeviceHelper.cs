// Stand-in for the host program's device catalogue: the host registers what each product can do.
using Contract.Common;
using System.Collections.Generic;

namespace Ixtelin.Synapse3.Common
{
    public static class DeviceHelper
    {
        /// <summary>
        /// What each product can do, by product id.
        /// </summary>
        public static Dictionary<int, DeviceInstance> DeviceInstances { get; } = new Dictionary<int, DeviceInstance>();

        /// <summary>
        /// The registered instance of the device's product; an unknown product gets one that is
        /// not lighting-capable.
        /// </summary>
        public static DeviceInstance GetDeviceInstance(Device device)
        {
            return DeviceInstances.TryGetValue(device.Product_ID, out DeviceInstance instance) ? instance : new DeviceInstance();
        }
    }
}
