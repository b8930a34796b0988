using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using System.Linq;
using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
    /// <summary>
    /// Create Network message
    /// This message serves to allow (or block) other devices to connect to the controller. This message sets the opening status of the first controller in the controller list. The network is identified by its Extended and Private Personal Area Network (PAN) IDs and RF channel. These IDs will be regenerated each time the network is opened. When a connection is blocked, this message will close the network by deleting all stored data (EPAN ID, PAN ID, network name, and open/closed flag) to original power-up settings.
    /// </summary>
    public class CreateNetwork : PcsParameter<byte[]>
    {
        #region Constants

        public const int PackageSize = 17 /* bytes */;
        public const int NetworkNameSize = 16 /* bytes */;

        #endregion

        #region Constructors

        public CreateNetwork(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.Network, 14, PropertyType.Medium, typeof(CreateNetwork).Name, StopCondition.None, 8), parameterHandler, new byte[PackageSize])
        {
        }

        #endregion

        #region Properties

        public bool IsOpenForConnection
        {
            get
            {
                return Data[0] != 0;
            }
            set
            {
                Data[0] = (byte)(value ? 1 : 0);
            }
        }

        public byte RfChannel
        {
            get
            {
                return Data[0];
            }
        }

        public int Panid
        {
            get
            {
                return BitConverter.ToUInt16(Data, 1);
            }
        }

        public string Name
        {
            get { return StringUtils.BytesToString(NameData); }
            set { NameData = StringUtils.StringToBytes(value); }
        }

        /// <summary>
        /// Offset is 1 byte which contains "Kette open/block" flag.
        /// </summary>
        private byte[] NameData
        {
            get
            {
                return Data.Skip(1).Take(NetworkNameSize).ToArray();
            }

            set
            {
                if (value == null)
                {
                    return;
                }

                var valueSize = Math.Min(value.Length, NetworkNameSize);

                for (var i = 0; i < valueSize; i++)
                {
                    Data[i + 1] = value[i];
                }

                if (valueSize < NetworkNameSize)
                {
                    Data[valueSize + 1] = 0;
                }
            }

        }

        #endregion
    }
}
