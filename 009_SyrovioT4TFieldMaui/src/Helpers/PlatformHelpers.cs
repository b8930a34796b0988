namespace Syrovio.T4TField.Maui.Helpers
{
    using System.Threading.Tasks;
    using Microsoft.Maui.ApplicationModel;

    /// <summary>
    /// Asks the platform for the permissions the app's jobs need.
    /// </summary>
    public class PlatformHelpers : IPlatformHelpers
    {
        /// <summary>
        /// Checks the Bluetooth permission and asks for it when it is not granted yet.
        /// </summary>
        public Task<PermissionStatus> CheckAndRequestBluetoothPermissions()
        {
            return CheckAndRequest<Permissions.Bluetooth>();
        }

        /// <summary>
        /// Checks the storage permission and asks for it when it is not granted yet.
        /// </summary>
        public Task<PermissionStatus> CheckAndRequestStoragePermissions()
        {
            return CheckAndRequest<Permissions.StorageWrite>();
        }

        private static async Task<PermissionStatus> CheckAndRequest<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<TPermission>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<TPermission>();
            }

            return status;
        }
    }
}
