// Stand-in for the Plugin.BLE package (Bluetooth LE radio), which no registry serves here: only the members this project's code calls.
namespace Plugin.BLE.Abstractions
{
    /// <summary>Advertisement data types (values as the Bluetooth assigned numbers).</summary>
    public enum AdvertisementRecordType
    {
        UuidsComplete16Bit = 0x03,
        UuidsIncomplete128Bit = 0x06,
        UuidsComplete128Bit = 0x07,
        ManufacturerSpecificData = 0xFF
    }
}
