/*
 * Reads and writes the integrated push-button configuration by reusing the coupler's byte layout.
 * A private PushButtonCouplerBehaviour converts between raw bytes and a four-channel coupler
 * configuration, whose Id and channels A to D are copied to or from the integrated type. Data
 * holds the bytes last read or sent.
 */
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Models.InputDevice;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    /// <summary>
    /// The configuration of the controller's integrated push buttons (property IntegratedPushButtonsBehaviour),
    /// in the channel layout of <see cref="PushButtonCouplerBehaviour"/>.
    /// </summary>
    public class IntegratedPushButtonBehaviour : PcsParameter<byte[]>
    {
        public const int PackageSize = PushButtonCouplerBehaviour.PackageSize;

        /// <summary>
        /// Used only for its byte conversions here; this parameter itself is what goes to the
        /// handler.
        /// </summary>
        private readonly PushButtonCouplerBehaviour _layout;

        public IntegratedPushButtonBehaviour(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameter, (byte)ConfigurationParameterPropertyIds.IntegratedPushButtonsBehaviour, PropertyType.Medium, nameof(IntegratedPushButtonBehaviour), StopConditions.None, 8),
                  parameterHandler, new byte[PackageSize])
        {
            _layout = new PushButtonCouplerBehaviour(parameterHandler);
        }

        public async Task<(bool IsOk, InpDevIpbConfiguration IpbConfiguration)> GetParametersAsync(bool forceLoad = false)
        {
            var (isOk, raw) = await GetAsync(forceLoad);
            // The bytes are converted even when the read failed, so callers must check IsOk before
            // trusting the channels.
            var channels = _layout.ConvToPbcConfiguration(raw);
            var configuration = new InpDevIpbConfiguration(channels.Id)
            {
                ChannelA = channels.ChannelA,
                ChannelB = channels.ChannelB,
                ChannelC = channels.ChannelC,
                ChannelD = channels.ChannelD,
            };
            return (isOk, configuration);
        }

        public async Task<bool> SetParametersAsync(InpDevIpbConfiguration ipbConfiguration)
        {
            var channels = new InpDevPbcConfiguration(ipbConfiguration.Id)
            {
                ChannelA = ipbConfiguration.ChannelA,
                ChannelB = ipbConfiguration.ChannelB,
                ChannelC = ipbConfiguration.ChannelC,
                ChannelD = ipbConfiguration.ChannelD,
            };
            // Data is replaced before sending, so Data afterwards holds exactly what was sent.
            Data = _layout.ConvToConfigurationByte(channels);
            return await SetAsync(Data);
        }
    }
}
