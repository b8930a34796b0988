/*
 * Three-byte network parameter about a node change. Byte 0 holds the z index, byte 1 the g index
 * and byte 2 the event type. NodeType is not stored but derived from byte 1 each time it is read.
 */
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
    public class NetworkNodesChanged : PcsParameter<byte[]>
    {
        #region Constants

        public const int PackageSize = 3 /* bytes */;

        #endregion

        #region Constructors

        public NetworkNodesChanged(IPcsParameterHandler parameterHandler, byte zIndex = 0x00, byte gIndex = 0x00)
            : base(new ParameterMetaData(TopicIds.Network, 17, PropertyType.Medium, typeof(NetworkNodesChanged).Name, StopCondition.None, 8), parameterHandler, new byte[PackageSize])
        {
            ZIndex = zIndex;
            // Both indices are written into the fresh buffer so a request can address a specific
            // node; both default to 0.
            GIndex = gIndex;
        }

        #endregion

        #region Properties

        public byte ZIndex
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

        public byte GIndex
        {
            get
            {
                return Data[1];
            }
            set
            {
                Data[1] = value;
            }
        }

        /// <summary>
        /// Data[1] == GroupIndex
        /// if GroupIndex = 0xff then the node is a controller, else it is a peripheral
        /// </summary>
        public NodeType NodeType
        {
            get {
                // Only the exact value 0xFF gives Controller; every other g index, including 0,
                // gives Peripheral.
                return (GIndex != 0xff) ? NodeType.Peripheral : NodeType.Controller;
            }
        }

        public EventType EventType
        {
            get
            {
                // Unchecked cast of byte 2, so an unknown value gives an unnamed EventType rather
                // than throwing.
                return (EventType)Data[2];
            }
        }


        #endregion
    }
}
