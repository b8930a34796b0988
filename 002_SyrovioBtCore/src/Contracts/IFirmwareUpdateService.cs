/*
 * Exposes firmware update state and the catalogue of available firmware descriptions for each
 * controller type and firmware type, and drives the transfer. BeginOrResumeFirmwareTransferAsync
 * can take a specific FirmwareDescription, while StartFirmwareTransferAsync takes only the
 * firmware type. Both take a cancellation token and default to controller firmware. Status is read
 * through CheckFirmwareUpdateStatusAsync, which returns a float.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Services;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IFirmwareUpdateService
    {
        bool IsUpdating { get; }

        Version NewVersion { get; }
        FirmwareDataToUpload FwDataToUpload { get; set; }

        IList<FirmwareDescription> AvailableFirmwareList { get; }

        bool IsUpdateAllowed();

        /// <summary>
        /// FirmwareTypes is nested in the FirmwareUpdateService class, so this contract depends on
        /// that concrete type.
        /// </summary>
        List<FirmwareDescription> GetAllFirmwareDescription(ControllerTypes ctrlType, FirmwareUpdateService.FirmwareTypes fwType = FirmwareUpdateService.FirmwareTypes.Controller);
        FirmwareDescription GetLastestFirmwareDescription(ControllerTypes ctrlType, FirmwareUpdateService.FirmwareTypes fwType = FirmwareUpdateService.FirmwareTypes.Controller);

        Version GetLastFwAvailableForActiveController();

        Version GetLastFwAvailableForController(ControllerTypes controllerType);

        Task BeginOrResumeFirmwareTransferAsync(CancellationToken cancellationToken, FirmwareUpdateService.FirmwareTypes fwType = FirmwareUpdateService.FirmwareTypes.Controller, FirmwareDescription fwDescription = null);

        Task StartFirmwareTransferAsync(CancellationToken cancellationToken, FirmwareUpdateService.FirmwareTypes fwType = FirmwareUpdateService.FirmwareTypes.Controller);

        Task<float> CheckFirmwareUpdateStatusAsync(bool forceUpdate = false);
    }
}
