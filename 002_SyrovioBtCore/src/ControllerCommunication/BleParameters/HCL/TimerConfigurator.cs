/*
 * Packs one timer's settings into an 11-byte payload and unpacks them again. A control byte holds
 * the id, the enable flag and the target groups. Two 12-bit minute values share bytes 1-3 and two
 * 12-bit day values share bytes 6-8. Each action byte holds a type and a value, and two weekday
 * masks follow. The instance properties read and write these fields in Data in place. The two
 * static converters apply the same layout between a TimerModel and a plain array, and the array
 * from ConvertModelToArrayData is what SetParametersAsync sends.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;
using System.Threading.Tasks;


namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL
{
    public class TimerConfigurator : PcsParameter<byte[]>
    {

        #region Used Enums
        public enum ActionType : byte
        {
            None = 0,
            Switch = 1,
            RecallScene = 2,
            DimLevel = 3,
        }

        /// <summary>
        /// Control byte layout: the timer id in bits 0-1 (ids 0-3), enabled in bit 2, bit 3 unused,
        /// and the target group mask in bits 4-7.
        /// </summary>
        public enum ControlByteBitSize : byte
        {
            TimerId = 2,
            Enabled = 1,
            Unused = 1,
            TargetGroupBitMask = 4,
        }
        public enum ControlByteBitIndex : byte
        {
            TimerId = 0,
            Enabled = 2,
            Unused = 3,
            TargetGroupBitMask = (ControlByteBitIndex.Unused + 1),
        }

        /// <summary>
        /// Action byte layout: the type in bits 0-1 and the value in bits 2-7, so values range from
        /// 0 to 63.
        /// </summary>
        public enum ActionBitSize : byte
        {
            ActionType = 2,
            ActionValue = 6,
        }
        public enum ActionBitIndex : byte
        {
            ActionType = 0,
            ActionValue = 2,
        }

        /// <summary>
        /// The weekday mask uses bits 0-6, and bit 7 is left unused.
        /// </summary>
        public enum ActionWeeklyBitSize : byte
        {
            Weekday = 7
        }
        public enum ActionWeeklyBitIndex : byte
        {
            Weekday = 0,
            Unused = 7
        }


        /// <summary>
        /// Bytes 2, 3, 7 and 8 have no names here because they hold the split 12-bit values that
        /// start at StartStopTime and Lifetime.
        /// </summary>
        public enum MetaDataIndexes : byte
        {
            ControlByte = 0,
            StartStopTime = 1,
            StartAction = 4,
            StopAction = 5,
            Lifetime = 6,
            StartActionWeekly = 9,
            StopActionWeekly = 10
        }
        #endregion
        #region Parameter Data Limits

        /// <summary>
        /// The last index used is StopActionWeekly = 10, so 11 bytes are needed.
        /// </summary>
        public const int PackageSize = 11;
        #endregion
        #region Parameter fields

        /// <summary>
        /// The id occupies two bits, so only ids 0-3 fit.
        /// </summary>
        public byte Id
        {
            get => BitUtils.GetMultiBit(Data[(byte)TimerConfigurator.MetaDataIndexes.ControlByte], (byte)ControlByteBitIndex.TimerId, (byte)ControlByteBitSize.TimerId);
            set => Data[(byte)TimerConfigurator.MetaDataIndexes.ControlByte] = BitUtils.SetMultiBit(Data[(byte)TimerConfigurator.MetaDataIndexes.ControlByte], value, (byte)ControlByteBitIndex.TimerId, (byte)ControlByteBitSize.TimerId);
        }

        public bool Enabled
        {
            get => BitUtils.GetMultiBit(Data[(byte)TimerConfigurator.MetaDataIndexes.ControlByte], (byte)ControlByteBitIndex.Enabled, (byte)ControlByteBitSize.Enabled) == 1;
            set => Data[(byte)MetaDataIndexes.ControlByte] = BitUtils.SetMultiBit(Data[(byte)MetaDataIndexes.ControlByte], value ? (byte)1 : (byte)0, (byte)ControlByteBitIndex.Enabled, (byte)ControlByteBitSize.Enabled);
        }
        /// <summary>
        /// Target is the group mask in the upper nibble of the control byte.
        /// </summary>
        public byte Target
        {
            get => BitUtils.GetMultiBit(Data[(byte)TimerConfigurator.MetaDataIndexes.ControlByte], (byte)ControlByteBitIndex.TargetGroupBitMask, (byte)ControlByteBitSize.TargetGroupBitMask);
            set => Data[(byte)MetaDataIndexes.ControlByte] = BitUtils.SetMultiBit(Data[(byte)MetaDataIndexes.ControlByte], value, (byte)ControlByteBitIndex.TargetGroupBitMask, (byte)ControlByteBitSize.TargetGroupBitMask);
        }

        /// <summary>
        /// The start time is 12 bits: byte 1 holds bits 11-4 and the upper nibble of byte 2 holds
        /// bits 3-0. For example, 1000 is stored as byte 1 = 62 and nibble 8, and 62 * 16 + 8 =
        /// 1000.
        /// </summary>
        public ushort StartTimeInMinutes
        {
            get => (ushort)((Data[(byte)TimerConfigurator.MetaDataIndexes.StartStopTime] << 4) + ((Data[2] & 0xF0) >> 4));
            set
            {
                // The cast to byte drops anything above 12 bits, so values over 4095 wrap.
                Data[(byte)TimerConfigurator.MetaDataIndexes.StartStopTime] = (byte)(value >> 4);
                // Only the upper nibble of byte 2 is written, which leaves the stop time's bits in
                // the lower nibble intact.
                Data[2] = BitUtils.SetMultiBit(Data[2], (byte)(value & 0xF), 4, 4);
            }
        }

        /// <summary>
        /// The stop time is 12 bits: the lower nibble of byte 2 holds bits 11-8 and byte 3 holds
        /// bits 7-0. For example, 1439 (0x59F) is stored as nibble 5 and byte 0x9F.
        /// </summary>
        public ushort StopTimeInMinutes
        {
            get => (ushort)(((Data[2] & 0x0F) << 8) + Data[3]);
            set
            {
                Data[2] = BitUtils.SetMultiBit(Data[2], (byte)((value & 0xF00) >> 8), 0, 4);
                Data[3] = (byte)(value & 0xFF);
            }
        }

        public ActionType StartActionType
        {
            get => (ActionType)BitUtils.GetMultiBit(Data[(byte)MetaDataIndexes.StartAction], (byte)ActionBitIndex.ActionType, (byte)ActionBitSize.ActionType);
            set => Data[(byte)MetaDataIndexes.StartAction] = BitUtils.SetMultiBit(Data[(byte)MetaDataIndexes.StartAction], (byte)value, (byte)ActionBitIndex.ActionType, (byte)ActionBitSize.ActionType);
        }

        /// <summary>
        /// The action value shares the byte with the action type and has six bits.
        /// </summary>
        public byte StartActionValue
        {
            get => BitUtils.GetMultiBit(Data[(byte)MetaDataIndexes.StartAction], (byte)ActionBitIndex.ActionValue, (byte)ActionBitSize.ActionValue);
            set => Data[(byte)MetaDataIndexes.StartAction] = BitUtils.SetMultiBit(Data[(byte)MetaDataIndexes.StartAction], value, (byte)ActionBitIndex.ActionValue, (byte)ActionBitSize.ActionValue);
        }

        public ActionType StopActionType
        {
            get => (ActionType)BitUtils.GetMultiBit(Data[(byte)MetaDataIndexes.StopAction], (byte)ActionBitIndex.ActionType, (byte)ActionBitSize.ActionType);
            set => Data[(byte)MetaDataIndexes.StopAction] = BitUtils.SetMultiBit(Data[(byte)MetaDataIndexes.StopAction], (byte)value, (byte)ActionBitIndex.ActionType, (byte)ActionBitSize.ActionType);
        }

        public byte StopActionValue
        {
            get => BitUtils.GetMultiBit(Data[(byte)MetaDataIndexes.StopAction], (byte)ActionBitIndex.ActionValue, (byte)ActionBitSize.ActionValue);
            set => Data[(byte)MetaDataIndexes.StopAction] = BitUtils.SetMultiBit(Data[(byte)MetaDataIndexes.StopAction], value, (byte)ActionBitIndex.ActionValue, (byte)ActionBitSize.ActionValue);
        }

        /// <summary>
        /// The lifetime values use the same 12-bit split as the times, across bytes 6, 7 and 8, so
        /// the range is 0-4095.
        /// </summary>
        public ushort LifetimeStartInDays
        {
            get => (ushort)((Data[(byte)MetaDataIndexes.Lifetime] << 4) + ((Data[(byte)MetaDataIndexes.Lifetime + 1] & 0xF0) >> 4));
            set
            {
                Data[(byte)MetaDataIndexes.Lifetime] = (byte)(value >> 4);
                Data[(byte)MetaDataIndexes.Lifetime + 1] = BitUtils.SetMultiBit(Data[(byte)MetaDataIndexes.Lifetime + 1], (byte)(value & 0xF), 4, 4);
            }
        }

        public ushort LifetimeStopInDays
        {
            get => (ushort)(((Data[(byte)MetaDataIndexes.Lifetime + 1] & 0x0F) << 8) + Data[(byte)MetaDataIndexes.Lifetime + 2]);
            set
            {
                Data[(byte)MetaDataIndexes.Lifetime + 1] = BitUtils.SetMultiBit(Data[(byte)MetaDataIndexes.Lifetime + 1], (byte)((value & 0xF00) >> 8), 0, 4);
                Data[(byte)MetaDataIndexes.Lifetime + 2] = (byte)(value & 0xFF);
            }
        }

        /// <summary>
        /// Only the low seven bits of the WeekDaysFlags value are stored.
        /// </summary>
        public WeekDaysFlags StartActionWeekly
        {
            get => (WeekDaysFlags)BitUtils.GetMultiBit(Data[(byte)MetaDataIndexes.StartActionWeekly], (byte)ActionWeeklyBitIndex.Weekday, (byte)ActionWeeklyBitSize.Weekday);
            set => Data[(byte)MetaDataIndexes.StartActionWeekly] = BitUtils.SetMultiBit(Data[(byte)MetaDataIndexes.StartActionWeekly], (byte)value, (byte)ActionWeeklyBitIndex.Weekday, (byte)ActionWeeklyBitSize.Weekday);
        }

        public WeekDaysFlags StopActionWeekly
        {
            get => (WeekDaysFlags)BitUtils.GetMultiBit(Data[(byte)MetaDataIndexes.StopActionWeekly], (byte)ActionWeeklyBitIndex.Weekday, (byte)ActionWeeklyBitSize.Weekday);
            set => Data[(byte)MetaDataIndexes.StopActionWeekly] = BitUtils.SetMultiBit(Data[(byte)MetaDataIndexes.StopActionWeekly], (byte)value, (byte)ActionWeeklyBitIndex.Weekday, (byte)ActionWeeklyBitSize.Weekday);
        }
        #endregion
        /// <summary>
        /// The buffer is 11 bytes, and a whole timer is read or written in one transfer.
        /// </summary>
        public TimerConfigurator(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.CurvesTimers,
                2,
                PropertyType.Medium,
                nameof(TimerConfigurator),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        {
        }

        /// <summary>
        /// Gets the parameters asynchronous.
        /// </summary>
        /// <returns>Task&lt;(System.Boolean, System.Byte[])&gt;.</returns>
        public async Task<(bool, byte[])> GetParametersAsync(byte timerId, bool forceLoad = false)
        {
            //Reset flags
            ResetValues();
            // The requested id is written into Data's control byte after ResetValues and before
            // GetAsync. This way the read is issued with that timer id in place.
            Id = timerId;
            return await GetAsync(forceLoad);
        }


        /// <summary>
        /// Sets the parameters asynchronous.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> SetParametersAsync(byte[] rawData)
        {
            // The array is forwarded unchanged. ConvertModelToArrayData produces an array in the
            // expected layout.
            return await SetAsync(rawData);
        }

        /// <summary>
        /// The array starts at zero, and every field is OR-ed into its own bits through
        /// SetMultiBit. Fields that share a byte therefore do not overwrite each other.
        /// </summary>
        public static byte[] ConvertModelToArrayData(TimerModel tim)
        {
            byte[] DataRaw = new byte[TimerConfigurator.PackageSize];
            // A null model gives back 11 zero bytes.
            if (tim != null)
            {
                DataRaw[(byte)TimerConfigurator.MetaDataIndexes.ControlByte] = BitUtils.SetMultiBit(DataRaw[(byte)TimerConfigurator.MetaDataIndexes.ControlByte], tim.Id, (byte)ControlByteBitIndex.TimerId, (byte)ControlByteBitSize.TimerId);
                DataRaw[(byte)TimerConfigurator.MetaDataIndexes.ControlByte] = BitUtils.SetMultiBit(DataRaw[(byte)TimerConfigurator.MetaDataIndexes.ControlByte], tim.Enabled ? (byte)1 : (byte)0, (byte)ControlByteBitIndex.Enabled, (byte)ControlByteBitSize.Enabled);
                DataRaw[(byte)TimerConfigurator.MetaDataIndexes.ControlByte] = BitUtils.SetMultiBit(DataRaw[(byte)TimerConfigurator.MetaDataIndexes.ControlByte], tim.TargetBitMask, (byte)ControlByteBitIndex.TargetGroupBitMask, (byte)ControlByteBitSize.TargetGroupBitMask);
                DataRaw[(byte)MetaDataIndexes.StartStopTime] = (byte)(tim.StartTimeInMinutes >> 4);
                // Byte 2 is written twice, with the start time's low nibble here and the stop
                // time's high nibble below, each into its own half.
                DataRaw[2] = BitUtils.SetMultiBit(DataRaw[2], (byte)(tim.StartTimeInMinutes & 0xF), 4, 4);
                //Start action
                DataRaw[(byte)MetaDataIndexes.StartAction] = BitUtils.SetMultiBit(DataRaw[(byte)MetaDataIndexes.StartAction], (byte)tim.StartActionType, (byte)ActionBitIndex.ActionType, (byte)ActionBitSize.ActionType);
                DataRaw[(byte)MetaDataIndexes.StartAction] = BitUtils.SetMultiBit(DataRaw[(byte)MetaDataIndexes.StartAction], tim.StartActionValue, (byte)ActionBitIndex.ActionValue, (byte)ActionBitSize.ActionValue);
                //Start Action days
                DataRaw[(byte)MetaDataIndexes.StartActionWeekly] = BitUtils.SetMultiBit(DataRaw[(byte)MetaDataIndexes.StartActionWeekly], (byte)tim.StartActionWeekly, (byte)ActionWeeklyBitIndex.Weekday, (byte)ActionWeeklyBitSize.Weekday);
                //Stop time
                DataRaw[2] = BitUtils.SetMultiBit(DataRaw[2], (byte)((tim.StopTimeInMinutes & 0xF00) >> 8), 0, 4);
                // Only bits 7-0 of the stop time go into byte 3. Bits 11-8 were placed in byte 2
                // just above.
                DataRaw[3] = (byte)(tim.StopTimeInMinutes & 0xFF);
                //Stop action
                DataRaw[(byte)MetaDataIndexes.StopAction] = BitUtils.SetMultiBit(DataRaw[(byte)MetaDataIndexes.StopAction], (byte)tim.StopActionType, (byte)ActionBitIndex.ActionType, (byte)ActionBitSize.ActionType);
                DataRaw[(byte)MetaDataIndexes.StopAction] = BitUtils.SetMultiBit(DataRaw[(byte)MetaDataIndexes.StopAction], tim.StopActionValue, (byte)ActionBitIndex.ActionValue, (byte)ActionBitSize.ActionValue);
                //Stop Action days
                DataRaw[(byte)MetaDataIndexes.StopActionWeekly] = BitUtils.SetMultiBit(DataRaw[(byte)MetaDataIndexes.StopActionWeekly], (byte)tim.StopActionWeekly, (byte)ActionWeeklyBitIndex.Weekday, (byte)ActionWeeklyBitSize.Weekday);
                // The lifetime values follow the same split as the times, with byte 7 shared
                // between the low nibble of the start and the high nibble of the stop.
                DataRaw[(byte)MetaDataIndexes.Lifetime] = (byte)(tim.LifetimeStartInDays >> 4);
                DataRaw[(byte)MetaDataIndexes.Lifetime + 1] = BitUtils.SetMultiBit(DataRaw[(byte)MetaDataIndexes.Lifetime + 1], (byte)(tim.LifetimeStartInDays & 0xF), 4, 4);

                DataRaw[(byte)MetaDataIndexes.Lifetime + 1] = BitUtils.SetMultiBit(DataRaw[(byte)MetaDataIndexes.Lifetime + 1], (byte)((tim.LifetimeStopInDays & 0xF00) >> 8), 0, 4);
                DataRaw[(byte)MetaDataIndexes.Lifetime + 2] = (byte)(tim.LifetimeStopInDays & 0xFF);
            }
            return DataRaw;
        }

        /// <summary>
        /// This is the inverse of ConvertModelToArrayData. The array must have at least 11
        /// elements, because index 10 is read.
        /// </summary>
        public static TimerModel ConvertDataArrayToModel(byte[] data)
        {
            // Each field is unpacked with the same bit positions and 12-bit splits as the instance
            // properties. Bits 3 and 7 of the control and weekday bytes are ignored.
            return new TimerModel()
            {
                Id = BitUtils.GetMultiBit(data[(byte)MetaDataIndexes.ControlByte], (byte)ControlByteBitIndex.TimerId, (byte)ControlByteBitSize.TimerId),
                Enabled = BitUtils.GetMultiBit(data[(byte)MetaDataIndexes.ControlByte], (byte)ControlByteBitIndex.Enabled, (byte)ControlByteBitSize.Enabled) == 1,

                TargetBitMask = BitUtils.GetMultiBit(data[(byte)MetaDataIndexes.ControlByte], (byte)ControlByteBitIndex.TargetGroupBitMask, (byte)ControlByteBitSize.TargetGroupBitMask),

                StartTimeInMinutes = (ushort)((data[(byte)MetaDataIndexes.StartStopTime] << 4) + ((data[2] & 0xF0) >> 4)),
                StartActionType = (ActionType)BitUtils.GetMultiBit(data[(byte)MetaDataIndexes.StartAction], (byte)ActionBitIndex.ActionType, (byte)ActionBitSize.ActionType),
                StartActionValue = BitUtils.GetMultiBit(data[(byte)MetaDataIndexes.StartAction], (byte)ActionBitIndex.ActionValue, (byte)ActionBitSize.ActionValue),
                StartActionWeekly = (WeekDaysFlags)BitUtils.GetMultiBit(data[(byte)MetaDataIndexes.StartActionWeekly], (byte)ActionWeeklyBitIndex.Weekday, (byte)ActionWeeklyBitSize.Weekday),

                StopTimeInMinutes = (ushort)(((data[2] & 0x0F) << 8) + data[3]),
                StopActionType = (ActionType)BitUtils.GetMultiBit(data[(byte)MetaDataIndexes.StopAction], (byte)TimerConfigurator.ActionBitIndex.ActionType, (byte)ActionBitSize.ActionType),
                StopActionValue = BitUtils.GetMultiBit(data[(byte)MetaDataIndexes.StopAction], (byte)ActionBitIndex.ActionValue, (byte)ActionBitSize.ActionValue),
                StopActionWeekly = (WeekDaysFlags)BitUtils.GetMultiBit(data[(byte)MetaDataIndexes.StopActionWeekly], (byte)ActionWeeklyBitIndex.Weekday, (byte)ActionWeeklyBitSize.Weekday),

                LifetimeStartInDays = (ushort)((data[(byte)MetaDataIndexes.Lifetime] << 4) + ((data[(byte)MetaDataIndexes.Lifetime + 1] & 0xF0) >> 4)),
                LifetimeStopInDays = (ushort)(((data[(byte)MetaDataIndexes.Lifetime + 1] & 0x0F) << 8) + data[(byte)MetaDataIndexes.Lifetime + 2]),
            };
        }
    }
}
