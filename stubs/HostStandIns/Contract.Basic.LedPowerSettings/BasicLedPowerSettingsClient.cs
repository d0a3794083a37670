// Stand-in for the basic-mode power settings service's client: keeps, per device handle, the
// settings it was last sent.
using Contract.Common;
using System.Collections.Generic;

namespace Contract.Basic.LedPowerSettings
{
    public class BasicLedPowerSettingsClient
    {
        private static readonly Dictionary<long, BasicLedPowerSettings> Settings = new Dictionary<long, BasicLedPowerSettings>();

        /// <summary>
        /// The settings last sent for the device; a device with none yet has every switch-off off.
        /// </summary>
        public BasicLedPowerSettings GetByDeviceHandle(long handle)
        {
            lock (Settings)
            {
                if (!Settings.TryGetValue(handle, out BasicLedPowerSettings settings))
                {
                    settings = new BasicLedPowerSettings { Device = new Device { Handle = handle } };
                }
                return settings;
            }
        }

        public void Set(BasicLedPowerSettings settings)
        {
            lock (Settings)
            {
                Settings[settings.Device.Handle] = settings;
            }
        }
    }
}
