/*
 * Holds the last choices for each quick effect as plain settable properties: colours,
 * random-colour flags, durations, audio boost and ambient type.
 */
using System.Windows.Media;

namespace Ixtelin.Synapse3.ElsaModel
{
    /// <summary>
    /// The user's last quick effect choices, kept in QuickEffectUserValues.xml, so a newly picked
    /// effect starts from them.
    /// </summary>
    public class QuickEffectDefaults
    {
        /// <summary>
        /// Each colour is a WPF Color struct, so one never set stays default(Color), with alpha and
        /// every channel 0.
        /// </summary>
        public Color Breathing_Color1 { get; set; }
        public Color Breathing_Color2 { get; set; }
        public Color Static_Color { get; set; }
        public Color Ripple_Color { get; set; }
        public Color Reactive_Color { get; set; }
        public Color Starlight_Color1 { get; set; }
        public Color Starlight_Color2 { get; set; }
        public Color AudioMeter_Color { get; set; }
        public bool Breathing_IsRandom { get; set; }
        public bool Starlight_IsRandom { get; set; }
        public bool Wheel_Check { get; set; }
        /// <summary>
        /// Wave_check is nullable, unlike the other flags, so it can also be null.
        /// </summary>
        public bool? Wave_check { get; set; }
        /// <summary>
        /// Durations are unsigned and start at 0 when unset.
        /// </summary>
        public uint Reactive_Duration { get; set; }
        public uint Starlight_Duration { get; set; }
        public double Audio_ColorBoost { get; set; }
        public string Ambient_Type { get; set; }
    }
}
