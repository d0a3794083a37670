// Stand-in for the host program's lighting model of a device: its quick effect per region and
// its lighting power settings.
using Contract.LightingEffectsLib;

namespace Ixtelin.Synapse3.Model
{
    public class LightingModel
    {
        public LightingEffects GlobalQuickEffects { get; set; }
        public LightingEffects PumpQuickEffects { get; set; }
        public LightingEffects FanQuickEffects { get; set; }

        /// <summary>
        /// 1 when one effect lights the whole device.
        /// </summary>
        public int GlobalState { get; set; }
        public bool IsSwitchOffLightingWhenDisplayOff { get; set; }
        public bool IsSwitchOffLightWhenIdle { get; set; }
        public bool IsSwitchOffLightingWhenDisplayOffEnabled { get; set; }

        /// <summary>
        /// Idle minutes before the lights switch off.
        /// </summary>
        public int SwitchOffMin { get; set; }
    }
}
