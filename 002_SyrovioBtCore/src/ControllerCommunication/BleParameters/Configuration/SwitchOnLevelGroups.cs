/*
 * Defines configuration parameter 17 as a group-based byte parameter. It is built from the
 * caller's initial bytes, and PackageSize 4 is passed to GroupsPcsParameter.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    using global::Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

    public class SwitchOnLevelGroups : GroupsPcsParameter<byte>
    {
        public SwitchOnLevelGroups(IPcsParameterHandler parameterHandler, byte[] initValue)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameter, 17, PropertyType.Medium, "SwitchOnLevelGroups", StopConditions.None, 8), parameterHandler,
                  initValue, PackageSize)
        {
        }

        public const int PackageSize = 4;

    }
}
