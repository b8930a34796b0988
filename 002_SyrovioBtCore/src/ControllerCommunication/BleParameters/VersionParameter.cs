/*
 * Keeps a four-byte firmware version record and exposes it as parts, as a System.Version and as a
 * "Major.Minor.Build" string. Build is a 16-bit value in bytes 0 and 1, Minor is byte 2 and Major
 * is byte 3.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    public class VersionParameter : PcsParameter<byte[]>
    {
        /// <summary>
        /// Byte offsets in Data; Build also uses offset 1.
        /// </summary>
        public enum FirmwareIndexes
        {
            Build = 0,
            Minor = 2,
            Major = 3
        }

        #region Constructors

        public VersionParameter(ParameterMetaData parameterMetaData, IPcsParameterHandler parameterHandler)
        : base(parameterMetaData, parameterHandler, new byte[4]){ }

        #endregion

        #region Properties

        public byte Major
        {
            get => Data[(int) FirmwareIndexes.Major];
            set => Data[(int) FirmwareIndexes.Major] = value;
        }

        public byte Minor
        {
            get => Data[(int) FirmwareIndexes.Minor];
            set => Data[(int) FirmwareIndexes.Minor] = value;
        }

        public short Build
        {
            get => BitConverter.ToInt16(Data, (int) FirmwareIndexes.Build);
            set
            {
                byte[] bytes = BitConverter.GetBytes(value);
                Data[(int) FirmwareIndexes.Build] = bytes[0];
                Data[(int) FirmwareIndexes.Build + 1] = bytes[1];
            }
        }

        public Version Version
        {
            // Build is read as a signed short and then cast to ushort, so raw bytes FF FF give
            // 65535 instead of −1, which the Version constructor would reject.
            get => new Version(Major, Minor, (ushort) Build);
            set
            {
                // Casts keep only the low bits, so Major 300 is stored as 44. Revision is dropped.
                Major = (byte) value.Major;
                Minor = (byte) value.Minor;
                Build = (short) value.Build;
            }
        }

        #endregion

        #region methods

        public static explicit operator string(VersionParameter versionParameter)
        {
            // Gives three parts, for example "1.2.345"; a null parameter throws
            // NullReferenceException.
            return versionParameter.Version.ToString(3);
        }

        #endregion
    }
}
