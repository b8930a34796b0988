/*
 * Three-byte network parameter that carries a period in byte 0 and a node type in byte 1.
 * RfChannel reads the same byte 0 as Period, and Panid reads bytes 1–2, which include the NodeType
 * byte. So the request and reply views share storage, and whichever content Data last held decides
 * what each property shows.
 */
using System;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Lamp.Light;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.LiveData;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
    public class JoiningState : PcsParameter<byte[]>
    {
        #region Constants

        public const int PackageSize = 3 /* bytes */;

        #endregion

        #region Constructors

        public JoiningState(IPcsParameterHandler parameterHandler, byte period = 0x00, NodeType nodeType = NodeType.Controller)
            : base(new ParameterMetaData(TopicIds.Network, 15, PropertyType.Medium, typeof(JoiningState).Name, StopCondition.None, 8), parameterHandler, new byte[PackageSize])
        {
            Period = period;
            // Stored as the enum's numeric value cast to a byte; the default is Controller.
            NodeType = nodeType;
        }

        #endregion

        #region Properties

        public byte Period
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

        public NodeType NodeType
        {
            get
            {
                // The cast does no range check, so an unknown byte gives an unnamed enum value
                // rather than an exception.
                return (NodeType)Data[1];
            }
            set
            {
                Data[1] = (byte)value;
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
                // The unsigned 16-bit value is widened to int, so the result is always between 0
                // and 65535; it is read in host byte order.
                return BitConverter.ToUInt16(Data, 1);
            }
        }

        #endregion
    }
}
