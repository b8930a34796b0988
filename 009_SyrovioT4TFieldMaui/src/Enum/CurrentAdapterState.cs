namespace Syrovio.T4TField.Maui.Enum
{
    /// <summary>
    /// Gives the information, if the bluetooth adapter of a smartphone is enabled or not.
    /// </summary>
    public enum CurrentAdapterState
    {
        /// <summary>
        /// Bluetooth adapter ist enabled.
        /// </summary>
        Enabled,

        /// <summary>
        /// Bluetooth adapter ist disabled.
        /// </summary>
        Disabled
    }
}
