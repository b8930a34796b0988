namespace Syrovio.Bt.Core.Utils
{
    /// <summary>
    /// Checksums of the firmware transfer.
    /// </summary>
    public static class Crc
    {
        /// <summary>
        /// CRC-16 (polynomial 0x1021, start value 0xFFFF) of the first <paramref name="length"/> bytes.
        /// </summary>
        public static ushort CalcCrc16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }
    }
}
