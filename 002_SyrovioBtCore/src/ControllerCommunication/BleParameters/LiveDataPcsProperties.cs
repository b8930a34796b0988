/*
 * Collects live-data property ids as byte constants, most taken from LiveDataPropertyIds, so they
 * can be used where a constant is required, such as case labels.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    /// <summary>
    /// Property ids of the live-data topic that a parameter change is told by.
    /// </summary>
    public static class LiveDataPcsProperties
    {
        public const byte ErrorCode = (byte)LiveDataPropertyIds.ControllerErrors;
        public const byte DayLightRegulationStatus = (byte)LiveDataPropertyIds.LightRegulationStatus;
        public const byte NofLightSensors = (byte)LiveDataPropertyIds.NumberOfLightSensors;
        public const byte TwPresent = (byte)LiveDataPropertyIds.TwPresent;
        public const byte LightSensorPresent = (byte)LiveDataPropertyIds.LightSensorPresent;
        /// <summary>
        /// These four ids are plain literals with no LiveDataPropertyIds member behind them.
        /// </summary>
        public const byte Arlx1 = 14;
        public const byte Arlx2 = 15;
        public const byte Arlx3 = 16;
        public const byte ControllerStatusUpdate = 17;
    }
}
