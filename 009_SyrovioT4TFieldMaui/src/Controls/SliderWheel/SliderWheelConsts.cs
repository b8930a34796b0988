namespace Syrovio.T4TField.Maui.Controls.SliderWheel
{
    /// <summary>
    /// SliderWheel constants.
    /// </summary>
    public static class SliderWheelConsts
    {
        /// <summary>
        /// The max value.
        /// </summary>
        public const int MaxValue = 100;

        /// <summary>
        /// The min value.
        /// </summary>
        public const int MinValue = 0;

        /// <summary>
        /// The start angle.
        /// </summary>
        public const int StartAngle = 196;

        /// <summary>
        /// The “slider” angle.
        /// </summary>
        public const int SliderAngle = 329;

        /// <summary>
        /// The clockwise.
        /// </summary>
        public const bool Clockwise = true;

        /// <summary>
        /// The max value change allowed.
        /// </summary>
        public const int MaxValueChangeAllowed = 60;
    }
}
