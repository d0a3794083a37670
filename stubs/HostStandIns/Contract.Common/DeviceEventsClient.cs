// Stand-in for the device service's event client. The service raises these events; no service
// stands behind the stand-in, so they never fire here.
using System;

namespace Contract.Common
{
    public class DeviceEventsClient
    {
        private static readonly DeviceEventsClient Instance = new DeviceEventsClient();

        public static DeviceEventsClient getInstance()
        {
            return Instance;
        }

        /// <summary>
        /// The service switched the active light pac.
        /// </summary>
        public event Action<Guid> OnLightPacSwitched;

        /// <summary>
        /// A device's power switch changed state.
        /// </summary>
        public event Action<Device, bool> OnEventPowerSwitchStateChanged;
    }
}
