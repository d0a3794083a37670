// Stand-in for the advanced-mode power settings service's client: keeps, per device handle, the
// settings it was last sent.
using Contract.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Contract.LedPowerSettingsLib
{
    public class LedPowerSettingsClient
    {
        private static readonly Dictionary<long, LedPowerSettings> Settings = new Dictionary<long, LedPowerSettings>();

        /// <summary>
        /// The settings last sent for the device; a device with none yet has every switch-off off.
        /// </summary>
        public Task<LedPowerSettings> GetByDeviceHandle(long handle)
        {
            lock (Settings)
            {
                if (!Settings.TryGetValue(handle, out LedPowerSettings settings))
                {
                    settings = new LedPowerSettings { Device = new Device { Handle = handle } };
                }
                return Task.FromResult(settings);
            }
        }

        public void Set(LedPowerSettings settings)
        {
            lock (Settings)
            {
                Settings[settings.Device.Handle] = settings;
            }
        }
    }
}
