// Stand-in for the host program's description of what a kind of device can do.
using System.Collections.Generic;

namespace Ixtelin.Synapse3.Common
{
    public class DeviceInstance
    {
        public bool IsChromaEnabled { get; set; }

        /// <summary>
        /// Effect names in the lighting service's form ("breathing", "spectrum"); empty when the
        /// device sets no limit.
        /// </summary>
        public List<string> SupportedEffects { get; set; } = new List<string>();
        public WaveDirection WaveDirection { get; set; }
        public bool ShowRainbowColor { get; set; }
    }
}
