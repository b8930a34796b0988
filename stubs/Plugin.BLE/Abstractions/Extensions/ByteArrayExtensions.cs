// Stand-in for the Plugin.BLE package (Bluetooth LE radio), which no registry serves here: only the members this project's code calls.
using System.Linq;

namespace Plugin.BLE.Abstractions.Extensions
{
    public static class ByteArrayExtensions
    {
        /// <summary>The bytes as upper-case hex pairs separated by spaces ("01 A0 FF").</summary>
        public static string ToHexString(this byte[] bytes)
        {
            return bytes == null ? string.Empty : string.Join(" ", bytes.Select(b => b.ToString("X2")));
        }
    }
}
