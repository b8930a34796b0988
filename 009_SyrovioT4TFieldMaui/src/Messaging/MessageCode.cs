namespace Syrovio.T4TField.Maui.Messaging
{
    /// <summary>
    /// Error codes the app gives its operation failures.
    /// </summary>
    public enum MessageCode
    {
        /// <summary>
        /// The device is not in the device description file.
        /// </summary>
        ERR_DEVICE_NOT_INSIDE_DD_FILE = 1,

        /// <summary>
        /// Source and target device do not match.
        /// </summary>
        ERR_INCOMPATIBLE_DEVICES = 2,

        /// <summary>
        /// No source device has been read.
        /// </summary>
        ERR_NO_SOURCE_TAG = 3
    }
}
