/*
 * Decodes the 10-byte status the device reports during a firmware update: bytes remaining at 0–3,
 * next expected address at 4–7, and two flag bytes at 8 and 9. The two counters also have setters
 * that store them least significant byte first on any host. The flags are read-only.
 */
using System;
using System.Linq;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.FirmwareUpdate
{
    public class StatusPackage : PcsParameter<byte[]>
    {
        #region Constants

        public const int PackageSize = 0x0A /* bytes */;

        #endregion

        #region Constructors

        public StatusPackage(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.FirmwareUpdater, 0x02, PropertyType.Medium, typeof(StatusPackage).Name, StopCondition.None, 8), parameterHandler, new byte[PackageSize])
        {
        }

        #endregion

        #region Properties

        public uint RemainingBytes
        {
            get
            {
                return BitConverter.ToUInt32(Data, 0);
            }
            // Reverses the bytes on big-endian hosts so the stored layout is the same everywhere,
            // e.g. 1024 becomes 00 04 00 00.
            set
            {
                var data = BitConverter.GetBytes(value);

                if (BitConverter.IsLittleEndian == false)
                {
                    data = data.Reverse().ToArray();
                }

                Data[0] = data[0];
                Data[1] = data[1];
                Data[2] = data[2];
                Data[3] = data[3];
            }
        }

        public uint NextExpectedAddress
        {
            get
            {
                return BitConverter.ToUInt32(Data, 4);
            }
            // Same byte handling as RemainingBytes, applied to bytes 4–7, e.g. 0x00010000 becomes
            // 00 00 01 00.
            set
            {
                var data = BitConverter.GetBytes(value);

                if (BitConverter.IsLittleEndian == false)
                {
                    data = data.Reverse().ToArray();
                }

                Data[4] = data[0];
                Data[5] = data[1];
                Data[6] = data[2];
                Data[7] = data[3];
            }
        }

        public bool IsSentFileCrcValid
        {
            get
            {
                // Any nonzero byte counts as true, not only 1.
                return (Data[8] != 0);
            }
        }

        public bool IsInvalidAddress
        {
            get
            {
                // Byte 9 uses the same rule as byte 8: zero means false and any other value means
                // true.
                return (Data[9] != 0);
            }
        }

        #endregion
    }
}
