/*
 * Read-only view of the 16-byte network status: open flag at 0, RF channel at 1, PAN id at 2–3,
 * 64-bit extended id at 4–11, controller count at 12 and data version at 14–15. Byte 13 is not
 * read. Multi-byte values are decoded with BitConverter in host byte order.
 */
using System;
using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
    /// <summary>
    /// Returns the network data of the ePAN network. Fixed network = fixed EPAN ID.
    /// </summary>
    public class NetworkData : PcsParameter<byte[]>
    {
        #region Constants

        public const int PackageSize = 16 /* bytes */;

        #endregion

        #region Constructors

        public NetworkData(IPcsParameterHandler parameterHandler)

            : base(new ParameterMetaData(TopicIds.Network, 0, PropertyType.Medium, typeof(NetworkData).Name, StopCondition.None, 8), parameterHandler, new byte[PackageSize])
        {

        }

        #endregion

        #region Properties

        public bool IsOpenForConnection
        {
            get
            {
                // Any nonzero value in byte 0 counts as open.
                return Data[0] != 0;
            }
        }

        public byte RfChannel
        {
            get
            {
                return Data[1];
            }
        }

        public int Panid
        {
            get
            {
                return BitConverter.ToUInt16(Data, 2);
            }
        }

        public ulong Epid
        {
            get
            {
                // Takes the eight bytes 4 to 11 as one unsigned 64-bit value.
                return BitConverter.ToUInt64(Data, 4);
            }
        }

        public byte NumberOfControllers
        {
            get
            {
                return Data[12];
            }
        }

        public int DataVersion
        {
            get
            {
                // Bytes 14–15 read as unsigned and widened to int, range 0–65535.
                return BitConverter.ToUInt16(Data, 14);
            }
        }

        public bool IsNetworkExisting
        {
            get
            {
                // Derived rather than stored: a count of zero in byte 12 means there is no
                // network, and 1 or more means there is one.
                return NumberOfControllers > 0;
            }
        }

        #endregion
    }
}
