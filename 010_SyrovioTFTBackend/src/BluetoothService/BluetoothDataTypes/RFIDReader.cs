namespace Syrovio.TFTBackend.BluetoothService.BluetoothDataTypes
{
    /// <summary>
    /// The families of Bluetooth NFC readers the app talks to.
    /// </summary>
    public enum RFIDReader
    {
        NONE,
        TERTIUM,
        TERTIUML2,
        ZHAGA
    }
}
