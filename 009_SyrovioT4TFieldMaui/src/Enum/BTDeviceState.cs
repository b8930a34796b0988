namespace Syrovio.T4TField.Maui.Enum
{
    /// <summary>
    /// Provides the connection state of the Ble device
    /// </summary>
    public enum BTDeviceState
    {
        /// <summary>
        /// Ble device is connected
        /// </summary>
        Connected,

        /// <summary>
        /// Ble device is disconnected
        /// </summary>
        Disconnected
    }
}
