/*
 * Reads the behaviour bytes of one light sensor at a time; the device id is written into Data
 * before each read, so the request carries which sensor is meant.
 */
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Devices;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    /// <summary>
    /// The behaviour bytes of the light sensors connected to the controller (property LightSensorsBehaviour), read per device id.
    /// </summary>
    public class LightSensorBehaviour : PcsParameter<byte[]>
    {
        /// <summary>
        /// Length of the Data buffer the constructor allocates.
        /// </summary>
        public const int PackageSize = 17;

        public LightSensorBehaviour(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameter, (byte)ConfigurationParameterPropertyIds.LightSensorsBehaviour, PropertyType.Medium, nameof(LightSensorBehaviour), StopConditions.None, 8),
                  parameterHandler, new byte[PackageSize])
        {
        }

        public async Task<(bool success, byte[] parameters)> GetParametersAsync(byte deviceId, bool forceLoad = false)
        {
            // Data is shared by every call on this instance, so reads for different devices must
            // not overlap.
            Data = InpDevConfigurationParamers.InitToDeviceId(Data, 0, deviceId);
            return await GetAsync(forceLoad);
        }
    }
}
