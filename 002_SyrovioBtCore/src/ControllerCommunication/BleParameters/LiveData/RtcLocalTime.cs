/*
 * Holds the controller's local RTC time as a 4-byte short LiveData parameter (property 10). Bytes
 * 0–2 are hours, minutes and seconds; byte 3 carries flag bits. Setters only change the local
 * buffer.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.LiveData
{
    /// <summary>
    /// This is a Short parameter.
    /// Returns the local time of the RTC.
    /// </summary>
    public class RtcLocalTime : PcsParameter<byte[]>
    {
        #region Construction and Initialization

        public RtcLocalTime(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.LiveData,
                    10,
                    PropertyType.Short,
                    nameof(RtcLocalTime)), parameterHandler, new byte[4])
        {
            //nothing to add
        }
        #endregion

        #region Public Properties

        //hour
        public byte Hours
        {
            // Raw byte, with no range check: 25 would be stored and returned unchanged.
            get => Data[0];
            set => Data[0] = value;
        }

        //minutes
        public byte Minutes
        {
            get => Data[1];
            set => Data[1] = value;
        }

        //seconds
        public byte Seconds
        {
            get => Data[2];
            set => Data[2] = value;
        }

        /// <summary>
        /// Bit 0 of byte 3. The setter rewrites only this bit, so the IsActual bit in the same byte
        /// is kept.
        /// </summary>
        public bool IsSummerTime
        {
            get => Data[3].IsBitSet(0);
            set
            {
                if (value)
                    Data[3] = Data[3].SetBit(0);
                else
                    Data[3] = Data[3].ResetBit(0);
            }
        }

        /// <summary>
        /// Bit 1 of byte 3. The setter leaves the summer-time bit untouched.
        /// </summary>
        public bool IsActual
        {
            get => Data[3].IsBitSet(1);
            set
            {
                if (value)
                    Data[3] = Data[3].SetBit(1);
                else
                    Data[3] = Data[3].ResetBit(1);
            }
        }
        #endregion
    }
}
