/*
 * Holds one daylight-regulation on/off flag per light group on the extended configuration topic;
 * with a null initValue the base starts it with PackageSize (four) false entries.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    public class DayLightRegulationGroups : GroupsPcsParameter<bool>
    {
        public DayLightRegulationGroups(IPcsParameterHandler parameterHandler, bool[] initValue)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameterExtended, (byte)ConfigurationParameterPropertyIdExtendedPropertyIds.DayLightRegulationGroups, PropertyType.Medium, "DayLightRegulationGroups", StopConditions.None, 8), parameterHandler,
                  initValue, PackageSize)
        {
        }

        /// <summary>
        /// Group count, used as the array length when no initial values are given.
        /// </summary>
        public const int PackageSize = 4;
    }
}
