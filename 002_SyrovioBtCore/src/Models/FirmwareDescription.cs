/*
 * Holds metadata for one firmware image: its target controller and firmware type, and its file
 * name, folder and size with a 16-bit checksum. It also holds its version, the minimum hardware
 * and firmware versions it needs, a description and a memory start address.
 */
namespace Syrovio.Bt.Core.Models
{
    using System;
    using ControllerCommunication;
    using static global::Syrovio.Bt.Core.Services.FirmwareUpdateService;

    public class FirmwareDescription
    {
        public ControllerTypes ControllerType { get; set; }

        public FirmwareTypes FirmwareType { get; set; }

        public string FileName { get; set; }

        public uint FileSize { get; set; }

        public ushort Checksum { get; set; }

        public Version MinHardwareVersion { get; set; }

        public Version MinFirmwareVersion { get; set; }

        public Version Version { get; set; }

        public string FirmwareFolder { get; set; }

        public string Description { get; set; }

        public uint StartingAddressOfMemory { get; set; }
    }
}
