// Stand-in for the basic-mode power settings of the lighting service's contract.
using Contract.Common;

namespace Contract.Basic.LedPowerSettings
{
    /// <summary>
    /// When a device's lights switch off: with the display (DisplayState 1), or when idle
    /// (IdleState 1) for IdleStateValue.
    /// </summary>
    public class BasicLedPowerSettings
    {
        public Device Device { get; set; }
        public uint IdleState { get; set; }
        public uint IdleStateValue { get; set; }
        public uint DisplayState { get; set; }
    }
}
