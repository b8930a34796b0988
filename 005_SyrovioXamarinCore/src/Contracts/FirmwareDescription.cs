/*
 * Holds the metadata of one firmware image: the controller type it targets, its file name, size,
 * checksum, minimum hardware version, version, folder and description. Computed flags classify the
 * image by its ControllerType.
 */
using System;
using Syrovio.Xamarin.Core.ControllerCommunication;

namespace Syrovio.Xamarin.Core.Contracts
{
    public class FirmwareDescription
    {
        public ControllerType ControllerType { get; set; }

        public string FileName { get; set; }

        public uint FileSize { get; set; }

        public ushort Checksum { get; set; }

        public Version MinHardwareVersion { get; set; }

        public Version Version { get; set; }

        public string FirmwareFolder { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Both Dali and Switch controllers count here, and every other type gives false.
        /// </summary>
        public bool IsLuxEye => ControllerType == ControllerType.Dali ||
                                ControllerType == ControllerType.Switch;

        public bool IsZigbee => false;

        public bool IsDaliEcoBt => ControllerType == ControllerType.DaliEcoBt;

        public bool IsDaliBt => ControllerType == ControllerType.DaliBt;
    }
}
