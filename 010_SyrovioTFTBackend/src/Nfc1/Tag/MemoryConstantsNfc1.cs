/*
 * Fixed layout values, hardware timing constants and the property keys listed as writable for NFC1
 * tags. Register addresses are byte offsets into the tag. The CRC registers 0x0004 and 0x0008 fall
 * on 4-byte blocks 1 and 2, the same block indices CrcValidator uses for quasi-constant and
 * frequently changing data.
 */
namespace Syrovio.TFTBackend.Nfc1.Tag 
{
    public static class MemoryConstantsNfc1
    {

        /// <summary>
        /// 384 bytes equals 96 blocks of BlockSize 4.
        /// </summary>
        public const int ReadbackTotalSize = 384;

        /// <summary>
        /// Memory bank 0 spans bytes 256 to 279.
        /// </summary>
        public const int MB0_StartAddress = 256;
        public const int MB0_Length = 24;



        public const byte Status_ECG_On = 0xAA;
        public const byte Status_ECG_Off = 0x0;

        /// <summary>
        /// Matches the four bytes CrcNfc32 produces and CrcValidator writes and reads back.
        /// </summary>
        public const int CRC_byte_size = 4;

        public static int BlockSize = 4;

        public const int Reg_EcgOn_Address = 0x0000;
        public const int Reg_RfReq_Address = 0x0001;
        public const int Reg_NfcVer_Address = 0x0002;
        public const int Reg_QcCRC_Address = 0x0004;
        public const int Reg_FcCRC_Address = 0x0008;

        //constants
        public const int Hw_Read_Retry_Delay_ms = 100;
        public const int Hw_Read_Retry_Count = 2;
        public const int Hw_Post_Write_Delay_ms = 20;
        public const int Hw_Post_PresentPwd_Delay_ms = 20;

        /// <summary>
        /// Keys combine a group name with a numeric suffix, a colon and a property name, as in
        /// "ConstLum-0:Time1"; comparisons against them must use this exact spelling and case.
        /// </summary>
        public static readonly string[] WritableProperties = {
                   // OT
                   "OTConfig-1:DefaultOpCurrent",
                   // constant-Lum
                    "ConstLum-0:Command-ClmEnable",
                    "ConstLum-0:Time1",
                    "ConstLum-0:Time2",
                    "ConstLum-0:Time3",
                    "ConstLum-0:Time4",
                    "ConstLum-0:AdjustmentLevel1",
                    "ConstLum-0:AdjustmentLevel2",
                    "ConstLum-0:AdjustmentLevel3",
                    "ConstLum-0:AdjustmentLevel4",
                    // Astro
                    "Astro-1:MultipurposeCenter",
                    "Astro-1:MultipurposeCenterVersion",
                    "Astro-1:Control-AstroEnable",
                    "Astro-1:NominalLevel",
                    "Astro-1:StartupFadeTime",
                    "Astro-1:AstroDIMFadeTime",
                    "Astro-1:SwitchOFFFadeTime",
                    "Astro-1:DimStartTime",
                    "Astro-1:DimLevel1",
                    "Astro-1:DimDuration1",
                    "Astro-1:DimLevel2",
                    "Astro-1:DimDuration2",
                    "Astro-1:DimLevel3",
                    "Astro-1:DimDuration3",
                    "Astro-1:DimLevel4",
                    "Astro-1:Latitude",
                    "Astro-1:Longitude",
                    "Astro-1:UTCTimeShift",
                    "Astro-1:EDonTime"
                   };
    }
}
