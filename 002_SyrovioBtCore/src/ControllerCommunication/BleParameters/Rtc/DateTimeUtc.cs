/*
 * Maps the 17-byte clock property of the controller onto typed properties. The date fields go
 * through RtcDate at offset 0, the time-zone offset sits at byte 7 and the configuration flags are
 * bits of byte 8. Every accessor reads and writes the shared Data buffer in place, so a getter
 * shows whatever the last read or setter left there. RtcDate also serves CurrentLocalTime, which
 * reads the same seven-byte date layout as local time.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Rtc
{
    /// <summary>
    /// The controller clock in UTC: date and time (year since 2000, month, day, weekday, hour, minute, second),
    /// the time-zone offset in tenths of an hour and the configuration bits of the clock.
    /// </summary>
    public class DateTimeUtc : PcsParameter<byte[]>
    {
        /// <summary>
        /// Bytes after the configuration byte have no accessor here and keep whatever the buffer
        /// holds.
        /// </summary>
        public const int PackageSize = 17;
        private const int TimeZoneIndex = 7;
        private const int ConfigurationIndex = 8;

        /// <summary>
        /// Largest difference between the controller's and the phone's UTC time that still counts as synchronized.
        /// </summary>
        public static readonly TimeSpan SynchronizationTolerance = TimeSpan.FromMinutes(1);

        public DateTimeUtc(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.RtcTime, (byte)RtcTimePropertyIds.DateTimeUTC, PropertyType.Medium, nameof(DateTimeUtc), StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {
        }

        public DateTime UtcDateTime
        {
            get { return RtcDate.Read(Data, 0, DateTimeKind.Utc); }
            set { RtcDate.Write(Data, 0, value); }
        }

        public sbyte TimeZoneOffsetTime
        {
            // The stored byte is read back as signed: a stored 221 (0xDD) reads as -35, which is
            // minus 3.5 hours in tenths.
            get { return (sbyte)Data[TimeZoneIndex]; }
            set { Data[TimeZoneIndex] = (byte)value; }
        }

        /// <summary>
        /// Compares the absolute gap with DateTime.UtcNow. A controller at 12:00:45 against a phone
        /// at 12:00:00 gives 45 s, which is within the one-minute tolerance. An unreadable date
        /// gives default(DateTime), which is far outside it, so the result is false.
        /// </summary>
        public bool IsUtcControllerSynchronized => (UtcDateTime - DateTime.UtcNow).Duration() <= SynchronizationTolerance;

        public bool ConfBitDstRuleEnabled { get { return GetBit(0); } set { SetBit(0, value); } }
        public bool ConfBitDateTimeAutomatic { get { return GetBit(1); } set { SetBit(1, value); } }
        public bool ConfBitTimeZoneAutomatic { get { return GetBit(2); } set { SetBit(2, value); } }
        public bool ConfBitDstRuleAutomatic { get { return GetBit(3); } set { SetBit(3, value); } }
        public bool ConfBitSynchTimeAllowedByAdminApp { get { return GetBit(4); } set { SetBit(4, value); } }
        public bool ConfBitSynchTimeAllowedByUserApp { get { return GetBit(5); } set { SetBit(5, value); } }

        /// <summary>
        /// Returns false instead of throwing when Data is too short to hold the configuration byte;
        /// SetBit has no such check and needs the full buffer.
        /// </summary>
        private bool GetBit(byte bit) => Data.Length > ConfigurationIndex && Data[ConfigurationIndex].IsBitSet(bit);

        private void SetBit(byte bit, bool value)
        {
            Data[ConfigurationIndex] = value ? Data[ConfigurationIndex].SetBit(bit) : Data[ConfigurationIndex].ResetBit(bit);
        }
    }

    /// <summary>
    /// The date layout of the clock properties: year since 2000, month, day, weekday (0 = Sunday), hour, minute, second.
    /// </summary>
    internal static class RtcDate
    {
        public static DateTime Read(byte[] data, int index, DateTimeKind kind)
        {
            // Returns default(DateTime) for a buffer too short for the seven date bytes, a month
            // outside 1..12, or a day of 0. The weekday byte at index + 3 is never read.
            if (data.Length < index + 7 || data[index + 1] < 1 || data[index + 1] > 12 || data[index + 2] < 1)
            {
                return default(DateTime);
            }

            // A day past the end of its month, such as 30 February, or an hour above 23 makes the
            // constructor throw; that also yields default(DateTime).
            try
            {
                return new DateTime(2000 + data[index], data[index + 1], data[index + 2], data[index + 4], data[index + 5], data[index + 6], kind);
            }
            catch (ArgumentOutOfRangeException)
            {
                return default(DateTime);
            }
        }

        public static void Write(byte[] data, int index, DateTime value)
        {
            // The year is stored as an offset from 2000, so 2024 is written as 24. The weekday is
            // taken from DayOfWeek, where Sunday is 0, matching the layout.
            data[index] = (byte)(value.Year - 2000);
            data[index + 1] = (byte)value.Month;
            data[index + 2] = (byte)value.Day;
            data[index + 3] = (byte)value.DayOfWeek;
            data[index + 4] = (byte)value.Hour;
            data[index + 5] = (byte)value.Minute;
            data[index + 6] = (byte)value.Second;
        }
    }
}
