/*
 * Gives positions inside live data records: three HCL state bytes, then hours, minutes, seconds
 * and a timestamp for RTC time, with TimeStampIndexes naming WinterTime 0 and Actual 1.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    namespace LiveData
    {
        public enum ControllerHclStateByteIds
        {
            ControllerStatusByteId = 0,
            HclStatusByteId,
            TimerStatusByteId,
        }

        public enum RtcTimerPropertyIdExtendedPropertyIndexes : byte
        {
            Hours = 0,
            Minutes,
            Seconds,
            TimeStamp
        }

        public enum TimeStampIndexes : byte
        {
            WinterTime = 0,
            Actual
        }
    }
}
