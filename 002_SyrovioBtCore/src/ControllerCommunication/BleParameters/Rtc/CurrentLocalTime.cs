using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Rtc
{
    /// <summary>
    /// The controller's local time (read only): date and time as in <see cref="DateTimeUtc"/>, then the state bits
    /// (bit 0 clock unconfigured, bit 1 clock hardware fault, bit 2 summer time active).
    /// </summary>
    public class CurrentLocalTime : PcsParameter<byte[]>
    {
        public const int PackageSize = 8;
        private const int StateIndex = 7;

        public CurrentLocalTime(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.RtcTime, (byte)RtcTimePropertyIds.CurrentLocalTime, PropertyType.Medium, nameof(CurrentLocalTime), StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {
        }

        public DateTime RtcCurrentLocalTime => RtcDate.Read(Data, 0, DateTimeKind.Local);

        public bool IsUnconfigured => Data.Length > StateIndex && Data[StateIndex].IsBitSet(0);

        public bool IsInHardwareFault => Data.Length > StateIndex && Data[StateIndex].IsBitSet(1);

        public bool IsSummerTime => Data.Length > StateIndex && Data[StateIndex].IsBitSet(2);

        public bool IsControllerSynchronizedWithApp =>
            !IsUnconfigured && (RtcCurrentLocalTime - DateTime.Now).Duration() <= DateTimeUtc.SynchronizationTolerance;
    }
}
