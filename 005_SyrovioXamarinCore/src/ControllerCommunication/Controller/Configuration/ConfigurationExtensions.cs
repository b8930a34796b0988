/*
 * Fills a configuration with the preset values for one of six room profiles. Name and Description
 * both get the profile's enum name, and eleven other settings get values shared by every profile.
 * The switch then sets the remaining nine settings per profile, partly by the configuration's
 * current Type. For a valid profile all 22 settings are overwritten, so the result depends only on
 * the profile and Type, not on earlier values.
 */
using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration
{
    public static class ConfigurationExtensions
    {
        /// <summary>
        /// Type is only read, so callers must set it first. On a ConfigurationParametersProxy every
        /// assignment here lands in its parameter objects.
        /// </summary>
        public static void SetProfile(this Configuration configuration, ProfileType profileType)
        {
            // For example, ProfileType.Stairs gives the text "Stairs" for both Name and
            // Description.
            configuration.Name = profileType.ToString();
            configuration.Description = profileType.ToString();
            var controllerType = configuration.Type;
            configuration.StateAfterPowerFailure = BleParameters.Configuration.StatesAfterFailure.LastState;
            configuration.MaxLightLevel = 100;
            configuration.MinLightLevel = 1;
            configuration.SwitchOnMode = 0x01;
            configuration.SwitchOnLevel = 100;
            configuration.MinTwLevel = 2700;
            configuration.MaxTwLevel = 6500;
            configuration.TwDetectionMode = BleParameters.Configuration.TwDetectionModes.Automatic;
            configuration.LsAutomaticSwitchOff = true;
            configuration.LsAutomaticSwitchOn = false;
            configuration.MotionDetection = true;

            // Each case sets the same nine settings. Only PushButtonBehaviour and, for Corridors,
            // StandByTime depend on controllerType.
            switch (profileType)
            {
                // Switch controllers get Toggle in the first three profiles. Other controller
                // types get LightSceneRecallNormal here but On in OpenPlanOffice and MeetingRoom.
                case ProfileType.SingleOffice:
                    configuration.PushButtonBehaviour = controllerType == ControllerType.Switch
                        ? BleParameters.Configuration.PushButtonBehaviours.Toggle
                        : BleParameters.Configuration.PushButtonBehaviours.LightSceneRecallNormal;
                    configuration.DayLightRegulation = true;
                    configuration.RegulationValue = 80;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 900;
                    configuration.StandByLevel = 30;
                    configuration.StandByTime = 300;
                    configuration.StandByLevelState = false;
                    break;

                // Differs from SingleOffice in StandByTime 3600 instead of 300, StandByLevelState
                // true, and On as the non-Switch push-button behaviour.
                case ProfileType.OpenPlanOffice:
                    configuration.DayLightRegulation = true;
                    configuration.RegulationValue = 80;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 900;
                    configuration.StandByLevel = 30;
                    configuration.StandByTime = 3600;
                    configuration.StandByLevelState = true;
                    configuration.PushButtonBehaviour = controllerType == ControllerType.Switch
                        ? BleParameters.Configuration.PushButtonBehaviours.Toggle
                        : BleParameters.Configuration.PushButtonBehaviours.On;
                    break;

                // Same as SingleOffice except that MdAutomaticSwitchOn is false and the non-Switch
                // push-button behaviour is On.
                case ProfileType.MeetingRoom:
                    configuration.PushButtonBehaviour = controllerType == ControllerType.Switch
                        ? BleParameters.Configuration.PushButtonBehaviours.Toggle
                        : BleParameters.Configuration.PushButtonBehaviours.On;
                    configuration.DayLightRegulation = true;
                    configuration.RegulationValue = 80;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = false;
                    configuration.SwitchOffDelayTime = 900;
                    configuration.StandByLevel = 30;
                    configuration.StandByTime = 300;
                    configuration.StandByLevelState = false;
                    break;
                
                // From here on the push button is On for every controller type, daylight
                // regulation is off and RegulationValue is 100.
                case ProfileType.Toilet:
                    configuration.PushButtonBehaviour = BleParameters.Configuration.PushButtonBehaviours.On;
                    configuration.DayLightRegulation = false;
                    configuration.RegulationValue = 100;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 900;
                    configuration.StandByLevel = 30;
                    configuration.StandByTime = 300;
                    configuration.StandByLevelState = true;
                    break;

                // Corridors differs from Toilet in SwitchOffDelayTime 300, StandByLevel 10 and a
                // StandByTime that depends on the controller type.
                case ProfileType.Corridors:
                    configuration.PushButtonBehaviour = BleParameters.Configuration.PushButtonBehaviours.On;
                    configuration.DayLightRegulation = false;
                    configuration.RegulationValue = 100;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 300;
                    configuration.StandByLevel = 10;
                    // 65535 is ushort.MaxValue, the largest value the field can hold; Switch
                    // controllers get 300 instead.
                    configuration.StandByTime = controllerType == ControllerType.Switch ? (ushort) 300 : (ushort) 65535;
                    configuration.StandByLevelState = true;
                    break;

                // Matches Corridors except for StandByLevel 50 and a fixed StandByTime of 60 for
                // every controller type.
                case ProfileType.Stairs:
                    configuration.PushButtonBehaviour = BleParameters.Configuration.PushButtonBehaviours.On;
                    configuration.DayLightRegulation = false;
                    configuration.RegulationValue = 100;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 300;
                    configuration.StandByLevel = 50;
                    configuration.StandByTime = 60;
                    configuration.StandByLevelState = true;
                    break;

                // An undefined enum value throws only after Name, Description and the eleven
                // shared settings have been overwritten, so the instance is left partly changed.
                default:
                    throw new ArgumentOutOfRangeException(nameof(profileType), profileType, null);
            }
        }
    }
}
