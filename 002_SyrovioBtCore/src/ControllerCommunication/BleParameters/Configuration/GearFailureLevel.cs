/*
 * Wraps the gear failure level as a one-byte Short property of the configuration topic; SetValue's
 * byte case keeps a byte as a single-byte Data array, and reads and writes go through the given
 * handler.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    /// <summary>
    /// The DALI gear level of the controller's configuration parameter GearDaliFailureLevel.
    /// </summary>
    public class GearFailureLevel : PcsParameter<byte>
    {
        public GearFailureLevel(IPcsParameterHandler parameterHandler, byte initValue)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameter, (byte)ConfigurationParameterPropertyIds.GearDaliFailureLevel, PropertyType.Short, "GearFailureLevel", StopConditions.None, 8), parameterHandler, initValue)
        {
        }
    }
}
