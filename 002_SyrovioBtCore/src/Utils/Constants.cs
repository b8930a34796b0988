/*
 * Holds the app's fixed settings: defaults for a new controller configuration, allowed ranges for
 * RTC, timer and swarm fields, firmware upload sizes and waits, and BLE and UI timings. Most
 * members are const, so their values are copied into every assembly that reads them at compile
 * time, and changing one means rebuilding those assemblies. A few are plain static fields (the
 * expiration settings, AppRegion, ResourceFirmware, OfflineControllerVersion) that other code can
 * reassign at run time. Nested types group the values by feature. The per-group default arrays are
 * built from the scalar defaults next to them, so the two stay in step.
 */
using Xamarin.Forms;
using System;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.HCL;
using System.Collections.ObjectModel;
using TimeSpan = System.TimeSpan;

namespace Syrovio.Bt.Core.Utils
{
    public static class Constants
    {
        public const string SerializerNamespace             = "http://schemas.lighting.example/2017/03/LUXeye";

        /// <summary>
        /// Static and writable like the fields below it, unlike the const members, so other code
        /// can change the expiration settings at run time.
        /// </summary>
        public static int DayBeforeExpirationTime           = 15;
        public static int ExpirationTimeInMonths            = 6;
        public static DateTime BuildDateTime                = new DateTime(2021,12,01,0, 0, 0); 
        /// <summary>
        /// Computed once, when the type is initialized, by adding ExpirationTimeInMonths (6) to
        /// BuildDateTime. Static initializers run in textual order, so both inputs must stay
        /// declared above this line. Reassigning either one later does not recompute this value.
        /// </summary>
        public static DateTime ExpirationDateTime           = BuildDateTime.AddMonths(ExpirationTimeInMonths); 
        public static bool IsVersionWithExpiration          = false;
        public static AppRegions AppRegion                  = AppRegions.European;

        /// <summary>
        /// The manifest resource name is built from the namespace of AppResources plus
        /// ".ControllerFirmware.info.json". If that class moves to another namespace, the name
        /// being looked up changes with it.
        /// </summary>
        public static string ResourceFirmware               =   $"{typeof(Resources.AppResources).Namespace}.ControllerFirmware.info.json";

        /// <summary>
        /// A struct used only as a holder for default constants and static arrays. Nothing creates
        /// instances of it.
        /// </summary>
        public struct DefaultConfigurationValues
        {
            public const bool DayLightRegulation            = true;
            public const int RegulationValue                = 80;
            public const bool LsAutomaticSwitchOff          = true;
            public const bool LsAutomaticSwitchOn           = false;
            public const bool MotionDetection               = true;
            public const ushort SwitchOffDelayTime          = 900;
            public const bool MdAutomaticSwitchOn           = true;
            public const PushButtonBehaviours PushButtonBehaviour = PushButtonBehaviours.OnOffDimStartStopLr;
            public const bool StandByLevelState             = true;
            public const byte StandByLevel                  = 30;
            public const ushort StandByTime                 = 30;
            public const StatesAfterFailure StateAfterPowerFailure = StatesAfterFailure.On;
            public const TwDetectionModes TwDetectionMode   = TwDetectionModes.Automatic;
            public const ushort MotionDetectionInhibitTime  = 30;
            public const IpbFunctionSets IpbFunctionSet     = IpbFunctionSets.OnOffDimStartStopLr;
            public const PbcFunctionSets PbcFunctionSet     = PbcFunctionSets.Default;
            public const byte DaliParamSystemFailureLevel   = 254;
            public const byte DaliParamPowerOnLevel         = 0;

            /// <summary>
            /// Each array has four entries, one per group, matching MaxGroupsNumber = 4. The fields
            /// are readonly, but their elements are not: a caller that writes into one changes the
            /// default for every later reader, so callers must copy an array before editing it.
            /// </summary>
            public static readonly bool[] DayLightRegulationGroups  = { DayLightRegulation, DayLightRegulation, DayLightRegulation, DayLightRegulation };
            public static readonly byte[] StandByLevelGroups        = { StandByLevel, StandByLevel, StandByLevel, StandByLevel };
            public static readonly byte[] MaxLightLevelGroups       = { 100, 100, 100, 100 };
            public static readonly byte[] MinLightLevelGroups       = { 1, 1, 1, 1 };
            /// <summary>
            /// new byte[4] yields four zero bytes.
            /// </summary>
            public static readonly byte[] SwitchOnModeGroups        = new byte[4];
            public static readonly byte[] SwitchOnLevelGroups       = { 100, 100, 100, 100 };
            public static readonly byte[] DayLightRegulationOffsetGroups = new byte[4];

