/*
 * Defines configuration parameter 16 as a group-based byte parameter. It is built from the
 * caller's initial bytes, and PackageSize 4 is passed to GroupsPcsParameter.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    using global::Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

    public class SwitchOnModeGroups : GroupsPcsParameter<byte>
    {
        public SwitchOnModeGroups(IPcsParameterHandler parameterHandler, byte[] initValue)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameter, 16, PropertyType.Medium, "SwitchOnModeGroups", StopConditions.None, 8), parameterHandler,
                  initValue, PackageSize)
        {
        }

        public const int PackageSize = 4;

    }
}
