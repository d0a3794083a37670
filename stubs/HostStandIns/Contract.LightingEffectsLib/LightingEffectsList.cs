// Stand-in for the lighting service's effect catalogue: answers from the device instances that
// the host registered with DeviceHelper.
using Contract.Common;
using Ixtelin.Synapse3.Common;
using System.Collections.Generic;
using System.Linq;

namespace Contract.LightingEffectsLib
{
    public class LightingEffectsList
    {
        private static readonly LightingEffectsList List = new LightingEffectsList();

        public static LightingEffectsList Instance()
        {
            return List;
        }

        public bool IsChromaEnabledDevice(Device device)
        {
            return DeviceHelper.GetDeviceInstance(device).IsChromaEnabled;
        }

        /// <summary>
        /// The effects that every one of the devices supports.
        /// </summary>
        public List<string> GetSupportedEffects(List<Device> devices)
        {
            IEnumerable<string> effects = null;
            foreach (Device device in devices)
            {
                List<string> supported = DeviceHelper.GetDeviceInstance(device).SupportedEffects;
                effects = effects == null ? supported : effects.Intersect(supported);
            }
            return effects?.ToList() ?? new List<string>();
        }
    }
}
