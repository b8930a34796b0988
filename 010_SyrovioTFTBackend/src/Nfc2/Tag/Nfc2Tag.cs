using System.Collections.Generic;
using Syrovio.TFTBackend.Nfc2.TagStructures;

namespace Syrovio.TFTBackend.Nfc2.Tag
{
    /// <summary>
    /// The image of an NFC2 tag: identification registers, table of content, status and control registers, and the
    /// memory banks the table of content lists (null until they are read).
    /// </summary>
    public class Nfc2Tag
    {
        public string NfcTagSerial { get; set; }

        public string SerialNumber { get; set; }

        public DeviceIdentificationRegisters DeviceIdentificationRegisters { get; set; } = new DeviceIdentificationRegisters();

        public TableOfContent TableOfContent { get; set; } = new TableOfContent();

        public StatusRegister StatusRegister { get; set; } = new StatusRegister();

        public ControlRegister ControlRegister { get; set; } = new ControlRegister();

        public List<MemoryBank> MemoryBanks { get; set; }
    }
}
