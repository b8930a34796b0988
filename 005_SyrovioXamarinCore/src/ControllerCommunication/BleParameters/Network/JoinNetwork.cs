using System;
using System.Linq;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
    /// <summary>
    /// Message in a confirmed service (write service with response) sent by the ePAN implementation. 
    /// Send request message to a node to join a network knowing the PAN_ID and RFCHANNEL. PAN_ID and RFCHANNEL are 
    /// optional parameters so a joining controller must first poll nearby nodes for the PAN_ID and RFCHANNEL using the 
    /// Joining State message until node.PAN_ID != 0xFFFF, hence until network is acceptable to join. Node finds network with PAN_ID and joins if connected to the same PowerPac controller.
    /// </summary>
    public class JoinNetwork : PcsParameter<byte[]>
    {
        #region Constants

        public const int PackageSize = 3; // 3 bytes

        #endregion

        #region Constructors

        public JoinNetwork(IPcsParameterHandler parameterHandler, byte rfChannel = 0x00, int panid = 0x00)
            : base(new ParameterMetaData(TopicIds.Network, 16, PropertyType.Medium, typeof(JoinNetwork).Name, StopCondition.None, 8), parameterHandler, new byte[PackageSize])
        {
            RfChannel = rfChannel;
            Panid = panid;
        }

        #endregion

        #region Properties

        public byte RfChannel
        {
            get
            {
                return Data[0];
            }
            set
            {
                Data[0] = value;
            }
        }

        public int Panid
        {
            get
            {
                return BitConverter.ToUInt16(Data, 1);
            }
            set
            {
                var panidBytes = BitConverter.GetBytes(value);

                if (BitConverter.IsLittleEndian == false)
                {
                    panidBytes = panidBytes.Reverse().ToArray();
                }

                Data[1] = panidBytes[0];
                Data[2] = panidBytes[1];
            }
        }

        /// <summary>
        /// Contains information about the result of the last request. Set by the node after joining.
        /// </summary>
        public JoiningNetworkNodeResult Result
        {
            get
            {
                return (JoiningNetworkNodeResult)Data[0];
            }
        }

        #endregion
    }
}
