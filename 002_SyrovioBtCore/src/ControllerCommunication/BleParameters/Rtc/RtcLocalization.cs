using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Rtc
{
    /// <summary>
    /// The property Localization of the clock topic: the localisation of the controller clock (its location data), kept as read.
    /// </summary>
    public class RtcLocalization : PcsParameter<byte[]>
    {
        public const int PackageSize = 17;

        public RtcLocalization(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.RtcTime, (byte)RtcTimePropertyIds.Localization, PropertyType.Medium, nameof(RtcLocalization), StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {
        }
    }
}
