/*
 * Three-byte network parameter for a group. The caller sets the index in byte 0, and bytes 1 and 2
 * hold the input and output peripheral values, which this class only reads.
 */
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
    public class GroupData : PcsParameter<byte[]>
    {
        #region Constants

        public const int PackageSize = 3 /* bytes */;

        #endregion

        #region Constructors

        public GroupData(IPcsParameterHandler parameterHandler, byte zIndex = 0x00)
            : base(new ParameterMetaData(TopicIds.Network, 9, PropertyType.Medium, typeof(GroupData).Name, StopCondition.None, 8), parameterHandler, new byte[PackageSize])
        {
            // Only byte 0 is set here, default 0; the other two bytes stay zero until Data holds
            // other content.
            ZIndex = zIndex;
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

        /// <summary>
        /// Read-only: this class gives no way to change bytes 1 and 2.
        /// </summary>
        public byte InputPeripherals
        {
            get
            {
                return Data[1];
            }
        }

        public byte OutputPeripherals
        {
            get
            {
                return Data[2];
            }
        }

        #endregion
    }
}
