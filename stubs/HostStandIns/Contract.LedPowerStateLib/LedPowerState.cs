// Stand-in for the LED power state of the lighting service's contract.
using Contract.Common;

namespace Contract.LedPowerStateLib
{
    /// <summary>
    /// Lights of the device on (State 1) or off (State 0).
    /// </summary>
    public class LedPowerState
    {
        public Device Device { get; set; }
        public uint State { get; set; }
    }
}
