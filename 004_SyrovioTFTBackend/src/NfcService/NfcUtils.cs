namespace Syrovio.TFTBackend.NfcService
{
    using System;

    public static class NfcUtils
    {
        /// <summary>Each data block contains 4 bytes, so the address is recalulated as:</summary>
        public static int BytesInBlock = 4;

        /// <summary>This is actual Chip dependent</summary>
        public static int ReadMultipleBlock_MaxNumberOfBlocks = 32;

        /// <summary>This is actual Chip dependent</summary>
        public static int ReadMultipleBlock_HalfNumberOfBlocks = ReadMultipleBlock_MaxNumberOfBlocks / 2;

        public static int GetDataBlockAddress(int byteAddress)
        {
            return (int)Math.Floor((double)byteAddress / BytesInBlock);
        }

        internal static int GetTotalBlocks(int len, int startAddress)
        {
            var wBlockStart = GetDataBlockAddress(startAddress);
            var wBlockEnd = GetDataBlockAddress(startAddress + len - 1);
            return wBlockEnd - wBlockStart + 1;
        }
    }
}
