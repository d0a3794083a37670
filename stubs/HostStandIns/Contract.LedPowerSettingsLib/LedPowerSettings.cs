// Stand-in for the advanced-mode power settings of the lighting service's contract.
using Contract.Common;

namespace Contract.LedPowerSettingsLib
{
    /// <summary>
    /// When a device's lights switch off in a profile: with the display (DisplayState 1), or
    /// when idle (IdleState 1) for IdleStateValue.
    /// </summary>
    public class LedPowerSettings
    {
        public Device Device { get; set; }
        public uint IdleState { get; set; }
        public uint IdleStateValue { get; set; }
        public uint DisplayState { get; set; }
        public Profile Profile { get; set; }
    }
}
