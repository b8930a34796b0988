// Stand-in for the Plugin.BLE package (Bluetooth LE radio), which no registry serves here: only the members this project's code calls.
namespace Plugin.BLE.Abstractions
{
    /// <summary>Filters for a scan; the callers here pass none.</summary>
    public class ScanFilterOptions
    {
    }
}
