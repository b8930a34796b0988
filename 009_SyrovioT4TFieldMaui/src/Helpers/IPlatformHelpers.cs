namespace Syrovio.T4TField.Maui.Helpers
{
    using System.Threading.Tasks;
    using Microsoft.Maui.ApplicationModel;

    /// <summary>
    /// Platform specific helper functions.
    /// </summary>
    public interface IPlatformHelpers
    {
        /// <summary>
        /// Checks the and request bluetooth permissions.
        /// </summary>
        /// <returns>The and request bluetooth permissions.</returns>
        Task<PermissionStatus> CheckAndRequestBluetoothPermissions();

        /// <summary>
        /// Checks the and request storage permissions.
        /// </summary>
        /// <returns>The and request storage permissions.</returns>
        Task<PermissionStatus> CheckAndRequestStoragePermissions();
    }
}
