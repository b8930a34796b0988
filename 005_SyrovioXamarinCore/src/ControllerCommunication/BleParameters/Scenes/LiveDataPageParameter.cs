/*
 * Decodes the controller's live data page into typed values. Each property reads a fixed offset of
 * Data: two-byte values go through BitConverter, while states and flags come from single bytes.
 */
using System;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Scenes
{
    public class LiveDataPageParameter : PcsParameter<byte[]>
    {
        public LiveDataPageParameter(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.LiveData,
                (byte)LiveDataPagePropertyIds.LiveData,
                PropertyType.Medium,
                nameof(LiveDataPageParameter),
                StopCondition.None,
                DefaultTimeoutInMilliS),
                parameterHandler,
                new byte[LiveDataMaxDataLength])
        {
        }

        /// <summary>
        /// These are byte offsets into Data. The entries at 0, 2, 4 and 8 are 16-bit values that
        /// use their offset and the next byte; the others are single bytes.
        /// </summary>
        public enum LiveDataPageParameterIndexes
        {
            ActualLightSensorValue = 0,
            ControllerErrors = 2,
            OperationTimerPower = 4,
            CalculatedRegulationValue = 8,
            LightRegulationStatus = 10,
            PirTestMode = 11,
            NumberOfLightSensors = 12,
            LiveDataFlags = 13
        }

        /// <summary>
        /// These are bit positions inside the flags byte at offset 13, not masks.
        /// </summary>
        public enum LiveDataFlags
        {
            TwPresent = 0,
            LightSensorIsNotPresent = 1,
            PresenceSensorIsPresent = 2
        }

        public int ActualLightSensorValue => BitConverter.ToInt16(Data, (int)LiveDataPageParameterIndexes.ActualLightSensorValue);

        /// <summary>
        /// Unlike the other 16-bit values, this one is read unsigned, so all 16 error bits come
        /// back as a non-negative int.
        /// </summary>
        public int ControllerErrors => BitConverter.ToUInt16(Data, (int)LiveDataPageParameterIndexes.ControllerErrors);

        public int OperationTimerPower => BitConverter.ToInt16(Data, (int)LiveDataPageParameterIndexes.OperationTimerPower);

        public int CalculatedRegulationValue => BitConverter.ToInt16(Data, (int)LiveDataPageParameterIndexes.CalculatedRegulationValue);

        /// <summary>
        /// The raw byte is cast straight to the enum, so an undefined value passes through
        /// unchanged.
        /// </summary>
        public LightRegulationState LightRegulationStatus => (LightRegulationState)Data[(int)LiveDataPageParameterIndexes.LightRegulationStatus];

        public byte NumberOfLightSensors => Data[(int)LiveDataPageParameterIndexes.NumberOfLightSensors];

        public PirTestModeState PirTestMode => (PirTestModeState)Data[(int)LiveDataPageParameterIndexes.PirTestMode];

        public TwPresent TwPresent =>
            BitUtils.IsBitSet(Data[(int)LiveDataPageParameterIndexes.LiveDataFlags], (byte)LiveDataFlags.TwPresent) ? TwPresent.Yes : TwPresent.Not;

        /// <summary>
        /// The sense is inverted: bit 1 set means there is no light sensor, so a cleared bit yields
        /// Yes.
        /// </summary>
        public LightSensorPresent LightSensorPresent =>
            !BitUtils.IsBitSet(Data[(int)LiveDataPageParameterIndexes.LiveDataFlags], (byte)LiveDataFlags.LightSensorIsNotPresent) ? LightSensorPresent.Yes : LightSensorPresent.Not;
    }
}
