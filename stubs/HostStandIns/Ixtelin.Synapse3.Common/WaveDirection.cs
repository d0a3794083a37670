// Stand-in for the host program's axis of a device's wave effect.
namespace Ixtelin.Synapse3.Common
{
    public enum WaveDirection
    {
        LeftRight,
        UpDown,
        CircularClockAntiClock
    }
}
