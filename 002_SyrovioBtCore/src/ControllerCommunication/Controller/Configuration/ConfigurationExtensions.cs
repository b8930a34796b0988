/*
 * Fills a Configuration with fixed defaults for a chosen room profile, and after a profile import
 * makes its two push-button fields agree. SetProfile first writes values shared by every profile,
 * then overrides some of them per profile in a switch, then calls SetProfile_GroupingParams, which
 * does the same for four groups of parameters. Feature checks go through a service that is looked
 * up again on every access of the AppConfigurationService property. The HCL curve and push-button
 * defaults therefore depend on what that service reports at call time. ProfileImportSanityCheck
 * runs on its own and picks which push-button field to derive from the other by firmware feature
 * support.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.HCL;
using Syrovio.Bt.Core.Utils;
using static Syrovio.Bt.Core.Utils.Constants;
using Syrovio.Bt.Core.Utils.MultiPushButton;
using ControllerFeaturesType = Syrovio.Bt.Core.Models.Enums.ControllerFeaturesType;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration
{
    /// <summary>
    /// Declares extensions for Configuration class
    /// </summary>
    public static class ConfigurationExtensions
    {
        /// <summary>
        /// Sets the profile.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="profileType">Type of the profile.</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static void SetProfile(this Configuration configuration, ProfileType profileType, Version fwVersion)
        {
            // Read once before anything is written; it picks the Corridors standby time and is
            // passed on to the push-button lookup.
            var controllerType = configuration.Type;

            // Name and Description both take the enum member name, so ProfileType.Stairs gives
            // "Stairs".
            configuration.Name = profileType.ToString();
            configuration.Description = profileType.ToString();
            // The curve content depends only on whether the HCL feature is reported as supported,
            // not on the profile; see GetHclCurveDefault.
            configuration.HclCurve1 = GetHclCurveDefault(profileType);

            // Values from here through the swarm block are shared defaults. Some of them, such as
            // SwitchOnMode, are overwritten by the profile switch below, so that switch must stay
            // after them.
            configuration.StateAfterPowerFailure = StatesAfterFailure.LastState;
            configuration.MaxLightLevel = 100;
            configuration.MinLightLevel = 1;
            configuration.SwitchOnMode = 1;
            configuration.SwitchOnLevel = 100;
            configuration.MinTwLevel = 2700;
            configuration.MaxTwLevel = 6500;
            configuration.TwDetectionMode = TwDetectionModes.Automatic;
            configuration.LsAutomaticSwitchOff = true;
            configuration.LsAutomaticSwitchOn = false;
            configuration.MotionDetection = true;
            configuration.MdInhibitTime = 30;

            // The function set is picked by profile and by feature support, then passed through
            // IpbUtils.LoadIpbFunctionSet to produce the stored value.
            configuration.IntegratedPushButtonBehaviour = IpbUtils.LoadIpbFunctionSet(GetIntegratedPushButtonBehaviour(controllerType, profileType, fwVersion));
            
            configuration.DaliParamSystemFailureLevel = 254;
            configuration.DaliParamPowerOnLevel = 0;
            
            configuration.SwarmEnable = false;
            configuration.SwarmArea = 1;
            configuration.SwarmRoom = 1;
            configuration.SwarmZone = 1;
            // Every bit of the 32-bit field is set.
            configuration.SwarmTriggerZones = uint.MaxValue;
            configuration.SwarmMdCmd = SwarmCommands.TxRx;
            configuration.SwarmCentralOnCmd = SwarmCommands.Disable;
            configuration.SwarmCentralOffCmd = SwarmCommands.Disable;
            configuration.SwarmRepeatMessage = true;
            configuration.SwarmRtcSync = true;
            
            // Per-profile overrides. A ProfileType value without a case reaches default and throws
            // after the shared defaults above have already been written, so the configuration is
            // left partly updated.
            switch (profileType)
            {
                case ProfileType.SingleOffice:
                    configuration.DayLightRegulation = true;
                    configuration.RegulationValue = 80;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 900;
                    configuration.StandByLevel = 30;
                    configuration.StandByTime = 300;
                    configuration.StandByLevelState = false;
                    // Only SingleOffice changes SwitchOnMode from the shared value 1 to 0; its
                    // four group modes are also set to 0 in SetProfile_GroupingParams.
                    configuration.SwitchOnMode = 0;
                    break;
                case ProfileType.OpenPlanOffice:
                    configuration.DayLightRegulation = true;
                    configuration.RegulationValue = 80;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 900;
                    configuration.StandByLevel = 30;
                    // OpenPlanOffice differs from SingleOffice in three ways: a standby time of
                    // 3600 instead of 300, StandByLevelState true, and SwitchOnMode left at 1.
                    configuration.StandByTime = 3600;
                    configuration.StandByLevelState = true;
                    break;
                case ProfileType.MeetingRoom:
                    configuration.DayLightRegulation = true;
                    configuration.RegulationValue = 80;
                    configuration.Tolerance = 10;
                    // MeetingRoom matches SingleOffice except that motion detection does not
                    // switch on automatically and SwitchOnMode stays 1.
                    configuration.MdAutomaticSwitchOn = false;
                    configuration.SwitchOffDelayTime = 900;
                    configuration.StandByLevel = 30;
                    configuration.StandByTime = 300;
                    configuration.StandByLevelState = false;
                    break;
                case ProfileType.Toilet:
                    configuration.DayLightRegulation = false;
                    configuration.RegulationValue = 100;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 900;
                    configuration.StandByLevel = 30;
                    configuration.StandByTime = 300;
                    configuration.StandByLevelState = true;
                    break;
                case ProfileType.Corridors:
                    configuration.DayLightRegulation = false;
                    configuration.RegulationValue = 100;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 300;
                    configuration.StandByLevel = 10;
                    // The conditional yields an int, so it is cast to ushort. LuxEyeSwitch
                    // controllers get 300 and every other type gets 65535, the largest value a
                    // ushort holds.
                    configuration.StandByTime = (ushort)(controllerType == ControllerTypes.LuxEyeSwitch ? 300 : 65535);
                    configuration.StandByLevelState = true;
                    break;
                case ProfileType.Stairs:
                    configuration.DayLightRegulation = false;
                    configuration.RegulationValue = 100;
                    configuration.Tolerance = 10;
                    configuration.MdAutomaticSwitchOn = true;
                    configuration.SwitchOffDelayTime = 300;
                    configuration.StandByLevel = 50;
                    configuration.StandByTime = 60;
                    configuration.StandByLevelState = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(profileType), profileType, null);
            }

            // Group settings are written last, so an unknown profile throws before any group value
            // is touched.
            configuration.SetProfile_GroupingParams(profileType);
        }

        /// <summary>
        /// Performs chosen controller grouping supported parameters  check. For library users only.
        /// </summary>
        /// <param name="configuration">Configuration instance</param>
        public static void ProfileImportSanityCheck(this Configuration configuration)
        {
            // Support is checked against this configuration's own Type and FwVersion, unlike the
            // checks in SetProfile's helpers, which pass only the feature.
            if (!AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.IntegratedInputDeviceAdvancedConfiguration, configuration.Type, configuration.FwVersion, false))
            {
                // Without advanced integrated input configuration, the integrated set is rebuilt
                // from PushButtonBehaviour. With it, PushButtonBehaviour is rebuilt from the
                // integrated set, so which field is the source depends on firmware support.
                configuration.IntegratedPushButtonBehaviour = PushButtonBehaviorsExtensions.ConvertToIpbFunctionalSet(configuration.PushButtonBehaviour);
            }
            else
            {
                configuration.PushButtonBehaviour = configuration.IntegratedPushButtonBehaviour.ConvertToPushButtonBehaviours();
            }

            //Fix for PRACET-4901
            //There is an issue that the max value (0x7fff) is coming in the switch off config
            //So it is better to set it to a default value so that the app does not crash
            if (configuration.SwitchOffDelayTime == 0x7fff)
            {
                // 900 is the delay that the SingleOffice, OpenPlanOffice, MeetingRoom and Toilet
                // profiles use in SetProfile.
                configuration.SwitchOffDelayTime = 900;
            }
        }

        /// <summary>
        /// Resolved through ServiceUtils on every access rather than kept in a field, so each
        /// feature check below does its own lookup.
        /// </summary>
        private static IAppConfigurationService AppConfigurationService => ServiceUtils.GetService<IAppConfigurationService>();

        private static HclCurve GetHclCurveDefault(ProfileType profileType)
        {
            // With HCL supported, the curve uses the shared default points and is enabled;
            // otherwise it has an empty point list and is disabled. Both variants share Id 0, the
            // same curve type and view, and target group 15.
            return AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Hcl) ? new HclCurve
            {
                Points = DefaultConfigurationValues.HclDefaultCurvePoints,
                Id = 0,
                CurveType = CurveConfigurator.CurveTypes.LightLevelColorTemperature,
                SetView = CurveConfigurator.CurvesSetView.Advanced,
                Enabled = true,
                TargetGroup = 15
            } : new HclCurve
            {
                Points = new System.Collections.ObjectModel.ObservableCollection<HclPoint>(),
                Id = 0,
                CurveType = CurveConfigurator.CurveTypes.LightLevelColorTemperature,
                SetView = CurveConfigurator.CurvesSetView.Advanced,
                Enabled = false,
                TargetGroup = 15
            };
        }

        /// <summary>
        /// Follows GetIntegratedPushButtonBehaviour case for case but returns a
        /// PushButtonBehaviours value.
        /// </summary>
        private static PushButtonBehaviours GetPushButtonBehaviour(ControllerTypes controllerType, ProfileType profileType, Version fwVersion)
        {
            // The store set point option takes priority over dimming, but only for SingleOffice.
            var storeLrFeatureSupported = AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.StoreLrSetPointViaPushButton);
            var isDimmingSupported = AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Dimming);
            
            switch (profileType)
            {
                case ProfileType.SingleOffice:
                    if (storeLrFeatureSupported)
                        return PushButtonBehaviours.OnOffDimStartStopLr;
                    return isDimmingSupported ? PushButtonBehaviours.OnOffDimming : PushButtonBehaviours.OnOff;
                case ProfileType.OpenPlanOffice:
                case ProfileType.MeetingRoom:
                    return isDimmingSupported ? PushButtonBehaviours.OnOffDimming : PushButtonBehaviours.OnOff;
                case ProfileType.Toilet:
                case ProfileType.Corridors:
                case ProfileType.Stairs:
                    return PushButtonBehaviours.On;
                default:
                    // Unlisted profiles fall back to On here instead of throwing as SetProfile
                    // does.
                    return PushButtonBehaviours.On;
            }
        }
        
        private static IpbFunctionSets GetIntegratedPushButtonBehaviour(ControllerTypes controllerType, ProfileType profileType, Version fwVersion)
        {
            // For SingleOffice the store set point option wins over dimming, so with both
            // supported the result is OnOffDimStartStopLr.
            var storeLrFeatureSupported = AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.StoreLrSetPointViaPushButton);
            var isDimmingSupported = AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Dimming);        
            
            // For example, MeetingRoom with dimming reported as unsupported gives OnOff, while
            // Toilet, Corridors and Stairs give On whatever the features.
            switch (profileType)
            {
                case ProfileType.SingleOffice:
                    if (storeLrFeatureSupported)
                        return IpbFunctionSets.OnOffDimStartStopLr;
                    return isDimmingSupported ? IpbFunctionSets.OnOffDim : IpbFunctionSets.OnOff;
                case ProfileType.OpenPlanOffice:
                case ProfileType.MeetingRoom:
                    return isDimmingSupported ? IpbFunctionSets.OnOffDim : IpbFunctionSets.OnOff;
                case ProfileType.Toilet:
                case ProfileType.Corridors:
                case ProfileType.Stairs:
                    return IpbFunctionSets.On;
                default:
                    // Unlisted profiles return On instead of throwing, although SetProfile throws
                    // for them before this result is used.
                    return IpbFunctionSets.On;
            }
        }
        
        /// <summary>
        /// Writes the same shared values into each of the four groups, then overrides them per
        /// profile so the group values follow the main settings. SingleOffice gets switch-on mode
        /// 0, Corridors a standby level of 10 and Stairs 50, and Corridors, Toilet and Stairs turn
        /// daylight regulation off.
        /// </summary>
        private static void SetProfile_GroupingParams(this Configuration configuration, ProfileType profileType)
        {
            // Group 1 gets no DayLightRegulationOffset assignment here, unlike groups 2 to 4.
            configuration.DayLightRegulationGroup1 = true;
            configuration.SwitchOnModeGroup1 = 1;
            configuration.SwitchOnLevelGroup1 = 100;
            configuration.StandByLevelGroup1 = 30;
            configuration.MaxLightLevelGroup1 = 100;
            configuration.MinLightLevelGroup1 = 1;

            configuration.DayLightRegulationGroup2 = true;
            configuration.SwitchOnModeGroup2 = 1;
            configuration.SwitchOnLevelGroup2 = 100;
            configuration.DayLightRegulationOffsetGroup2 = 0;
            configuration.StandByLevelGroup2 = 30;
            configuration.MaxLightLevelGroup2 = 100;
            configuration.MinLightLevelGroup2 = 1;

            configuration.DayLightRegulationGroup3 = true;
            configuration.SwitchOnModeGroup3 = 1;
            configuration.SwitchOnLevelGroup3 = 100;
            configuration.DayLightRegulationOffsetGroup3 = 0;
            configuration.StandByLevelGroup3 = 30;
            configuration.MaxLightLevelGroup3 = 100;
            configuration.MinLightLevelGroup3 = 1;

            configuration.DayLightRegulationGroup4 = true;
            configuration.SwitchOnModeGroup4 = 1;
            configuration.SwitchOnLevelGroup4 = 100;
            configuration.DayLightRegulationOffsetGroup4 = 0;
            configuration.StandByLevelGroup4 = 30;
            configuration.MaxLightLevelGroup4 = 100;
            configuration.MinLightLevelGroup4 = 1;
            
            // The switch has no default, so unlisted profiles keep the shared values. When called
            // from SetProfile, such profiles have already thrown before this point.
            switch (profileType)
            {
                case ProfileType.SingleOffice:
                    configuration.SwitchOnModeGroup1 = 0;
                    configuration.SwitchOnModeGroup2 = 0;
                    configuration.SwitchOnModeGroup3 = 0;
                    configuration.SwitchOnModeGroup4 = 0;
                    break;
                case ProfileType.Corridors:
                    configuration.StandByLevelGroup1 = 10;
                    configuration.StandByLevelGroup2 = 10;
                    configuration.StandByLevelGroup3 = 10;
                    configuration.StandByLevelGroup4 = 10;
                    configuration.DayLightRegulationGroup1 = false;
                    configuration.DayLightRegulationGroup2 = false;
                    configuration.DayLightRegulationGroup3 = false;
                    configuration.DayLightRegulationGroup4 = false;
                    break;
                case ProfileType.Toilet:
                    configuration.DayLightRegulationGroup1 = false;
                    configuration.DayLightRegulationGroup2 = false;
                    configuration.DayLightRegulationGroup3 = false;
                    configuration.DayLightRegulationGroup4 = false;
                    break;
                case ProfileType.Stairs:
                    configuration.StandByLevelGroup1 = 50;
                    configuration.StandByLevelGroup2 = 50;
                    configuration.StandByLevelGroup3 = 50;
                    configuration.StandByLevelGroup4 = 50;
                    configuration.DayLightRegulationGroup1 = false;
                    configuration.DayLightRegulationGroup2 = false;
                    configuration.DayLightRegulationGroup3 = false;
                    configuration.DayLightRegulationGroup4 = false;
                    break;
                // These two profiles keep every shared group value. This matches their main
                // settings, where daylight regulation stays on and SwitchOnMode stays 1.
                case ProfileType.OpenPlanOffice:
                case ProfileType.MeetingRoom:
                    break;
            }
        }
        
    }
}
