namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// All possible input device types
    /// </summary>
    public enum InputDeviceType
    {
        /// <summary>
        /// Integrated Input device (contains push buttons and motion detector)
        /// </summary>
        MultiIntegrated = 0,

        /// <summary>
        /// Multichannel input device (no LS or PD)
        /// </summary>
        MultiPushButton,

        /// <summary>
        /// Multichannel input device (LS and PD)
        /// </summary>
        MultiLsPd,

        /// <summary>
        /// Pushbutton input device
        /// </summary>
        PushButton,

        /// <summary>
        /// Motion Detector input device
        /// </summary>
        MotionDetector,

        /// <summary>
        /// Light Sensor input device
        /// </summary>
        LightSensor,

        Unknown
    }
}
