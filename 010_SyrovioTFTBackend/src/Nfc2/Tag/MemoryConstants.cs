namespace Syrovio.TFTBackend.Nfc2.Tag
{
    /// <summary>
    /// The NFC2 tag layout. Each area ends in a CRC16 of CrcSize bytes. The identification registers stand at the
    /// start of the tag and the table of content follows them; the registers tell where status and control register
    /// stand, and the table of content where each memory bank stands.
    /// </summary>
    public static class MemoryConstants
    {
        public const int TagSize = 8192;

        public const int TagPageSize = 128;

        public const int CrcSize = 2;

        public const int DeviceIdentificationRegistersAddress = 0;

        public const int DeviceIdentificationRegistersSize = 18 + CrcSize;

        public const int TableOfContentAddress = DeviceIdentificationRegistersAddress + DeviceIdentificationRegistersSize;

        public const int TocEntrySize = 6;

        public const int StatusRegisterSize = 2 + CrcSize;

        public const int ControlRegisterSize = 9 + CrcSize;
    }
}
