/*
 * Simulates the HCL curves and timers of the controller. A 4-byte summary lives in the topic
 * store, and each curve package, timer and curve group lives in the controller's CurvesTimersData
 * dictionary, keyed into three separate ranges. Writes store the package and keep the summary bits
 * in step; the delete command clears both for each id chosen in its mask. Reads take the id to
 * fetch from byte 0 of the incoming buffer and replace the buffer with the stored package or a
 * zero default.
 */
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.ConfigurationServiceTopics
{
    /// <summary>
    /// Curves/timers topic of the simulated controller (HCL). The summary (short) holds per curve the valid bit
    /// (bit id) and the advanced view bit (bit id + 4) in byte 0 and the enabled bit in byte 1, and per timer the
    /// valid bit (bit id) and the enabled bit (bit id + 4) in byte 2. Curves (medium) come in packages: header byte
    /// bit 0 enabled, bit 1 curve id, bit 2 view, bits 3-5 package number. Timers (medium) carry their id in
    /// bits 0-1 and the enabled bit in bit 2 of byte 0. Reads answer the stored package of the id asked for; a timer
    /// never written reads as zeros.
    /// </summary>
    public static class CurvesTimersMock
    {
        private static TopicIds _topicId = TopicIds.CurvesTimers;

        private const int CurvesIndex = 0;
        private const int CurvesEnabledIndex = 1;
        private const int TimersIndex = 2;
        private const int CurvesCount = 2;
        private const int TimersCount = 4;
        /// <summary>
        /// Key ranges are curve packages 0..15 (curve id × 8 + package number), timers
        /// 0x100..0x103, and curve groups 0x200 plus the curve id, so one dictionary holds all
        /// three without clashes.
        /// </summary>
        private const int TimerKey = 0x100;
        private const int CurveGroupKey = 0x200;

        public static void Init(ControllerDataMock ctrlData)
        {
            // no curve and no timer yet
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)CurvesTimersPropertyIds.CurveTimerSummary, new byte[4]);
        }

        public static bool IsSimulated(byte propertyId, PropertyType propertyType)
        {
            // Ids up to CurveEnableGroup count as simulated, but ReadProperty and WriteProperty do
            // not consult this test.
            return propertyId <= (byte)CurvesTimersPropertyIds.CurveEnableGroup;
        }

        public static bool ReadProperty(ConfigurationCharacteristicMock charMock, byte propertyId, ref byte[] dataValue)
        {
            var data = charMock.ControllerData.CurvesTimersData;
            switch ((CurvesTimersPropertyIds)propertyId)
            {
                case CurvesTimersPropertyIds.CurveTimerSummary:
                    dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, propertyId);
                    return true;

                case CurvesTimersPropertyIds.CurveConfigurator:
                    // On a miss, TryGetValue sets dataValue to null and the read returns false.
                    // Header 0x1B (curve 1, package 3) looks up key 11.
                    return data.TryGetValue(CurveKey(dataValue[0]), out dataValue);

                case CurvesTimersPropertyIds.TimerConfigurator:
                    // A timer never written reads as a zero package of
                    // TimerConfigurator.PackageSize bytes, and the read still succeeds.
                    if (!data.TryGetValue(TimerKey + TimerId(dataValue[0]), out dataValue))
                    {
                        dataValue = new byte[TimerConfigurator.PackageSize];
                    }
                    return true;

                case CurvesTimersPropertyIds.CurveEnableGroup:
                    // The curve id is saved before dataValue is overwritten, so the default can
                    // echo it as {curveId, 0, 0, 0}.
                    var curveId = dataValue[0];
                    if (!data.TryGetValue(CurveGroupKey + curveId, out dataValue))
                    {
                        dataValue = new byte[] { curveId, 0, 0, 0 };
                    }
                    return true;
            }

            return false;
        }

        public static bool WriteProperty(ConfigurationCharacteristicMock charMock, byte propertyId, byte[] dataValue)
        {
            var data = charMock.ControllerData.CurvesTimersData;
            // The summary array is edited in place below and not stored back, so writes rely on it
            // being the array held by the store.
            var summary = charMock.GetDataForTopicIdAndPropertyId(_topicId, (byte)CurvesTimersPropertyIds.CurveTimerSummary);
            switch ((CurvesTimersPropertyIds)propertyId)
            {
                case CurvesTimersPropertyIds.CurveConfigurator:
                {
                    var header = dataValue[0];
                    var curveId = CurveId(header);
                    data[CurveKey(header)] = dataValue;
                    // Marks the curve valid, copies header bit 2 into bit id + 4 and header bit 0
                    // into byte 1. Header 0x1B sets bit 1 and clears bit 5 of byte 0, and sets bit
                    // 1 of byte 1.
                    summary[CurvesIndex] = SetBit(SetBit(summary[CurvesIndex], curveId, true), curveId + 4, header.IsBitSet(2));
                    summary[CurvesEnabledIndex] = SetBit(summary[CurvesEnabledIndex], curveId, header.IsBitSet(0));
                    return true;
                }

                case CurvesTimersPropertyIds.TimerConfigurator:
                {
                    var timerId = TimerId(dataValue[0]);
                    data[TimerKey + timerId] = dataValue;
                    // Timer id t sets bit t and copies control-byte bit 2 into bit t + 4 of byte
                    // 2: control byte 0x06 (timer 2, enabled) sets bits 2 and 6.
                    summary[TimersIndex] = SetBit(SetBit(summary[TimersIndex], timerId, true), timerId + 4, dataValue[0].IsBitSet(2));
                    return true;
                }

                case CurvesTimersPropertyIds.CurveTimerDelete:
                {
                    // Mask bits 0-1 select curves and bits 4-7 select timers, so 0x21 deletes
                    // curve 0 and timer 1.
                    var mask = dataValue[0];
                    for (var curveId = 0; curveId < CurvesCount; curveId++)
                    {
                        if (mask.IsBitSet((byte)curveId))
                        {
                            // Keys below TimerKey are curve packages and key >> 3 recovers their
                            // curve id, so curve 1 drops keys 8..15. The ToList copy lets entries
                            // be removed while iterating.
                            foreach (var key in data.Keys.Where(k => k < TimerKey && (k >> 3) == curveId).ToList())
                            {
                                data.Remove(key);
                            }

                            data.Remove(CurveGroupKey + curveId);
                            summary[CurvesIndex] = SetBit(SetBit(summary[CurvesIndex], curveId, false), curveId + 4, false);
                            summary[CurvesEnabledIndex] = SetBit(summary[CurvesEnabledIndex], curveId, false);
                        }
                    }

                    for (var timerId = 0; timerId < TimersCount; timerId++)
                    {
                        if (mask.IsBitSet((byte)(timerId + 4)))
                        {
                            data.Remove(TimerKey + timerId);
                            summary[TimersIndex] = SetBit(SetBit(summary[TimersIndex], timerId, false), timerId + 4, false);
                        }
                    }

                    return true;
                }

                case CurvesTimersPropertyIds.CurveEnableGroup:
                {
                    var curveId = dataValue[0];
                    data[CurveGroupKey + curveId] = dataValue;
                    // Only a payload byte 2 equal to 1 counts as enabled; any other value clears
                    // the curve's enabled bit. The whole payload is stored for later reads.
                    summary[CurvesEnabledIndex] = SetBit(summary[CurvesEnabledIndex], curveId, dataValue[2] == 1);
                    return true;
                }

                case CurvesTimersPropertyIds.HclCurveFastPlay:
                    // the fast play only shows the curve on the light; the simulated light stays as it is
                    return true;
            }

            // Ids not handled above, including the summary, return false.
            return false;
        }

        private static int CurveId(byte header) => (header >> 1) & 0x01;

        /// <summary>
        /// The package number from header bits 3-5 fills the low 3 bits and the curve id sits above
        /// them; header 0x1B gives (1 &lt;&lt; 3) | 3 = 11.
        /// </summary>
        private static int CurveKey(byte header) => (CurveId(header) << 3) | ((header >> 3) & 0x07);

        private static int TimerId(byte controlByte) => controlByte & 0x03;

        /// <summary>
        /// Sets or clears one bit: SetBit(0x21, 5, false) gives 0x01.
        /// </summary>
        private static byte SetBit(byte value, int bit, bool isSet)
        {
            return (byte)(isSet ? value | (1 << bit) : value & ~(1 << bit));
        }
    }
}
