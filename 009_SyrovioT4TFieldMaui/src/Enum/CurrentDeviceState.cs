namespace Syrovio.T4TField.Maui.Enum
{
    /// <summary>
    /// Provides the state of the scanned Bluetooth device.
    /// </summary>
    public enum CurrentDeviceState
    {
        /// <summary>
        /// Ble device is offline.
        /// </summary>
        Offline,

        /// <summary>
        /// Ble device is online.
        /// </summary>
        Online
    }
}