            /// <summary>
            /// Six points from 0:00 to 23:59. They hold 3000 K at 67 until 7:00, reach 6500 K at
            /// 100 by 9:00, keep that until 17:00, and are back at 3000 K and 67 from 19:00. This
            /// is a single shared collection, so adding or removing points affects every reader.
            /// Six points is within MaxHclPointPerCurves (24).
            /// </summary>
            public static readonly ObservableCollection<HclPoint> HclDefaultCurvePoints = new ObservableCollection<HclPoint>
            {
                new HclPoint{ColorTemperature = 3000, LightLevel = 67, TimeInTimeSpan = new TimeSpan (0,0,0) },
                new HclPoint{ColorTemperature = 3000, LightLevel = 67, TimeInTimeSpan = new TimeSpan (7,0,0) },
                new HclPoint{ColorTemperature = 6500, LightLevel = 100, TimeInTimeSpan = new TimeSpan (9,0,0) },
                new HclPoint{ColorTemperature = 6500, LightLevel = 100, TimeInTimeSpan = new TimeSpan (17,0,0) },
                new HclPoint{ColorTemperature = 3000, LightLevel = 67, TimeInTimeSpan = new TimeSpan (19,0,0) },
                new HclPoint{ColorTemperature = 3000, LightLevel = 67, TimeInTimeSpan = new TimeSpan (23,59,0) },
            };
            
            public struct Swarm
            {
                public const bool Enabled           = false;
                /// <summary>
                /// Area, room and zone default to 1, which is the lower limit of each in
                /// SwarmLimits.
                /// </summary>
                public const int DefaultArea        = 1;
                public const int DefaultRoom        = 1;
                public const int DefaultZone        = 1;
                /// <summary>
                /// The same value as SwarmLimits.TriggerZoneAll, with all 32 bits set.
                /// </summary>
                public const uint TriggerZones      = 0xFFFFFFFF;
                public const SwarmCommands MotionDetectionCmd   = SwarmCommands.TxRx;
                public const SwarmCommands CentralOnCmd         = SwarmCommands.Disable;
                public const SwarmCommands CentralOffCmd        = SwarmCommands.Disable;
                public const bool RepeatMessage     = true;
                public const bool RtcSync           = true;
            }

            public struct Timer
            {
                public const bool Enabled                           = false;
                public const byte TargetBitMask                     = 0x0F;
                /// <summary>
                /// 8 * 60 = 480 and 17 * 60 = 1020 minutes. Both lie inside
                /// TimerRanges.TimeInMinuteMin..TimeInMinuteMax (0..1440).
                /// </summary>
                public const ushort StartTimeInMinutes              = 8 * 60;   //8:00
                public const ushort StopTimeInMinutes               = 17 * 60;  //17:00
                public const TimerConfigurator.ActionType StartActionType   = TimerConfigurator.ActionType.Switch;
                public const byte StartActionValue                  = 1;    //On
                public const WeekDaysFlags StartActionWeekly        = WeekDaysFlags.AllDays;
                public const TimerConfigurator.ActionType StopActionType   = TimerConfigurator.ActionType.Switch;
                public const byte StopActionValue                   = 0;    //Off
                public const WeekDaysFlags StopActionWeekly         = WeekDaysFlags.AllDays;
                /// <summary>
                /// 1 and 365 match TimerRanges.LifeTimeInDaysMin and LifeTimeInDaysMax exactly.
                /// </summary>
                public const ushort LifetimeStartInDays             = 1;
                public const ushort LifetimeStopInDays              = 365;
            }
        }

        /// <summary>
        /// Bounds for each clock field. The year is kept as 0..99, and the time zone offset is
        /// signed, so it uses sbyte to hold -120..120.
        /// </summary>
        public static class RtcRanges
        {
            public const byte YearMin           = 0;
            public const byte YearMax           = 99;
            public const byte MonthMin          = 1;
            public const byte MonthMax          = 12;
            public const byte DayMin            = 1;
            public const byte DayMax            = 31;
            public const byte WeekDayMin        = 1;
            public const byte WeekDayMax        = 7;
            public const byte HourMin           = 0;
            public const byte HourMax           = 23;
            public const byte MinuteMin         = 0;
            public const byte MinuteMax         = 59;
            public const byte SecondMin         = 0;
            public const byte SecondMax         = 59;
            public const sbyte TimeZoneOffsetMin = -120;
            public const sbyte TimeZoneOffsetMax = 120;
            public const byte DstActHrsMin       = 1;
            public const byte DstActHrsMax       = 23;
        }

