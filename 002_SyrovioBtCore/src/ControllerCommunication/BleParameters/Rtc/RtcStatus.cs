using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Rtc
{
    /// <summary>
    /// The property Status of the clock topic: the state of the controller clock (bit 2 of the first byte: summer time active).
    /// </summary>
    public class RtcStatus : PcsParameter<byte[]>
    {
        public const int PackageSize = 4;

        public RtcStatus(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.RtcTime, (byte)RtcTimePropertyIds.Status, PropertyType.Short, nameof(RtcStatus), StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {
        }
    }
}
