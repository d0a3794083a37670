namespace Ixtelin.Synapse3.ElsaControls
{
    /// <summary>
    /// Enum representing each type of Control for lighting effects
    /// </summary>
    enum Controls
    {
        ComboBoxEffects,
        FirstColorStack, ColorPicker1,
        SecondColorStack, ColorPicker2,
        RandomColorCheckBox,
        WavesStack, WaveToggle,
        SliderStack,
        DurationSlider,
        ScreenRegionStack,
        ListBoxSelectionPreset,
        ColorBoostStack,
        ColorBoostSpinner,
        RainbowColorStack,
        AudioMeterColorPicker,
        WheelStack, WheelToggle
    }
}
