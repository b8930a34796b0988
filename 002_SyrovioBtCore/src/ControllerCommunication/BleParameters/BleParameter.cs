/*
 * Declares the byte-backed property id enums; each one except ConfigurationIndexes corresponds by
 * name to a topic in TopicIds, and a topic plus a property id address one controller parameter.
 * Byte backing keeps every id within 0–255. Several enums give two names to one value, either bulk
 * markers beside the first member or alternate names on a shared range. Equal values are the same
 * member to the runtime, so compare values, not names, and expect ToString on such a value to
 * return either name.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Contracts;
using Plugin.BLE.Abstractions.Contracts;


namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    public enum ConfigurationParameterPropertyIds : byte
    {
        /// <summary>
        /// Bulk1 and LsAutomaticSwitchOff are both 0, and implicit numbering continues from there,
        /// so FirmwareVersion ends the general block at 27.
        /// </summary>
        Bulk1 = 0,

        //General part
        LsAutomaticSwitchOff = 0,
        LsAutomaticSwitchOn,
        MdAutomaticSwitchOn,
        StandByLevelState,
        StandByLevel,
        StateAfterPowerFailure,
        PushButtonBehaviour,
        MaxLightLevel,
        MinLightLevel,
        SwitchOnMode,
        SwitchOnLevel,
        ErrorFilter,
        PotiDisable,
        PresentationMode,
        Tolerance,
        TwDetectionMode,
        SwitchOnModeGroups,
        SwitchOnLevelGroups,
        StandByLevelGroups,
        DayLightRegulationOffsetGroups,
        MaxLightLevelGroups,
        MinLightLevelGroups,
        GearDaliFailureLevel,
        GearDaliPowerOnLevel,
        MacAddress,
        ParameterMode,
        HwVersion,
        FirmwareVersion,

        /// <summary>
        /// Numbering restarts at 41, leaving 28–40 unassigned; the seven members here take 41–47,
        /// and a member added after FirmwareVersion would take 28.
        /// </summary>
        PushButtonCouplerBehaviour = 41,
        PushButtonCouplerAdvBehaviour,
        MotionDetectorBehaviours,
        LightSensorsBehaviour,
        IntegratedPushButtonsBehaviour,
        IntegratedMotionDetectorBehaviour,
        IntegratedLightSensorBehaviour,

        /// <summary>
        /// Bulk2 and StandByTime share 128 and the following members run 129–134; the offsets in
        /// Configuration2ByteParametersPageIds equal (id − 128) × 2, for example MaxTwLevel 130
        /// gives offset 4.
        /// </summary>
        Bulk2 = 128,
        StandByTime = 128,
        SwitchOnDefaultColorTemperature,
        MaxTwLevel,
        MinTwLevel,
        PhysicalMaxTwLevel,
        PhysicalMinTwLevel,
        MotionDetectionInhibitTime,        

        // Names of the 2-byte page ids as the demo controller's store knows them
        TwDetectionModePL1 = 129,
        WarmTemperature = 130,
        CoolTemperature = 131,
        TwRegulationStep = 132,
        MinimalTwTemperatureStep = 133,
        LowTwDimmingSpeed = 134,
    }

    /// <summary>
    /// Indexes, not property ids: ParameterMode is 0 here while the property id ParameterMode is
    /// 25; PacketHeader declares value enums with these same two names.
    /// </summary>
    public enum ConfigurationIndexes : byte
    {
        ParameterMode = 0,
        ParameterLockMode
    }

    /// <summary>
    /// Split like ConfigurationParameterPropertyIds: implicit 0–8 first, then a second block of
    /// 128–134 starting at PirSensitivity.
    /// </summary>
    public enum ConfigurationParameterInternalPropertyIds : byte
    {
        PirDelayMode = 0,
        LightLevelMode,
        PlugAndPlayMode,
        LampErrorCheckInterval,
        PirTestStandbyLevel,
        RegulationFactor,
        GroupingEnabledState,
        DaylightRegulationGroupcast,
        SwitchOnModeGroupcast,

        PirSensitivity = 128,
        PirDelayPotiPosition,
        PirDelayAppValue,
        LightLevelPotiPosition,
        LightLevelAppValue,
        SwitchOffDelay,
        PreviousLevelAppValue,
    }

    /// <summary>
    /// These ids run 0–4 one apart, while ConfigurationParameterPropertyIdExtendedPropertyIndexs
    /// puts its first four names at 0, 2, 3 and 5; the two enums' values are not interchangeable.
    /// </summary>
    public enum ConfigurationParameterPropertyIdExtendedPropertyIds : byte
    {
        SwitchOffDelayTime = 0,
        MotionDetection = 1,
        RegulationValue = 2,
        DayLightRegulation = 3,
        DayLightRegulationGroups
    }

    public enum ConfigurationInfoPropertyIds : byte
    {
        Name = 0,
        Description
    }

    public enum ControllerInfoPropertyIds : byte
    {
        SerialNumber = 0,
        GTIN,
        HwVersion,
        FwVersion,
        Name,
        UserPassword,
        AdminPassword,
        Description,
        UserPasswordLockedState,
        FactoryNewState,
        /// <summary>
        /// IsInNetwork and Bulk share 10, and BtModule continues from Bulk as 11.
        /// </summary>
        IsInNetwork = 10,
        Bulk = 10,
        BtModule,
    }

    public enum LiveDataPropertyIds : byte
    {
        ActualLightSensorValue,
        ControllerErrors,
        PhysMinLevel,
        LightRegulationStatus,
        OperationTimer,
        OperationTimerPower,
        SensorReferenceValue,
        SensorBackgroundLight,
        CalculatedRegulationValue,
        PirTestMode,
        RtcLocalTime,
        NumberOfLightSensors,
        TwPresent,
        LightSensorPresent,
        BulkAccess,
        GroupingState,
        AddressingState,
        ControllerHclState,
        MucotaStateNotification,
        DaliMode,
        /// <summary>
        /// The implicit members before this run 0–19, ending with DaliMode at 19; LightStatusGroups
        /// jumps to 30, so 20–29 stay unassigned.
        /// </summary>
        LightStatusGroups = 30
    }

    public enum MucotaPropertyIds : byte
    {
        MucotaState = 0
    }

    public enum ControllerActionStatePropertyIds : byte
    {
        Reboot = 0,
        CheckLampError,
        StartCalibration,
        StartPirTest,
        StopPirTest,
        Reset,
        SaveCurrentRegulationPoint,
        ResetToFactoryDefaults,
        ResetInputDevices
    }

    public enum FirmwarePropertyIds : byte
    {
        FileInfoPackage = 0,
        DataPackage,
        StatusPackage,
        PerformUpdate,
        OnBlockError,
        OnPageOk,
        VersionErrorNotification,
        OnBlockOk,
        OnPageError
    }

    public enum ProductionPropertyIds : byte
    {
        Code = 0,
        SerialNumber,
        DefaultConfig,
        SetVirginityFlag
    }

    public enum NetworkPropertyIds : byte
    {
        NetworData = 0,
        NetworkId,
        NetworkName,
        NetworkDescription,
        NetworkPassword,
        ControllerName,
        ControllerDescription,
        ControllersDataBlock,
        ControllerSynch,
        GroupData,
        PeripheralInfo,
        PeripheralName,
        PeripheralData,
        PeripheralModelId,
        CreateNetwork,
        JoiningState,
        JoinNetwork,
        NetworkNodesChanged,
        RemoveNode
    }

    public enum RtcTimePropertyIds : byte
    {
        DateTimeUTC = 0,
        SummerTimeConfiguration,
        CurrentLocalTime,
        Localization,
        Status
    }

    public enum SecureAuthenticationPropertyIds  : byte
    {
        GetChallenge = 0,
        SendResponse,
        KeepAlive,
        SessionTokenExpiryTime,
        PairingPin
    }

    public enum CurvesTimersPropertyIds : byte
    {
        CurveTimerSummary = 0,
        CurveConfigurator,
        TimerConfigurator,
        CurveTimerDelete,
        HclCurveFastPlay,
        CurveEnableGroup
    }

    public enum ConnectedDevicesInfoPropertyIds : byte
    {
        EnableGroupingMode = 0,
        DisableGroupingMode,
        DevicesStatus,
        EcgsStatus,
        BallastGroup,
        DeviceCapabilities1,
        DeviceCapabilities2,
        DeviceCapabilities3,
        DeviceCapabilities4,
        GroupMembership1,
        GroupMembership2,
        /// <summary>
        /// Group name ids come in Lsb/Msb pairs: for group N the Lsb id is 9 + 2N and the Msb id is
        /// 10 + 2N, so group 1 is 11/12 and group 15 is 39/40.
        /// </summary>
        GroupNameId1Lsb,
        GroupNameId1Msb,
        GroupNameId2Lsb,
        GroupNameId2Msb,
        GroupNameId3Lsb,
        GroupNameId3Msb,
        GroupNameId4Lsb,
        GroupNameId4Msb,
        GroupNameId5Lsb,
        GroupNameId5Msb,
        GroupNameId6Lsb,
        GroupNameId6Msb,
        GroupNameId7Lsb,
        GroupNameId7Msb,
        GroupNameId8Lsb,
        GroupNameId8Msb,
        GroupNameId9Lsb,
        GroupNameId9Msb,
        GroupNameId10Lsb,
        GroupNameId10Msb,
        GroupNameId11Lsb,
        GroupNameId11Msb,
        GroupNameId12Lsb,
        GroupNameId12Msb,
        GroupNameId13Lsb,
        GroupNameId13Msb,
        GroupNameId14Lsb,
        GroupNameId14Msb,
        GroupNameId15Lsb,
        GroupNameId15Msb,
        /// <summary>
        /// Continues at 41 after GroupNameId15Msb; inserting any member above shifts these ids and
        /// every later one.
        /// </summary>
        InputDeviceCapabilities1,
        InputDeviceCapabilities2,
        InputDeviceCapabilities3,
        InputDeviceCapabilities4,
        IntegratedInputCapabilities
    }

    public enum ScenesPropertyIds : byte
    {
        SceneName01 = 0,
        SceneName02,
        SceneName03,
        SceneName04,
        SceneName05,
        SceneName06,
        SceneName07,
        SceneName08,
        SceneName09,
        SceneName10,
        SceneName11,
        SceneName12,
        SceneName13,
        SceneName14,
        SceneName15,
        SceneName16,
        SceneName17,
        SceneName18,
        SceneName19,
        SceneName20,
        SceneName21,
        SceneName22,
        SceneName23,
        SceneName24,
        /// <summary>
        /// SceneNameNN sits at NN − 1 (SceneName24 is 23), so the six data pages take 24–29,
        /// ScenesMetadata 30 and DeleteScene 31.
        /// </summary>
        ScenesDataPage1,
        ScenesDataPage2,
        ScenesDataPage3,
        ScenesDataPage4,
        ScenesDataPage5,
        ScenesDataPage6,
        ScenesMetadata,
        DeleteScene,
        GroupcastSceneData,
        /// <summary>
        /// The explicit 33 equals what implicit numbering gives after GroupcastSceneData 32, and it
        /// keeps RecallScene at 33 even if members are inserted above.
        /// </summary>
        RecallScene = 33,        
    }

    public enum SwarmPropertyIds : byte
    {
        ConfigurationBulk = 0,

        /// <summary>
        /// ConfigurationBulk and Enable share 0, and implicit numbering ends with RtcSync at 9.
        /// </summary>
        Enable = 0,
        Area,
        Room,
        Zone,
        TriggerZonesBitmask,
        MotionDetectionCommand,
        CentralOnCommand,
        CentralOffCommand,
        RepeatMessage,
        RtcSync
    }
}
