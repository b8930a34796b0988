/*
 * Holds the per-type input-device behaviour parameters, which share one parameter handler, and
 * routes get and set requests to the right one by channel type. Motion detector and light sensor
 * requests exchange raw behaviour bytes. Push-button coupler requests go to the advanced or the
 * basic coupler parameter, chosen by a controller feature flag from the app configuration service,
 * and integrated push-button requests go straight to their own parameter. Unsupported channel
 * types fail without a request.
 */
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.InputDevice;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Devices
{
    public class InputDeviceBehaviours
    {
        /// <summary>
        /// Resolved once in the constructor through ServiceUtils and queried by
        /// IsSupportedAdvancedPbcConfiguration on every access.
        /// </summary>
        private readonly IAppConfigurationService _appConfigurationService;

        public global::Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration.PushButtonCouplerBehaviour PushButtonCoupler { get; set; }
        public global::Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration.PushButtonCouplerAdvBehaviour PushButtonCouplerAdv { get; set; }
        public MotionDetectorBehaviour MotionDetector { get; set; }
        public LightSensorBehaviour LightSensor { get; set; }	        
        public IntegratedPushButtonBehaviour IntegratedPushButton { get; set; }        

        /// <summary>
        /// Evaluated on each call, so a get and a later set use the same coupler parameter only
        /// while the feature flag stays unchanged between them.
        /// </summary>
        public bool IsSupportedAdvancedPbcConfiguration => _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.InpDevAdvancedConfigurationPbc);


        /// <summary>
        /// All behaviour parameters are created up front and share the given handler.
        /// </summary>
        public InputDeviceBehaviours(IPcsParameterHandler parameterHandler)
        {
            _appConfigurationService = ServiceUtils.GetService<IAppConfigurationService>();

            PushButtonCoupler = new global::Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration.PushButtonCouplerBehaviour(parameterHandler);
            PushButtonCouplerAdv = new global::Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration.PushButtonCouplerAdvBehaviour(parameterHandler);
            MotionDetector = new MotionDetectorBehaviour(parameterHandler);
            LightSensor = new LightSensorBehaviour(parameterHandler);
            IntegratedPushButton = new IntegratedPushButtonBehaviour(parameterHandler);		    
        }

        /// <summary>
        /// Only MotionDetector and LightSensor are routed; any other type returns false with an
        /// empty array and makes no request. The method is virtual, so a subclass can replace the
        /// routing.
        /// </summary>
        public virtual async Task<(bool success, byte[] parameters)> GetParametersAsync(InputChannelType inpDevType, byte deviceId, bool forceLoad = false)
        {
            var success = false;
            byte[] behaviourByte;

            switch (inpDevType)
            {
                case InputChannelType.MotionDetector:
                    (success, behaviourByte) = await MotionDetector.GetParametersAsync(deviceId, forceLoad);
                    break;
                case InputChannelType.LightSensor:
                    (success, behaviourByte) = await LightSensor.GetParametersAsync(deviceId, forceLoad);
                    break;
                default:
                    return (false, new byte[0]);
            }

            return (success, behaviourByte);
        }

        /// <summary>
        /// Other channel types return false without sending anything; the bytes are passed on
        /// exactly as given.
        /// </summary>
        public virtual async Task<bool> SetParametersAsync(InputChannelType inpDevType, byte[] behaviourByte)
        {
            switch (inpDevType)
            {
                case InputChannelType.MotionDetector:
                    return await MotionDetector.SetAsync(behaviourByte);
                case InputChannelType.LightSensor:
                    return await LightSensor.SetAsync(behaviourByte);
                default:
                    return false;
            }
        }

        public async Task<(bool success, InpDevPbcConfiguration pbcConfiguration)> GetPbcConfigurationAsync(byte devId, bool forceLoad = false)
        {
            var success = false;
            var pbcConfiguration = new InpDevPbcConfiguration();

            // The advanced parameter is used when the controller reports the advanced push-button
            // coupler feature, and the basic one otherwise. The initial empty configuration is
            // replaced by whichever result comes back.
            if (IsSupportedAdvancedPbcConfiguration)
            {
                (success, pbcConfiguration) = await PushButtonCouplerAdv.GetParametersAsync(devId, true);
            }
            else
            {
                (success, pbcConfiguration) = await PushButtonCoupler.GetParametersAsync(devId, true);
            }

            return (success, pbcConfiguration);
        }

        public async Task<bool> SetPbcConfigurationAsync(InpDevPbcConfiguration pbcConfiguration)
        {
            var success = false;

            // Uses the same feature check as GetPbcConfigurationAsync, so a configuration is
            // written through the same parameter it was read from while the flag is unchanged.
            if (IsSupportedAdvancedPbcConfiguration)
            {
                success = await PushButtonCouplerAdv.SetParametersAsync(pbcConfiguration);
            }
            else
            {
                success = await PushButtonCoupler.SetParametersAsync(pbcConfiguration);
            }            
            
            return success;
        }

        #region Integrated PB settings

        public async Task<(bool success, InpDevIpbConfiguration ipbConfiguration)> GetIntegratedPbConfigurationAsync(bool forceLoad = false)
        {
            var success = false;
            // This placeholder is overwritten by the tuple assignment that follows.
            var ipbConfiguration = new InpDevIpbConfiguration();

            (success, ipbConfiguration) = await IntegratedPushButton.GetParametersAsync(forceLoad);

            return (success, ipbConfiguration);
        }

        public async Task<bool> SetIntegratedPbConfigurationAsync(InpDevIpbConfiguration ipbConfiguration)
        {
            var success = await IntegratedPushButton.SetParametersAsync(ipbConfiguration);   
            return success;
        }

        #endregion
	}
}
