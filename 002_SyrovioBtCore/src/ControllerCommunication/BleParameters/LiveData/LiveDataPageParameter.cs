/*
 * Reads the controller's 17-byte live-data page (LiveData topic, property 14) and turns fixed byte
 * offsets into typed, read-only values. Multi-byte numbers are read with BitConverter in the
 * platform's byte order. Single bytes are cast straight to enums. The flag byte at offset 13 is
 * split into separate presence and state values, tested bit by bit with BitUtils.IsBitSet. No
 * property writes Data, so each value reflects whatever the base class last stored there.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.LiveData
{
    /// <summary>
    /// This is a Medium parameter.
    /// </summary>
    public class LiveDataPageParameter : PcsParameter<byte[]>
    {
        /// <summary>
        /// Each member is a bit number inside the flag byte at offset 13, not a byte offset.
        /// </summary>
        public enum LiveDataFlags
        {
            TwPresent = 0,
            LightSensorIsNotPresent = 1,
            PresenceSensorIsPresent = 2, // VSHA-133, V1.0 ignores sensors passed status if false, V2.0 will not
            GroupingState = 3,
            AddressingState = 4
        }

        /// <summary>
        /// Values are byte offsets into Data. The trailing numbers give each field's width in bits:
        /// ControllerErrors spans bytes 2–3, and OperationTimerPower spans bytes 4–7.
        /// </summary>
        public enum LiveDataPageParameterIndexes
        {
            ActualLightSensorValue = 0,// 16
            ControllerErrors = 2, //16
            OperationTimerPower = 4, // 24
            CalculatedRegulationValue = 8, // 16
            LightRegulationStatus = 10,//08
            PirTestMode = 11,//08
            NumberOfLightSensors = 12,//08
            LiveDataFlags = 13, //08 on device V2.0 (see LiveDataFlags)
            HclForegroundStatePerGroup = 14,
            TimerForegroundStatePerGroup = 15,
            ControllerCommunicationState = 16
        }

        /// <summary>
        /// The 17-byte buffer covers offsets 0 through 16, the last offset listed in the index
        /// enum.
        /// </summary>
        public LiveDataPageParameter(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.LiveData,
                    14,
                    PropertyType.Medium,
                    nameof(LiveDataPageParameter)), parameterHandler, new byte[17])
        {
            //Nothing else to add
        }

        /// <summary>
        /// Bytes 0–1 are read as a signed 16-bit value and widened to int. Raw values above 0x7FFF
        /// come out negative.
        /// </summary>
        public int ActualLightSensorValue
        {
            get => BitConverter.ToInt16(Data, (int)LiveDataPageParameterIndexes.ActualLightSensorValue);
        }

        public int ControllerErrors
        {
            get => BitConverter.ToInt16(Data, (int)LiveDataPageParameterIndexes.ControllerErrors);
        }

        public int OperationTimerPower
        {
            // Reads four bytes at offsets 4–7. On a little-endian platform, bytes 10 00 00 00 give
            // 16.
            get => BitConverter.ToInt32(Data, (int)LiveDataPageParameterIndexes.OperationTimerPower);
        }

        public int CalculatedRegulationValue
        {
            get => BitConverter.ToInt16(Data, (int)LiveDataPageParameterIndexes.CalculatedRegulationValue);
        }

        public LightRegulationState LightRegulationStatus
        {
            // Any byte value is accepted. Values with no matching LightRegulationState member come
            // through as unnamed enum values rather than throwing.
            get => (LightRegulationState)Data[(int)LiveDataPageParameterIndexes.LightRegulationStatus];
        }

        public PirTestModeState PirTestMode
        {
            get => (PirTestModeState)this.Data[(int)LiveDataPageParameterIndexes.PirTestMode];
        }

        public byte NumberOfLightSensors
        {
            get => Data[(int)LiveDataPageParameterIndexes.NumberOfLightSensors];
        }

        public TwPresent TwPresent
        {
            get
            {
                // A set bit 0 means a TW device is present. A clear bit maps to TwPresent.Not.
                return !BitUtils.IsBitSet(
                    Data[(int)LiveDataPageParameterIndexes.LiveDataFlags],
                    (byte)LiveDataFlags.TwPresent)
                    ? TwPresent.Not
                    : TwPresent.Yes;
            }
        }

        public LightSensorPresent LightSensorPresent
        {
            get
            {
                // This bit has the inverted sense: a set bit 1 means no light sensor, so a clear
                // bit reports LightSensorPresent.Yes.
                return !BitUtils.IsBitSet(
                    Data[(int)LiveDataPageParameterIndexes.LiveDataFlags],
                    (byte)LiveDataFlags.LightSensorIsNotPresent)
                    ? LightSensorPresent.Yes
                    : LightSensorPresent.Not;
            }
        }

        public DateTime RtcTime
        {
            get
            {
                // Hours, minutes and seconds are taken from bytes 14, 15 and 16 and added to
                // midnight of the current local date. For example, 8, 30, 5 gives 08:30:05 today.
                // An hour value above 23 rolls into the next day.
                DateTime rtcTime = DateTime.Today;
                rtcTime = rtcTime.AddHours(Data[(int)LiveDataPageParameterIndexes.LiveDataFlags + 1]);
                rtcTime = rtcTime.AddMinutes(Data[(int)LiveDataPageParameterIndexes.LiveDataFlags + 2]);
                return rtcTime.AddSeconds(Data[(int)LiveDataPageParameterIndexes.LiveDataFlags + 3]);
            }
        }

        public GroupingState GroupingState
        {
            get
            {
                // Bit 3 of the flag byte: set means grouping is enabled.
                return !BitUtils.IsBitSet(
                    Data[(int)LiveDataPageParameterIndexes.LiveDataFlags],
                    (byte)LiveDataFlags.GroupingState)
                    ? GroupingState.Disabled
                    : GroupingState.Enabled;
            }
        }

        public AddressingState AddressingState
        {
            get
            {
                // Bit 4 of the flag byte: set means addressing is running.
                return !BitUtils.IsBitSet(
                    Data[(int)LiveDataPageParameterIndexes.LiveDataFlags],
                    (byte)LiveDataFlags.AddressingState)
                    ? AddressingState.NotRunning
                    : AddressingState.Running;
            }
        }

        public byte HclForegroundStatePerGroup
        {
            // Returns the raw byte at offset 14 without decoding it into per-group states.
            get => Data[(int)LiveDataPageParameterIndexes.HclForegroundStatePerGroup];
        }

        public byte TimerForegroundStatePerGroup
        {
            get => Data[(int)LiveDataPageParameterIndexes.TimerForegroundStatePerGroup];
        }

        public byte ControllerComunicationState
        {
            get => Data[(int)LiveDataPageParameterIndexes.ControllerCommunicationState];
        }
    }
}
