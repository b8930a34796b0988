/*
 * Manages the active controller and the set of connected, authenticated controllers. It handles
 * connecting, disconnecting (including for background), stopping reconnects and enabling demo
 * mode. A connection can start from a discovered device or from a device id with a cancellation
 * token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Xamarin.Core.Contracts
{
    public interface IBleControllerManager
    {
        /// <summary>
        /// May be null. CreateSceneCommand treats a null or Offline controller as unusable.
        /// </summary>
        IBleController ActiveController { get; }
        ICollection<IBleController> ConnectedAndAuthenticatedControllers { get; }

        Task ConnectActiveControllerAsync(IDevice bleDevice);

        Task ConnectGenericControllerAsync(IDevice bleDevice);

        Task DisconnectControllerAsync(IBleController controller);
        Task DisconnectControllerForBackGroundAsync(IBleController connectedController);

        void EnableDemoMode(ControllerType controllerType);

        bool ReconnectingStopped { get; set; }
        bool IsDisconnectedForSuspend { get; }

        /// <summary>
        /// Scene creation calls this after changing the controller's scene list, so the stored info
        /// matches the list.
        /// </summary>
        Task UpdateControllerInfoInDataStoreAsync(ControllerInfo controllerInfo);
        Guid? GetFavoriteControllerId();
        Task ConnectActiveControllerAsync(Guid deviceId, CancellationToken token);
    }
}