        public static class TimerRanges
        {
            public const ushort TimeInMinuteMin = 0;
            /// <summary>
            /// 1440 = 24 * 60, the number of minutes in a full day.
            /// </summary>
            public const ushort TimeInMinuteMax = 1440;
            public const ushort LifeTimeInDaysMin = 1;
            public const ushort LifeTimeInDaysMax = 365;
        }

        public static class SwarmLimits
        {
            public const byte AreaMin   = 1;
            public const byte AreaMax   = 50;
            public const byte RoomMin   = 1;
            public const byte RoomMax   = 50;
            public const byte ZoneMin   = 1;
            public const byte ZoneMax   = 20;
            public const uint TriggerZoneAll        = 0xFFFFFFFF;
            public const uint TriggerZoneDisable    = 0;

            /// <summary>
            /// 5 columns × 4 rows = 20 cells, equal to UiTrigGp_NrGroups. If any one of these three
            /// changes, the other two must change too, so that every group still gets a cell.
            /// </summary>
            public const byte UiTrigGp_NrGroups     = 20;
            public const byte UiTrigGp_LayoutCols   = 5;
            public const byte UiTrigGp_LayoutRows   = 4;
            public const int  UiTrigGp_MinSizeCellView = 48;
        }

        public static class FwUpdate
        {
            public const string FirmwareInfoFile            = "Info.txt";
            public const string FirmwareFolder              = "ControllerFirmware";
            public const int BlockSize                      = 16;
            public const int PageSize                       = 2048;
            /// <summary>
            /// 2048 / 16 = 128 blocks per page. PageSize must remain a multiple of BlockSize,
            /// because integer division would silently drop any partial block.
            /// </summary>
            public const int BlocksPerPage                  = PageSize / BlockSize;
            public const int NotificationTimeout            = 3000;
            /// <summary>
            /// Android and iOS use different waits between transmitted blocks. The iOS value is ten
            /// times the Android one.
            /// </summary>
            public const int WaitTimeBetweenTxBlocks_Android      = 1;
            public const int WaitTimeBetweenTxBlocks_Ios          = 10;
            public const int WaitTimeBetweenEndUpload       = 1000;     
        }

        public static class Cryptography
        {
            /// <summary>
            /// A SHA-1 digest is always 20 bytes long.
            /// </summary>
            public const int Sha1ResultByteSize             = 20;
        }

        public enum AppRegions
        {
            European,
            Asia
        }

        public const string SeparatorIdToText = ":";
        public const int MaxStoredTokens = 10;
        /// <summary>
        /// With an interval of 55 against a timeout of 60, each keep-alive arrives with 5 units of
        /// margin.
        /// </summary>
        public const int KeepAliveTimeOut = 60;    
        public const int KeepAliveCommandInterval = 55;     //  Must be smaller than KeepAliveTimeOut! If not KeepAlive commands will be lost for inactivity timeout !
        public const int RebootTimeInS = 50;
        public const int BleCharacteristicWriteOrReadRetryTimeMs = 70;
        public const int BleCharacteristicWriteTimeoutMs = 1000;            //Bluetooth LE Communication requests can take up to 1000 ms each 70/1000
        public const int BleCharacteristicReadTimeoutMs = 2000;            //Barking long range reads can take up to 2000 ms each 70/2000
        public const int BlinkTimeOutInMs = 10000;
        public const byte CharacteristicVersionSyrovioBTPhase2 = 0X01;

        // new 02.2019
        public const byte OperatingFreeTime = 120;
        public const int MinTimeBetweenSetCommandAndUpdateBitMask = 500;                                       /*Wait time for receiving setting related messages: */
        public const bool BleAutoConnectWithLastControllerAtStartAppEnable = true;
        public const int AddDeviceToGroupTimeFilerMs = 2000;                                                     /*Wait time between adding or rising time of notification if a controller is added to a group */
        public const int StopToStartIdentifyTimeMs = 1000;                                                     /*Wait time between stopping and starting device detection*/
        public const int SwarmTriggerZoneAutoSaveTimeInMs = 5000;                                                 /*Timeout for applying all trigger zone changes and closing dialog*/

