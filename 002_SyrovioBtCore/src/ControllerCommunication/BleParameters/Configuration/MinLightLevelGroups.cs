/*
 * Holds the minimum light level of each light group, one byte per group, on the configuration
 * topic; a null initValue starts with four zero bytes.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    public class MinLightLevelGroups : GroupsPcsParameter<byte>
    {
        public MinLightLevelGroups(IPcsParameterHandler parameterHandler, byte[] initValue)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameter, (byte)ConfigurationParameterPropertyIds.MinLightLevelGroups, PropertyType.Medium, "MinLightLevelGroups", StopConditions.None, 8), parameterHandler,
                  initValue, PackageSize)
        {
        }

        /// <summary>
        /// Group count, also the default array length.
        /// </summary>
        public const int PackageSize = 4;
    }
}
