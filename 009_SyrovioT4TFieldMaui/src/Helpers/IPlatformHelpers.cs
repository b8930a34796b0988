namespace Syrovio.T4TField.Helpers
{
    using System.Threading.Tasks;
    using Xamarin.Essentials;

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
    }
}
