using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// List of controller features.
    /// Features type may derives from controller characteristic or it can be defined inside the software
    /// </summary>
    [DataContract(Namespace = "http://schemas.syrovio.example/2017/03/LUXeye", Name = "ControllerFeaturesType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ControllerFeaturesType
    {
        //Undefined feature type
        [EnumMember(Value = "Unknown")]
        Unknown = 0,

        //Available scenes
        [EnumMember(Value = "Scenes")]
        Scenes = 1,

        //OnOff available
        [EnumMember(Value = "OnOff")]
        OnOff = 2,

        //Dimming available
        [EnumMember(Value = "Dimming")]
        Dimming = 3,

        //Tuneable White available
        [EnumMember(Value = "TunableWhite")]
        TunableWhite = 4,

        //Grouping available
        [EnumMember(Value = "Grouping")]
        Grouping = 5,

        //Dali parameters menu
        [EnumMember(Value = "DaliParameters")]
        DaliParameters = 6,

        //New Bluetooth SetPoint characteristics  [0x000002] Set Light regulation setpoint value to actual measured value
        [EnumMember(Value = "StoreLrSetPointViaPushButton")]
        StoreLrSetPointViaPushButton = 7,

        [EnumMember(Value = "SaveLrRegulationPointViaDedicatedCommand")]
        StoreLrSetPointViaDedicatedCommand = 8,

        //Controller firmware supports fast read
        [EnumMember(Value = "FastRead")]
        FastRead = 9,

        //Controller firmware supports status notifications
        [EnumMember(Value = "ControllerState")]
        ControllerState = 10,

        //Controller firmware supports secure connection
        [EnumMember(Value = "SecureConnection")]
        SecureConnection = 11,

        //Controller firmware supports rtc
        [EnumMember(Value = "Rtc")]
        Rtc = 12,

        //Controller firmware supports hcl
        [EnumMember(Value = "Hcl")]
        Hcl = 13,

        //Controller firmware supports schedules
        [EnumMember(Value = "Timer")]
        Timer = 14,

        //Controller supports input device list
        [EnumMember(Value = "InputDeviceList")]
        InputDeviceList = 15,

        //Controller supports input device advanced menu
        [EnumMember(Value = "InputDevicesListAdvanced")]
        InputDevicesListAdvanced = 16,

        //Controller supports input device advanced menu with Command extended
        [EnumMember(Value = "InpDevAdvancedConfigurationPbc")]
        InpDevAdvancedConfigurationPbc = 17,

        //Controller supports input device advanced menu with Command extended
        [EnumMember(Value = "InpDevAdvancedConfigurationPd")]
        InpDevAdvancedConfigurationPd = 18,

        //Controller supports input device advanced menu with Command extended
        [EnumMember(Value = "InpDevAdvancedConfigurationLs")]
        InpDevAdvancedConfigurationLs = 19,

        //Set/get MD Inhibit Time
        [EnumMember(Value = "MdInhibitTime")]
        MdInhibitTime = 20,

        [EnumMember(Value = "IntegratedInputDeviceAdvancedConfiguration")]
        IntegratedInputDeviceAdvancedConfiguration = 21,

        [EnumMember(Value = "ResetInputDevices")]
        ResetInputDevices = 22,

        //Swarm feature implemented into the firmware
        [EnumMember(Value = "Swarm")]
        Swarm = 23,

        //Firmware can be updated
        [EnumMember(Value = "Upgradable")]
        Upgradable = 24,


        //Firmware can be updated with special permissions
        [EnumMember(Value = "UpgradableSpecialPermissions")]
        UpgradableSpecialPermissions = 25,
        //Firmware can be updated with type slow speed
        [EnumMember(Value = "SlowSpeedUpdateType")]
        SlowSpeedUpdateType = 26,
        //Firmware can be updated with type fast speed
        [EnumMember(Value = "FastSpeedUpdateType")]
        FastSpeedUpdateType = 27,
        //Firmware can be updated with type hi speed
        [EnumMember(Value = "HiSpeedUpdateType")]
        HiSpeedUpdateType = 28,
        //Firmware can be updated with type hi speed with firmware type included in file
        [EnumMember(Value = "HiSpeedWithFwTypeUpdateType")]
        HiSpeedWithFwTypeUpdateType = 29,

        [EnumMember(Value = "NewBTLightService")]
        NewBTLightService = 30,

        /// <summary>
        /// Capability to write the light command with additional length parameters for stack-depth and target group bitmasks
        /// </summary>
        [EnumMember(Value= "LightCommandFullyImplemented")]
        LightCommandFullyImplemented = 31,

        [EnumMember(Value = "NewLrManagement")]
        NewLrManagement = 32,

        [EnumMember(Value = "LightServiceGroupcastCommandWithBitmaskAddress")]
        LightServiceGroupcastCommandWithBitmaskAddress = 33,

        // Features the Control app's controller table (001 AppControllersConfiguration) names
        [EnumMember(Value = "Brightness")]
        Brightness = 34,
        [EnumMember(Value = "ColorTemperature")]
        ColorTemperature = 35,
        [EnumMember(Value = "DayNightMode")]
        DayNightMode = 36,
        [EnumMember(Value = "Rgb")]
        Rgb = 37,
        [EnumMember(Value = "Schedule")]
        Schedule = 38,
        [EnumMember(Value = "Sensor")]
        Sensor = 39,
        [EnumMember(Value = "Lock")]
        Lock = 40,
        [EnumMember(Value = "SinglesuiteRgb")]
        SinglesuiteRgb = 41,
        [EnumMember(Value = "Configuration")]
        Configuration = 42,
        [EnumMember(Value = "Scan")]
        Scan = 43,
        [EnumMember(Value = "AstroDimming")]
        AstroDimming = 44,
        [EnumMember(Value = "Remote")]
        Remote = 45,
        [EnumMember(Value = "OutdoorMulticastPairing")]
        OutdoorMulticastPairing = 46,
        [EnumMember(Value = "DualLight")]
        DualLight = 47,
        [EnumMember(Value = "DaylightHarvesting")]
        DaylightHarvesting = 48,
        [EnumMember(Value = "AstroTimingAdjustment")]
        AstroTimingAdjustment = 49,
        [EnumMember(Value = "CaliforniaTitle24")]
        CaliforniaTitle24 = 50,
        [EnumMember(Value = "BraceletEventsBlackoutUpdate")]
        BraceletEventsBlackoutUpdate = 51,
        [EnumMember(Value = "DualLightGraph")]
        DualLightGraph = 52,
        [EnumMember(Value = "ScheduleNames")]
        ScheduleNames = 53,
        [EnumMember(Value = "BypassCounter")]
        BypassCounter = 54,
        [EnumMember(Value = "DliShownProperly")]
        DliShownProperly = 55,
        [EnumMember(Value = "MaintenanceTime")]
        MaintenanceTime = 56,
        [EnumMember(Value = "AdaptiveWhite")]
        AdaptiveWhite = 57,
        [EnumMember(Value = "AutomaticDaylightResetTime")]
        AutomaticDaylightResetTime = 58,
        [EnumMember(Value = "DisplayPairingExpiration")]
        DisplayPairingExpiration = 59,
        [EnumMember(Value = "EnabledEmergencyStatus")]
        EnabledEmergencyStatus = 60,
        [EnumMember(Value = "Photocell")]
        Photocell = 61,
        [EnumMember(Value = "Presence")]
        Presence = 62,
        [EnumMember(Value = "EnergyMetering")]
        EnergyMetering = 63,


    }
}
