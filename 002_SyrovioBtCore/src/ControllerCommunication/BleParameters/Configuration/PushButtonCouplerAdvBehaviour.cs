/*
 * Reads and writes one push-button coupler's configuration on controllers with the advanced
 * property, reusing PushButtonCouplerBehaviour's conversions between raw bytes and channel
 * settings. A read first writes the device id into Data; a write replaces Data with the encoded
 * configuration and sends it.
 */
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Devices;
using Syrovio.Bt.Core.Models.InputDevice;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    /// <summary>
    /// The push-button coupler configuration of controllers with the advanced input-device configuration
    /// (property PushButtonCouplerAdvBehaviour), in the channel layout of <see cref="PushButtonCouplerBehaviour"/>.
    /// </summary>
    public class PushButtonCouplerAdvBehaviour : PcsParameter<byte[]>
    {
        public const int PackageSize = PushButtonCouplerBehaviour.PackageSize;

        /// <summary>
        /// Used only for its byte conversions; it is not read or sent itself here.
        /// </summary>
        private readonly PushButtonCouplerBehaviour _layout;

        public PushButtonCouplerAdvBehaviour(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameter, (byte)ConfigurationParameterPropertyIds.PushButtonCouplerAdvBehaviour, PropertyType.Medium, nameof(PushButtonCouplerAdvBehaviour), StopConditions.None, 8),
                  parameterHandler, new byte[PackageSize])
        {
            _layout = new PushButtonCouplerBehaviour(parameterHandler);
        }

        public async Task<(bool IsOk, InpDevPbcConfiguration PbcConfiguration)> GetParametersAsync(byte deviceId, bool forceLoad = false)
        {
            // The id goes into the shared Data, so overlapping reads for different couplers on one
            // instance would clash.
            Data = InpDevConfigurationParamers.InitToDeviceId(Data, 0, deviceId);
            var (isOk, pbcConfigRaw) = await GetAsync(forceLoad);
            // The conversion runs even on a failed read, so check IsOk before using the channels.
            return (isOk, _layout.ConvToPbcConfiguration(pbcConfigRaw));
        }

        public async Task<bool> SetParametersAsync(InpDevPbcConfiguration pbcConfiguration)
        {
            Data = _layout.ConvToConfigurationByte(pbcConfiguration);
            return await SetAsync(Data);
        }
    }
}
