/*
 * Declares, for each controller type the app handles, which features it has and the firmware
 * versions at which each feature applies. The table is plain data built in code: a list of
 * ControllersFeatures, each holding a ControllerType and, for three of the types, a list of
 * ControllerFeatureVersion entries. Each entry has a minimum firmware Version, and a few also have
 * a maximum. The property getter rebuilds the whole table on every read.
 * ControllersFeaturesLoaderFromClassFileService returns it as the result of an already completed
 * task, which makes this class the source of controller features for that loader.
 */
using System;
using System.Collections.Generic;

using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Shared
{
    /// <summary>
    /// Static holder with no fields, so there is nothing to initialize and no state shared between
    /// reads. Each of the eight controller types appears exactly once, so a lookup by
    /// ControllerType finds at most one entry. Within each feature list every feature name also
    /// appears only once.
    /// </summary>
    public static class AppControllersConfiguration
    {
        /// <summary>
        /// Returns eight entries in a fixed order. The first five controller types have no feature
        /// list. LuxTreeV1, LuxTree5V1 and OutdoorLed follow with 27, 27 and 30 feature entries.
        /// Adding a controller type or feature means adding an entry to this initializer, because
        /// nothing else builds the table.
        /// </summary>
        public static List<ControllersFeatures> ControllersConfiguration
        {
            // Builds a new list, new entries and new Version objects on every read. A caller that
            // edits, sorts or filters its copy cannot change what the next caller gets. Every read
            // also allocates the full table again, including every Version instance.
            get
            {
                // The first five controller types set only ControllerType and leave Features at
                // whatever ControllersFeatures gives it by default. Unlike the last three types,
                // they carry no firmware bounds per feature in this table.
                List<ControllersFeatures> returnValue = new List<ControllersFeatures>
                {
                    new ControllersFeatures { ControllerType = ControllerTypes.LuxEyeDali },
                    new ControllersFeatures { ControllerType = ControllerTypes.LuxEyeSwitch },
                    new ControllersFeatures { ControllerType = ControllerTypes.DaliEcoBt },
                    new ControllersFeatures { ControllerType = ControllerTypes.DaliAcuBt },
                    new ControllersFeatures { ControllerType = ControllerTypes.DaliEcoRtcBt },
                    new ControllersFeatures
                    {
                        ControllerType =  ControllerTypes.LuxTreeV1,
                        Features = new List<ControllerFeatureVersion>
                        {
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Brightness,
                                MinFwVersion = new Version(1,19,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.ColorTemperature,
                                MinFwVersion = new Version(1,19,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DayNightMode,
                                MinFwVersion = new Version(1,19,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Rgb,
                                MinFwVersion = new Version(1,19,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Schedule,
                                MinFwVersion = new Version(3,0,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Sensor,
                                MinFwVersion = new Version(1,21,3)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Lock,
                                MinFwVersion = new Version(1,21,3)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.SinglesuiteRgb,
                                MinFwVersion = new Version(3,1,15)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Configuration,
                                MinFwVersion = new Version(1,21,3)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Scan,
                                MinFwVersion = new Version(3,1,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.AstroDimming,
                                MinFwVersion = new Version(2,0,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Remote,
                                MinFwVersion = new Version(3, 0, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.OutdoorMulticastPairing,
                                MinFwVersion = new Version(3, 1, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DualLight,
                                MinFwVersion = new Version(3, 3, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DaylightHarvesting,
                                MinFwVersion = new Version(3, 3, 13),
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.AstroTimingAdjustment,
                                MinFwVersion = new Version(3, 3, 15),
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.CaliforniaTitle24,
                                MinFwVersion = new Version(4, 1, 13)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.BraceletEventsBlackoutUpdate,
                                MinFwVersion = new Version(4, 1, 90)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DualLightGraph,
                                MinFwVersion = new Version(3, 3, 9),
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.ScheduleNames,
                                MinFwVersion = new Version(1, 21, 3)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.BypassCounter,
                                MinFwVersion = new Version(1,21,3),
                                MaxFwVersion = new Version(3, 2, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DliShownProperly,
                                MinFwVersion = new Version(3, 2, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.MaintenanceTime,
                                MinFwVersion = new Version(4, 2, 30)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.AdaptiveWhite,
                                MinFwVersion = new Version(3, 5, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.AutomaticDaylightResetTime,
                                MinFwVersion = new Version(4, 2, 18)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DisplayPairingExpiration,
                                MinFwVersion = new Version(4, 2, 15)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.EnabledEmergencyStatus,
                                MinFwVersion = new Version(4, 2, 16)
                            },
                        }
                    },
                    new ControllersFeatures
                    {
                        ControllerType =  ControllerTypes.LuxTree5V1,
                        Features = new List<ControllerFeatureVersion>
                        {
                            new ControllerFeatureVersion
                            {
                                // This list repeats the LuxTreeV1 list entry for entry: the same
                                // 27 features in the same order with the same bounds. Nothing
                                // links the two, so a change meant for both controller types has
                                // to be made in both places. Judged against the minimums alone, a
                                // LuxTree5V1 controller on firmware 3.3.10 reaches DualLight
                                // (3.3.0) and DualLightGraph (3.3.9). It does not reach
                                // DaylightHarvesting (3.3.13) or AstroTimingAdjustment (3.3.15),
                                // since 10 is below both 13 and 15 in the third component.
                                FeatureName = ControllerFeaturesType.Brightness,
                                MinFwVersion = new Version(1,19,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.ColorTemperature,
                                MinFwVersion = new Version(1,19,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DayNightMode,
                                MinFwVersion = new Version(1,19,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Rgb,
                                MinFwVersion = new Version(1,19,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Schedule,
                                MinFwVersion = new Version(3,0,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Sensor,
                                MinFwVersion = new Version(1,21,3)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Lock,
                                MinFwVersion = new Version(1,21,3)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.SinglesuiteRgb,
                                MinFwVersion = new Version(3,1,15)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Configuration,
                                MinFwVersion = new Version(1,21,3)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Scan,
                                MinFwVersion = new Version(3,1,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.AstroDimming,
                                MinFwVersion = new Version(2,0,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Remote,
                                MinFwVersion = new Version(3, 0, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.OutdoorMulticastPairing,
                                MinFwVersion = new Version(3, 1, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DualLight,
                                MinFwVersion = new Version(3, 3, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DaylightHarvesting,
                                MinFwVersion = new Version(3, 3, 13),
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.AstroTimingAdjustment,
                                MinFwVersion = new Version(3, 3, 15),
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.CaliforniaTitle24,
                                MinFwVersion = new Version(4, 1, 13)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.BraceletEventsBlackoutUpdate,
                                MinFwVersion = new Version(4, 1, 90)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DualLightGraph,
                                MinFwVersion = new Version(3, 3, 9),
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.ScheduleNames,
                                MinFwVersion = new Version(1, 21, 3)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.BypassCounter,
                                MinFwVersion = new Version(1,21,3),
                                MaxFwVersion = new Version(3, 2, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DliShownProperly,
                                MinFwVersion = new Version(3, 2, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.MaintenanceTime,
                                MinFwVersion = new Version(4, 2, 30)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.AdaptiveWhite,
                                MinFwVersion = new Version(3,5,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.AutomaticDaylightResetTime,
                                MinFwVersion = new Version(4, 2, 18)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DisplayPairingExpiration,
                                MinFwVersion = new Version(4, 2, 15)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.EnabledEmergencyStatus,
                                MinFwVersion = new Version(4, 2, 16)
                            },
                        }
                    },
                    new ControllersFeatures
                    {
                        ControllerType =  ControllerTypes.OutdoorLed,
                        Features = new List<ControllerFeatureVersion>
                        {
                            new ControllerFeatureVersion
                            {
                                // OutdoorLed is the only type with Photocell, Presence and
                                // EnergyMetering entries, for 30 features in all. Several of its
                                // minimums differ from the LuxTree lists. Many basic features
                                // start at 3.1.0, while Brightness, Rgb, ScheduleNames and the
                                // lower BypassCounter bound start at 3.1.18. EnergyMetering starts
                                // at 3.1.6, and AdaptiveWhite starts at 4.1.90 instead of 3.5.0.
                                // Sensor keeps 1.21.3, as in the LuxTree lists. BypassCounter
                                // therefore spans only 3.1.18 to 3.2.0 here, compared with 1.21.3
                                // to 3.2.0 for the LuxTree types.
                                FeatureName = ControllerFeaturesType.Brightness,
                                MinFwVersion = new Version(3,1,18)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.ColorTemperature,
                                MinFwVersion = new Version(3,1,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DayNightMode,
                                MinFwVersion = new Version(3,1,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Rgb,
                                MinFwVersion = new Version(3,1,18)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Schedule,
                                MinFwVersion = new Version(3,1,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Sensor,
                                MinFwVersion = new Version(1,21,3)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Lock,
                                MinFwVersion = new Version(3,1,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.SinglesuiteRgb,
                                MinFwVersion = new Version(3,1,15)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Configuration,
                                MinFwVersion = new Version(3,1,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Scan,
                                MinFwVersion = new Version(3,1,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.AstroDimming,
                                MinFwVersion = new Version(3,1,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Photocell,
                                MinFwVersion = new Version(3,1,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Presence,
                                MinFwVersion = new Version(3,1,0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.EnergyMetering,
                                MinFwVersion = new Version(3,1,6)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.Remote,
                                MinFwVersion = new Version(3, 1, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.OutdoorMulticastPairing,
                                MinFwVersion = new Version(3, 1, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DualLight,
                                MinFwVersion = new Version(3, 3, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DaylightHarvesting,
                                MinFwVersion = new Version(3, 3, 13),
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.AstroTimingAdjustment,
                                MinFwVersion = new Version(3, 3, 15),
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.CaliforniaTitle24,
                                MinFwVersion = new Version(4, 1, 13)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.BraceletEventsBlackoutUpdate,
                                MinFwVersion = new Version(4, 1, 90)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DualLightGraph,
                                MinFwVersion = new Version(3, 3, 9),
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.ScheduleNames,
                                MinFwVersion = new Version(3, 1, 18)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.BypassCounter,
                                MinFwVersion = new Version(3,1,18),
                                MaxFwVersion = new Version(3, 2, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DliShownProperly,
                                MinFwVersion = new Version(3, 2, 0)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.MaintenanceTime,
                                MinFwVersion = new Version(4, 2, 30)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.AdaptiveWhite,
                                MinFwVersion = new Version(4, 1, 90)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.AutomaticDaylightResetTime,
                                MinFwVersion = new Version(4, 2, 18)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.DisplayPairingExpiration,
                                MinFwVersion = new Version(4, 2, 15)
                            },
                            new ControllerFeatureVersion
                            {
                                FeatureName = ControllerFeaturesType.EnabledEmergencyStatus,
                                MinFwVersion = new Version(4, 2, 16)
                            },
                        }
                    }
                };

                // The list is returned directly. Because it was built fresh for this read, the
                // caller is its only holder.
                return returnValue;
            }
        }
    }
}
