/*
 * Defines configuration parameter 18 as a group-based byte parameter. The GroupsPcsParameter base
 * receives the caller's initial bytes and PackageSize.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    public class StandbyLevelGroups : GroupsPcsParameter<byte>
    {
        public StandbyLevelGroups(IPcsParameterHandler parameterHandler, byte[] initValue)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameter, 18, PropertyType.Medium, "StandbyLevelGroups", StopConditions.None, 8), parameterHandler,
                  initValue, PackageSize)
        {
        }

        /// <summary>
        /// The size handed to the base constructor above.
        /// </summary>
        public const int PackageSize = 4;
    }
}
