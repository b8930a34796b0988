/*
 * Tracks the active controller and the collection of connected and authenticated controllers, and
 * connects, disconnects or switches between them. A connection can start from a Plugin.BLE device
 * or from a device Guid with a cancellation token. The direct connect and disconnect calls report
 * success as a bool, and demo mode is enabled per controller type.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IBleControllerManager
    {
        IBleControllerFactory ControllerFactory { get; }

        IBleController ActiveController { get; }

        ICollection<IBleController> ConnectedAndAuthenticatedControllers { get; }

        Task ConnectActiveControllerAsync(IDevice bleDevice);

        Task DisconnectControllerAsync(IBleController controller);

        void EnableDemoMode(ControllerTypes controllerType);

        public bool ReconnectingStopped { get; set; }
        public bool IsDisconnectedForSuspend { get; }

        Task SetActiveController(IBleController connectedController);

        Task UpdateControllerInfoInDataStoreAsync(ControllerInfo controllerInfo);

        /// <summary>
        /// Returns a nullable Guid, so callers must handle the case where no value comes back.
        /// </summary>
        Guid? GetFavoriteControllerId();

        Task DisconnectControllerForBackGroundAsync(IBleController connectedController);

        Task ConnectActiveControllerAsync(Guid deviceId, CancellationToken token);

        Task<bool> DirectControllerConnectionAsync(IDevice bleDevice, string pwd);

        Task<bool> DirectControllerDisconnectionAsync(IDevice bleDevice);
    }
}
