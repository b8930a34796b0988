namespace Syrovio.TFTBackend.ConfigurationService.DataModel
{
    /// <summary>
    /// Where a property lies on the tag: memory bank, byte and bit offset, size, byte order, and the NFC1 CRC area
    /// (quasi-constant or frequently changing) that covers it.
    /// </summary>
    public class Allocation
    {
        public enum ByteOrder
        {
            Network,
            Lsb
        }

        public enum Type
        {
            QUASI_CONSTANT,
            FREQUENTLY_CHANGING
        }

        public int MemoryBank { get; set; }

        public int ByteOffset { get; set; }

        public int BitOffset { get; set; }

        public int ByteCount { get; set; }

        public int BitCount { get; set; }

        public ByteOrder NetworkByteOrder { get; set; }

        public Type ClassType { get; set; }
    }
}
