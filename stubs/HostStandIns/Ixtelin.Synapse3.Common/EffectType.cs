// Stand-in for the host program's list of quick effects.
namespace Ixtelin.Synapse3.Common
{
    public enum EffectType
    {
        Breathing,
        Static,
        Ripple,
        WhiteLight,
        Fire,
        Spectrum,
        Reactive,
        Starlight,
        Wave,
        Ambient,
        AudioMeter,
        Wheel,
        Custom
    }
}
