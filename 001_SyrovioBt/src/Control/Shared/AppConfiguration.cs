/*
 * Holds the Control app's static settings in two tables. The first maps each listed app feature to
 * a permission level; every one of the 39 entries uses UserPermissions.Customer. The second pairs
 * enum values with Xamarin.Forms colors. The feature table is rebuilt on each read, so no state is
 * shared through it. The style table is a single shared list that starts empty and holds whatever
 * is added to it while the app runs.
 */
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Models.Enums;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syrovio.Bt.Control.Shared
{
    /// <summary>
    /// Its only member is the nested Settings class, so it serves purely to group those settings
    /// under one name.
    /// </summary>
    public static class AppConfiguration
    {
        //List of app features
        public static class Settings
        {
            /// <summary>
            /// The getter has no backing field and builds a new list on every access. A caller that
            /// adds, removes or edits entries changes only its own copy, and the next read returns
            /// the full 39 entries again. Each read also allocates the list and all of its
            /// AppFeature objects again.
            /// </summary>
            public static IList<AppFeature> AppFeatures { get
                { 
                    // Each feature name appears once. The two swarm entries are different
                    // features: SubMenuCurrConfSwarm and TopicSwarm. Every entry grants its
                    // feature at Customer level, so nothing listed requires a higher permission. A
                    // feature not in the list has no entry at all, which is different from an
                    // entry at a low level. The entries follow the order written here, for any
                    // caller that depends on position.
                    return new List<AppFeature>
                    {
                        new AppFeature { FeatureName = AppFeaturesType.EditSingleLuminaire, Permission = UserPermissions.Customer},
                        new AppFeature { FeatureName = AppFeaturesType.EditGroupOfLuminaires, Permission = UserPermissions.Customer},
                        new AppFeature { FeatureName = AppFeaturesType.EditAllLuminaires, Permission = UserPermissions.Customer},
                        new AppFeature { FeatureName = AppFeaturesType.StoredScenes, Permission = UserPermissions.Customer},
                        new AppFeature { FeatureName = AppFeaturesType.TimeSchedules, Permission = UserPermissions.Customer},
                        new AppFeature { FeatureName = AppFeaturesType.Favourites, Permission = UserPermissions.Customer},
                        new AppFeature { FeatureName = AppFeaturesType.ImportSettings, Permission = UserPermissions.Customer},
                        new AppFeature { FeatureName = AppFeaturesType.Settings, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.AboutUs, Permission = UserPermissions.Customer},
                        new AppFeature { FeatureName = AppFeaturesType.Legals, Permission = UserPermissions.Customer},
                        new AppFeature { FeatureName = AppFeaturesType.PrivacyPolicy, Permission = UserPermissions.Customer},
                        new AppFeature { FeatureName = AppFeaturesType.Logout, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.MainCurrentConfigurationMenu, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.SubMenuCurrConfLR, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.SubMenuCurrConfMD, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.SubMenuCurrConfPB, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.SubMenuCurrConfAdvSettings, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.SubMenuCurrConfDaliParameters, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.SubMenuCurrConfRtc, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.SubMenuCurrConfTimer, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.SubMenuCurrConfHcl, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.SubMenuCurrConfSwarm, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.MainDiagnosticMenu, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.DiagnosticBoxVisible, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicControllerInfo, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicControllerActionState, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicConfigurationInfo, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicConfigurationParameter, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicConfigurationParameterExtended, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicConfigurationParameterInternal, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicLiveData, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicFirmwareUpdater, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicCurvesTimers, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicProduction, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicRtcTime, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicScenes, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicSecureAuthentication, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicConnectedDevicesInfo, Permission = UserPermissions.Customer },
                        new AppFeature { FeatureName = AppFeaturesType.TopicSwarm, Permission = UserPermissions.Customer },
                    };
                }
            }
            /// <summary>
            /// This field is public, static and not readonly. It is one list shared by every
            /// reader, and assigning to it replaces the list for all of them. The element type is a
            /// ValueTuple of Enum and Color, so values from any enum type can be mixed in the same
            /// list. Nothing here stops the same enum value from being added twice with different
            /// colors.
            /// </summary>
            public static IList<ValueTuple<Enum, Color>> Styles = new List<ValueTuple<Enum, Color>>();
        }
    }
}
