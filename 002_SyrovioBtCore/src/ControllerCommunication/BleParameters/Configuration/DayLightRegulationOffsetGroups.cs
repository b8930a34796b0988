/*
 * Holds one daylight-regulation offset byte per light group, on the plain configuration topic
 * rather than the extended one used for the on/off flags.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    public class DayLightRegulationOffsetGroups : GroupsPcsParameter<byte>
    {
        public DayLightRegulationOffsetGroups(IPcsParameterHandler parameterHandler, byte[] initValue)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameter, (byte)ConfigurationParameterPropertyIds.DayLightRegulationOffsetGroups, PropertyType.Medium, "DayLightRegulationOffsetGroups", StopConditions.None, 8), parameterHandler,
                  initValue, PackageSize)
        {
        }

        /// <summary>
        /// Group count; a null initValue becomes four zero bytes.
        /// </summary>
        public const int PackageSize = 4;
    }
}
