/*
 * Builds the 16-byte header that describes a firmware file to the updater. The layout is size at
 * bytes 0–3, CRC16 at 4–5, version at 6–9, flag bits at 10, written-page count at 11 and device id
 * at 12; bytes 13–15 are not exposed. The size and CRC setters reverse the bytes on big-endian
 * hosts, so they are stored least significant byte first. The device-kind booleans all share byte
 * 12, so setting one to true replaces the others.
 */
using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using System;
using System.Linq;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.FirmwareUpdate
{
    public class FileInfoPackage : PcsParameter<byte[]>
    {
        #region Constants

        public const int PackageSize = 0x10 /* bytes */;

        #endregion

        #region Constructors

        public FileInfoPackage(IPcsParameterHandler parameterHandler) 
            : base(new ParameterMetaData(TopicIds.FirmwareUpdater, 0x00, PropertyType.Medium, typeof(FileInfoPackage).Name, StopCondition.None, 8), parameterHandler, new byte[PackageSize])
        {

        }

        #endregion

        #region Properties

        public uint FileSize
        {
            get
            {
                return BitConverter.ToUInt32(Data, 0);
            }
            set
            {
                // On a little-endian host the bytes are copied as produced, e.g. 0x00012345 is
                // stored as 45 23 01 00.
                var crcBytes = BitConverter.GetBytes(value);

                if (BitConverter.IsLittleEndian == false)
                {
                    crcBytes = crcBytes.Reverse().ToArray();
                }

                Data[0] = crcBytes[0];
                Data[1] = crcBytes[1];
                Data[2] = crcBytes[2];
                Data[3] = crcBytes[3];
            }
        }

        /// <summary>
        /// Two-byte checksum stored after the size, e.g. 0xBEEF is stored as EF BE.
        /// </summary>
        public UInt16 FileCRC16
        {
            get
            {
                return BitConverter.ToUInt16(Data, 4);
            }
            set
            {
                var crcBytes = BitConverter.GetBytes(value);

                if (BitConverter.IsLittleEndian == false)
                {
                    crcBytes = crcBytes.Reverse().ToArray();
                }

                Data[4] = crcBytes[0];
                Data[5] = crcBytes[1];
            }
        }

        /// <summary>
        /// Major and Minor are cast to one byte each, so only their low 8 bits are kept. Build is
        /// stored as a signed 16-bit value at bytes 8–9, e.g. 1.2.300 becomes 01 02 2C 01. The
        /// getter always builds a three-part Version, so any Revision is not kept.
        /// </summary>
        public Version FirmwareVersion
        {
            get { return new Version(Data[6], Data[7], BitConverter.ToInt16(Data, 8)); }
            set
            {
                Data[6] = (byte) value.Major;
                Data[7] = (byte) value.Minor;

                var data = BitConverter.GetBytes((short)value.Build);

                Data[8] = data[0];
                Data[9] = data[1];
            }
        }

        /// <summary>
        /// Flags field:
        ///  - 0x01 -> Allow any Version
        ///  - 0x02 -> Use Notification Flow Control
        /// </summary>
        private byte Flags
        {
            get
            {
                return Data[10];
            }
            set
            {
                Data[10] = value;
            }
        }

        /// <summary>
        /// Count of pages written, stored as a single raw byte with no conversion.
        /// </summary>
        public byte WrittenPages
        {
            get
            {
                return Data[11];
            }
            set
            {
                Data[11] = value;
            }
        }

        /// <summary>
        /// Device kind code read by the Is* properties below: 0, 1, 2 and 3 map to IsLuxEye,
        /// IsZigbee, IsDALIecoBT and IsDALIBT.
        /// </summary>
        private byte DeviceId
        {
            get
            {
                return Data[12];
            }
            set
            {
                Data[12] = value;
            }
        }

        public bool AllowAnyVersion
        {
            get
            {
                return BitUtils.IsBitSet(Flags, 0);
            }
            // Changes only bit 0 of the flags byte, so UseNotificationsFlowControl in bit 1 is
            // kept.
            set
            {
                if (value)
                {
                    Flags = BitUtils.SetBit(Flags, 0);
                }
                else
                {
                    Flags = BitUtils.ResetBit(Flags, 0);
                }
            }
        }

        public bool UseNotificationsFlowControl
        {
            get
            {
                return BitUtils.IsBitSet(Flags, 1);
            }
            // Changes only bit 1 of the flags byte, leaving AllowAnyVersion in bit 0 intact.
            set
            {
                if (value)
                {
                    Flags = BitUtils.SetBit(Flags, 1);
                }
                else
                {
                    Flags = BitUtils.ResetBit(Flags, 1);
                }

            }
        }

        public bool IsLuxEye
        {
            get
            {
                return DeviceId == 0;
            }
            // Assigning false changes nothing. To switch the device kind, set the other kind's
            // property to true.
            set
            {
                if (value)
                {
                    DeviceId = 0;
                }
            }
        }

        public bool IsZigbee
        {
            get
            {
                return DeviceId == 1;
            }
            set
            {
                if (value)
                {
                    DeviceId = 1;
                }
            }
        }

        public bool IsDALIBT
        {
            get
            {
                return DeviceId == 3;
            }
            set
            {
                if (value)
                {
                    DeviceId = 3;
                }
            }
        }

        public bool IsDALIecoBT
        {
            get
            {
                return DeviceId == 2;
            }
            set
            {
                if (value)
                {
                    DeviceId = 2;
                }
            }
        }

        #endregion

        #region Cast operators

        /// <summary>
        /// Hands back the parameter's Data, so a package can be passed wherever a raw byte array is
        /// expected.
        /// </summary>
        public static implicit operator byte[] (FileInfoPackage o)
        {
            return o.Data;
        }

        #endregion
    }
}
