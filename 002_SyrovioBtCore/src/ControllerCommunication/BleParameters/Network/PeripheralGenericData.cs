/*
 * Serves as the base for the peripheral network parameters: each subclass passes its property id
 * and buffer size. The constructor allocates that many bytes and writes ZIndex and GIndex into
 * bytes 0 and 1, so packageSize must be at least 2. The metadata name is PeripheralGenericData for
 * every subclass.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class PeripheralGenericData : PcsParameter<byte[]>
    {
        public PeripheralGenericData(IPcsParameterHandler parameterHandler, byte propertyType, byte packageSize, byte zIndex = 0, byte gIndex = 0) : base(
            new ParameterMetaData((byte)TopicIds.Network, propertyType, (byte)PropertyType.Medium,
                nameof(PeripheralGenericData),
                StopConditions.None,
                8), parameterHandler, new byte[packageSize])
        {
            ZIndex = zIndex;
            GIndex = gIndex;
        }
        public byte ZIndex { get => Data[0]; set => Data[0] = value; }
        public byte GIndex { get => Data[1]; set => Data[1] = value; }
    }
}