        // new 03.2019
        public const byte InvalidDimmingLevel = 0xFF;
        /// <summary>
        /// InvalidDimmingLevel (0xFF = 255) lies outside 1..100, so it can never be mistaken for a
        /// real dimming level.
        /// </summary>
        public const int MinDimLevel = 1;
        public const int MaxDimLevel = 100;
        /// <summary>
        /// Tunable white runs from 2000 to 10000 in steps of TwStep (100). The defaults sit on that
        /// grid: (2700 - 2000) / 100 = 7 steps.
        /// </summary>
        public const int MinTwLevel = 2000;
        public const int MaxTwLevel = 10000;
        public const int DefaultMinTwLevel = 2700;
        public const int DefaultMaxTwLevel = 6500;
        public const int TwStep = 100;
        /// <summary>
        /// 65535 is far above MaxTwLevel, so it cannot clash with a valid tunable-white value.
        /// </summary>
        public const UInt16 InvalidTwLevel = UInt16.MaxValue;
        public const int StandByMinDimLevel = 0;
        public const int StandByMaxDimLevel = 100;
        public const int DayLightRegulationValueMinValue = 10;
        public const int DayLightRegulationValueMaxValue = 100;
        /// <summary>
        /// Equal to DefaultConfigurationValues.RegulationValue (80). The two are separate constants
        /// and must be kept equal by hand.
        /// </summary>
        public const int DayLightRegulationValueDefault = 80;
        public const int DayLightRegulationValuePresentationMode = 30;

        /// <summary>
        /// Opaque colors (alpha 255): amber, white and light blue, used for the low, middle and
        /// high ends of the tunable-white range.
        /// </summary>
        public static readonly Color MinTwColor = Color.FromRgba(255, 210, 40, 255);
        public static readonly Color MidTwColor = Color.FromRgba(255, 255, 255, 255);
        public static readonly Color MaxTwColor = Color.FromRgba(140, 210, 255, 255);

        //new 04.2019
        public const int DayLightRegulationCalibrationStartMaxWaitTimeSec = 3;  // 3 seconds are quite much, but fast startup led to possibly wrong results
        public const int DayLightRegulationCalibrationStopMaxWaitTimeSec = 7;   // 7 seconds are quite much, but fast stop led to possibly wrong results
        public const int ControllerMaxNameSize = 16;
        /*current size after name encoding*/
        public const int ControllerMaxNameSizeCoded = 11;
        public const char ControllerCharIdentifierOfNameCoded = '=';
        public const char PaddingCharacterNameCoding = '=';
        public const int ControllerMaxDescriptionSize = 64;


        /// <summary>
        /// Declared static readonly rather than const, so its value is read at run time instead of
        /// being copied into callers.
        /// </summary>
        public static readonly int OneSecondInMs = 1000;

        //new March 2021 for LS Wifi
        public static Version OfflineControllerVersion = new Version(254, 254, 254);

        // HCL
        public const int MaxDaliDevicesNumber           = 64;
        /// <summary>
        /// Four groups here matches the four-element per-group arrays in
        /// DefaultConfigurationValues.
        /// </summary>
        public const int MaxDaliInputDeviceNumber       = 64;
        public const int MaxIntegratedInputChannelNumber = 16;
        public const int MaxGroupsNumber                = 4;
        public const bool DeviceIdentifyInToggleMode    = true;      //If false, the On identifikation is always toggle.                                              
        public const byte DeviceIdentifyTimeSec         = 0xFF;      // identify time. 
        public const bool IsSceneTabSupportedByDefault  = true; 
        public const int MaxScenesNumber                = 24;
        /// <summary>
        /// 6 pages × 4 scenes per page = 24, equal to MaxScenesNumber.
        /// </summary>
        public const int MaxScenesPages                 = 6;
        public const int ScenesXPage                    = 4;
        public const int MaxSceneIndexAssociableToPbc   = 4;       
        public const int LevelsDataNotificationLockMaxTimeSec            = 1;               /* Time during that some ntifications are not processed after that a new command is send by the user */

        /* Max RTC synchronisation time difference allowed. If a DCU is on GMT+2 and */
        /* the smarthone is on GMT+1 no synchronisation will be executed. */
        public const int RtcSyncMinTime                 = 0;                                //set 0 can be deactivated
        /// <summary>
        /// Up to 2 HCL curves of at most 24 points each. The default curve above uses 6 of those
        /// points.
        /// </summary>
        public const byte MaxHclCurves                  = 2;
        public const byte MaxHclPointPerCurves          = 24;
        public const byte MaxHclBasicPointsPerHclCurve  = 8;
        public const byte HclBasicPointsPerHclBasicCurve = 4;
        public const byte HclCurveBaseId                = 0;
        public const byte MaxTimers                     = 4;
        public const int RtcMaxTimeInMinuteToIsSynchronized = 3;       //3 minutes
    }
}
