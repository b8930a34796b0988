/*
 * Holds a firmware version in 4 bytes. Bytes 0 and 1 carry the build number in native byte order,
 * byte 2 the minor and byte 3 the major. Version converts to and from System.Version, and the
 * explicit string cast yields "major.minor.build".
 */
using System;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
    public class VersionParameter : PcsParameter<byte[]>
    {
        /// <summary>
        /// Byte offsets matching the properties below; Build spans offsets 0 and 1.
        /// </summary>
        public enum FirmwareIndexes
        {
            Build = 0,
            Minor = 2,
            Major = 3
        }

        public VersionParameter(ParameterMetaData parameterMetaData, IPcsParameterHandler parameterHandler) : base(
            parameterMetaData, parameterHandler, new byte[4])
        {
        }

        public byte Major
        {
            get { return Data[3]; }
            set { Data[3] = value; }
        }

        public byte Minor
        {
            get { return Data[2]; }
            set { Data[2] = value; }
        }

        public Int16 Build
        {
            get { return BitConverter.ToInt16(Data, 0); }
            set
            {
                var buildBytes = BitConverter.GetBytes(value);
                Data[0] = buildBytes[0];
                Data[1] = buildBytes[1];
            }
        }


        public Version Version
        {
            // A negative build, such as bytes FF FF reading as -1, makes the Version constructor
            // throw.
            get { return new Version(Major, Minor, Build); }
            set
            {
                // Casts truncate: major 300 stores 44. A Version without a build has Build -1,
                // which is stored as FF FF.
                Major = (byte)value.Major;
                Minor = (byte)value.Minor;
                Build = (short)value.Build;
            }
        }

        public static explicit operator string(VersionParameter versionParameter)
        {
            return versionParameter.Version.ToString(3);
        }
    }
}
