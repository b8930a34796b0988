/*
 * Parses the NFC1 device identification bytes into a GTIN, firmware and hardware versions and a
 * serial number. The register start addresses are always set to zero.
 */
using System;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.Nfc1.TagStructures
{
    public class DeviceIdentificationRegistersNfc1
    {
        public long Gtin { get; private set; }

        public byte FwMajorVersion { get; private set; }

        public byte FwMinorVersion { get; private set; }

        public byte HwMajorVersion { get; private set; }

        public ushort StatusRegisterStartAddress { get; private set; }

        public ushort ControlRegisterStartAddress { get; private set; }

        public ushort ProtectedMemoryAreaStartAddress { get; private set; }

        public string SerialNumber { get; private set; }

        public DeviceIdentificationRegistersNfc1() { }

        public DeviceIdentificationRegistersNfc1(ByteArray data)
        {
            InterpretData(data);
        }

        /// <summary>
        /// Layout: bytes 0 to 5 hold the GTIN, 6 and 7 firmware major and minor, 8 to 15 the serial
        /// number and 16 hardware major, so data needs at least 17 bytes.
        /// </summary>
        void InterpretData(ByteArray data)
        {
            Gtin = GetGtin(data.Mid(0, 6));
            FwMajorVersion = data[6];
            FwMinorVersion = data[7];
            HwMajorVersion = data[16];
            StatusRegisterStartAddress = 0;
            ControlRegisterStartAddress = 0;
            ProtectedMemoryAreaStartAddress = 0;
            SerialNumber = JoinBytesToUint64(data.Mid(8, 8)).ToString();
        }

        /// <summary>
        /// Big-endian accumulation: bytes 00 00 00 00 01 02 give 258.
        /// </summary>
        long GetGtin(ByteArray data)
        {
            long gtin = 0;
            for (int i = 0; i < data.Count; i++)
            {
                gtin = (gtin * 256) + data[i];
            }
            return gtin;
        }

        /// <summary>
        /// Byte order depends on the host. On little-endian the first byte is least significant, so
        /// 01 00 00 00 00 00 00 00 gives 1; on big-endian it is most significant. Values with the
        /// top bit set turn negative in the cast to long.
        /// </summary>
        long JoinBytesToUint64(ByteArray data)
        {
            ulong value = 0;
            for (int i = 0; i < data.Count; i++)
            {
                if (!BitConverter.IsLittleEndian)
                {
                    value <<= 8;
                    value += data[i];
                }
                else
                {
                    value += ((ulong)data[i]) << (i * 8);
                }
            }
            return (long)value;
        }

    }
}
