namespace Syrovio.T4TField.Maui.Controls.SliderWheel
{
    /// <summary>
    /// Specifies the type of the SliderWheel control.
    /// </summary>
    public enum SliderWheelType
    {
        /// <summary>
        /// Both On/Off Button and Slider are shown.
        /// </summary>
        OnOffSlider,

        /// <summary>
        /// Only the Slider is shown.
        /// </summary>
        Slider,

        /// <summary>
        /// Only the On/Off Button is shown.
        /// </summary>
        OnOff,

        /// <summary>
        /// The Slider used in DriverAction, shows a SaveButton.
        /// </summary>
        SaveSlider
    }
}
