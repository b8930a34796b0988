/*
 * Checks a MAUI permission and asks the user for it when it is not yet granted, returning the
 * final status through one shared instance.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.TFTBackend;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Syrovio.T4TField.Maui.Utils
{
    public class PermissionUtils
    {
        private static PermissionUtils instance;

        private PermissionUtils()
        {
        }

        public static PermissionUtils Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PermissionUtils();
                }
                return instance;
            }
        }

        public async Task<PermissionStatus> CheckPermissionStatus<TPermission>()
            where TPermission : BasePermission, new()
        {
            PermissionStatus _status = PermissionStatus.Denied;
            try
            {
                _status = await Permissions.CheckStatusAsync<TPermission>();
                // Any status other than Granted triggers a request, which can show a system
                // prompt; MAUI expects requests on the main thread.
                if (_status != PermissionStatus.Granted)
                {
                    _status = await Permissions.RequestAsync<TPermission>();
                }
            }
            catch (Exception exc)
            {
                // On an exception, the status from the last call that succeeded is returned, or
                // Denied if none did.
                Logger.Exception("PermissionUtils", exc);
            }
            return _status;
        }
    }
}
