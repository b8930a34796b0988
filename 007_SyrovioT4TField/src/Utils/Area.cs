namespace Syrovio.T4TField.Utils
{
    /// <summary>
    /// Provides the area were the finger touch occured
    /// </summary>
    public enum Area
    {
        /// <summary>
        /// Finger touched the Slider
        /// </summary>
        SliderArea,

        /// <summary>
        /// Finger touched the Button
        /// </summary>
        ButtonArea,

        /// <summary>
        /// Finger not touching on or near the View
        /// </summary>
        NoKnownArea
    }
}
