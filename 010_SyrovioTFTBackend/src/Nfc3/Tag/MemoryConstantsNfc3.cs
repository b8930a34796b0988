/*
 * Fixed layout numbers for the tag memory, held as public static fields that stay writable at run
 * time.
 */
using Syrovio.TFTBackend.Nfc3.TagStructures;

namespace Syrovio.TFTBackend.Nfc3.Tag
{
    public static class MemoryConstantsNfc3
    {

        public static int TagStartAddress = 0;
        public static int TagSize = 52;

        public static int LockInfoStartAddress = 68; // 0x44
        public static int LockInfoSize = 4;

        public static int TagBlockSize = 4;

        /// <summary>
        /// Block 12 times the 4-byte TagBlockSize is byte 48, where TagContent places AccessCode1;
        /// block 3 is byte 12, where it places AccessCode2.
        /// </summary>
        public static int AccessCode1BlockNumber = 12;
        public static int AccessCode2BlockNumber = 3;

    }


}
