/*
 * Carries the values read from a controller's advertising data together with the BLE device it
 * came from.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Plugin.BLE.Abstractions.Contracts;
using System;

namespace Syrovio.Bt.Core.Messages.Bluetooth
{
    public class ControllerAdvDataUpdateMessage
    {
        public IDevice Device {get;}
        public Version FirmwareVersion { get; }
        public Version BtFirmwareVersion { get; }
        public byte RemainingFreeAccessTime {get;}
        public byte StatusFlag {get;}
        public ushort ConfigurationIntegrityHash { get; }

        /// <summary>
        /// The short parameter names map in order to FirmwareVersion, BtFirmwareVersion,
        /// RemainingFreeAccessTime, StatusFlag and ConfigurationIntegrityHash.
        /// </summary>
        public ControllerAdvDataUpdateMessage(
            IDevice device,
            Version fwVer,
            Version btVer, 
            byte freeTime,
            byte status,
            ushort integrityHash)
        {
            Device = device;
            FirmwareVersion = fwVer;
            BtFirmwareVersion = btVer;
            RemainingFreeAccessTime = freeTime;
            StatusFlag = status;
            ConfigurationIntegrityHash = integrityHash;
        }
    }
}
