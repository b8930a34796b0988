/*
 * Identifiers for app features, grouped by prefix into main menus, sub-menus, single options,
 * topics and screens, numbered 0 to 49 without gaps. The DataContract attribute and each
 * EnumMember value let data-contract serialization read and write members as text.
 * StringEnumConverter makes Json.NET emit the same strings instead of numbers. Each EnumMember
 * text equals its member name, so a member can be renamed without changing serialized output as
 * long as its EnumMember value is kept.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// Contract name and namespace form the serialized type identity; DataContractSerializer does
    /// not match data tagged with a different namespace, so both must stay as they are.
    /// </summary>
    [DataContract(Namespace ="http://schemas.syrovio.example/2017/03/LUXeye", Name ="AppFeaturesType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AppFeaturesType
    {
        /// <summary>
        /// StringEnumConverter honors EnumMember, so JSON carries "MainMenuItemMucota" here rather
        /// than 0, and reading maps that string back.
        /// </summary>
        [EnumMember(Value = "MainMenuItemMucota")]
        MainMenuItemMucota = 0,
        [EnumMember(Value = "MainDiagnosticMenu")]
        MainDiagnosticMenu = 1,
        [EnumMember(Value = "MainCurrentConfigurationMenu")]
        MainCurrentConfigurationMenu = 2,
        [EnumMember(Value = "MainInputDeviceMenu")]
        MainInputDeviceMenu = 3,
        [EnumMember(Value = "MainGroupingMenu")]
        MainGroupingMenu = 4,
        [EnumMember(Value = "MainTroubleShootingMenu")]
        MainTroubleShootingMenu = 5,
        [EnumMember(Value = "MainMyConfigurationsMenu")]
        MainMyConfigurationsMenu = 6,
        /// <summary>
        /// The SubMenuCurrConf entries follow the main menu entries and take the values 7 to 15.
        /// </summary>
        [EnumMember(Value = "SubMenuCurrConfSwarm")]
        SubMenuCurrConfSwarm = 7,
        [EnumMember(Value = "SubMenuCurrConfHcl")]
        SubMenuCurrConfHcl = 8,
        [EnumMember(Value = "SubMenuCurrConfRtc")]
        SubMenuCurrConfRtc = 9,
        [EnumMember(Value = "SubMenuCurrConfTimer")]
        SubMenuCurrConfTimer = 10,
        [EnumMember(Value = "SubMenuCurrConfLR")]
        SubMenuCurrConfLR = 11,
        [EnumMember(Value = "SubMenuCurrConfMD")]
        SubMenuCurrConfMD = 12,
        [EnumMember(Value = "SubMenuCurrConfPB")]
        SubMenuCurrConfPB = 13,
        [EnumMember(Value = "SubMenuCurrConfAdvSettings")]
        SubMenuCurrConfAdvSettings = 14,
        [EnumMember(Value = "SubMenuCurrConfDaliParameters")]
        SubMenuCurrConfDaliParameters = 15,
        /// <summary>
        /// Values 16 to 22 name individual options; the numbers still matter wherever code casts
        /// the enum to an integer or stores it as one.
        /// </summary>
        [EnumMember(Value = "ConfRtcForceRestoreDefaultConfiguration")]
        ConfRtcForceRestoreDefaultConfiguration = 16,
        [EnumMember(Value = "DiagnosticBoxVisible")]
        DiagnosticBoxVisible = 17,
        [EnumMember(Value = "FwUpgrade")]
        FwUpgrade = 18,
        [EnumMember(Value = "FwUpgradeAllGreaterVersions")]
        FwUpgradeAllGreaterVersions = 19,
        [EnumMember(Value = "FwUpgradeAnyVersion")]
        FwUpgradeAnyVersion = 20,
        [EnumMember(Value = "InpDevAdvancedConfigurationPbc")]
        InpDevAdvancedConfigurationPbc = 21,
        [EnumMember(Value = "InputDevicesListOptionMenu")]
        InputDevicesListOptionMenu = 22,
        /// <summary>
        /// Topic entries take the values 23 to 37, ending with TopicSwarm.
        /// </summary>
        [EnumMember(Value = "TopicControllerInfo")]
        TopicControllerInfo = 23,
        [EnumMember(Value = "TopicControllerActionState")]
        TopicControllerActionState = 24,
        [EnumMember(Value = "TopicConfigurationInfo")]
        TopicConfigurationInfo = 25,
        [EnumMember(Value = "TopicConfigurationParameter")]
        TopicConfigurationParameter = 26,
        [EnumMember(Value = "TopicConfigurationParameterExtended")]
        TopicConfigurationParameterExtended = 27,
        [EnumMember(Value = "TopicConfigurationParameterInternal")]
        TopicConfigurationParameterInternal = 28,
        [EnumMember(Value = "TopicLiveData")]
        TopicLiveData = 29,
        [EnumMember(Value = "TopicFirmwareUpdater")]
        TopicFirmwareUpdater = 30,
        [EnumMember(Value = "TopicCurvesTimers")]
        TopicCurvesTimers = 31,
        [EnumMember(Value = "TopicProduction")]
        TopicProduction = 32,
        [EnumMember(Value = "TopicRtcTime")]
        TopicRtcTime = 33,
        [EnumMember(Value = "TopicScenes")]
        TopicScenes = 34,
        [EnumMember(Value = "TopicSecureAuthentication")]
        TopicSecureAuthentication = 35,
        [EnumMember(Value = "TopicConnectedDevicesInfo")]
        TopicConnectedDevicesInfo = 36,
        [EnumMember(Value = "TopicSwarm")]
        TopicSwarm = 37,

        // Features the Control app's feature table (001 AppConfiguration) names
        [EnumMember(Value = "EditSingleLuminaire")]
        EditSingleLuminaire = 38,
        /// <summary>
        /// The Edit entries take 38 to 40, ahead of StoredScenes at 41.
        /// </summary>
        [EnumMember(Value = "EditGroupOfLuminaires")]
        EditGroupOfLuminaires = 39,
        [EnumMember(Value = "EditAllLuminaires")]
        EditAllLuminaires = 40,
        [EnumMember(Value = "StoredScenes")]
        StoredScenes = 41,
        [EnumMember(Value = "TimeSchedules")]
        TimeSchedules = 42,
        [EnumMember(Value = "Favourites")]
        Favourites = 43,
        [EnumMember(Value = "ImportSettings")]
        ImportSettings = 44,
        [EnumMember(Value = "Settings")]
        Settings = 45,
        [EnumMember(Value = "AboutUs")]
        AboutUs = 46,
        [EnumMember(Value = "Legals")]
        Legals = 47,
        [EnumMember(Value = "PrivacyPolicy")]
        PrivacyPolicy = 48,
        /// <summary>
        /// Logout is the highest value, 49; appending a new member as 50 leaves every existing
        /// number unchanged.
        /// </summary>
        [EnumMember(Value = "Logout")]
        Logout = 49,

    }
}
