/*
 * Wraps the gear power-on level as a one-byte Short property of the configuration topic;
 * SetValue's byte case keeps a byte as a single-byte Data array, and reads and writes go through
 * the given handler.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    /// <summary>
    /// The DALI gear level of the controller's configuration parameter GearDaliPowerOnLevel.
    /// </summary>
    public class GearPowerOnLevel : PcsParameter<byte>
    {
        public GearPowerOnLevel(IPcsParameterHandler parameterHandler, byte initValue)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameter, (byte)ConfigurationParameterPropertyIds.GearDaliPowerOnLevel, PropertyType.Short, "GearPowerOnLevel", StopConditions.None, 8), parameterHandler, initValue)
        {
        }
    }
}
