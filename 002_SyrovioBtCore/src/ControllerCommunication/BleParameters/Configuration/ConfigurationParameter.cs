/*
 * Holds configuration value enums and the positions in the extended configuration record. Four of
 * the value enums carry DataContract and EnumMember attributes, so a data contract serializer
 * writes their member names under the given contract name. Renaming one of their members changes
 * serialized data, while renaming the C# type does not.
 */
using System.Runtime.Serialization;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    /// <summary>
    /// Positions 0, 2, 3 and 5 leave two slots each for SwitchOffDelayTime and RegulationValue;
    /// they differ from the sequential ids in ConfigurationParameterPropertyIdExtendedPropertyIds.
    /// </summary>
    public enum ConfigurationParameterPropertyIdExtendedPropertyIndexs : byte
    {
        SwitchOffDelayTime = 0,
        MotionDetection = 2,
        RegulationValue = 3,
        DayLightRegulation = 5,
    }

    [DataContract(Name = "DeviceModes", Namespace = "http://schemas.example/2017/03/LUXeye")]
    public enum DeviceModes
    {
        [EnumMember]
        Normal = 0,

        [EnumMember]
        PresentationMode = 1,
    }

    /// <summary>
    /// The contract name PushButtonBehaviour drops the type's trailing s, as TwDetectionMode does
    /// for TwDetectionModes.
    /// </summary>
    [DataContract(Name = "PushButtonBehaviour", Namespace = "http://schemas.example/2017/03/LUXeye")]
    public enum PushButtonBehaviours
    {
        [EnumMember]
        OnOff = 0,

        [EnumMember]
        OnOffDimming = 1,

        [EnumMember]
        On = 2,

        [EnumMember]
        OnOffDimStartStopLr = 3,

        [EnumMember]
        OnOffDimG1G2 = 4,

        [EnumMember]
        OnOffDimG1G2withStartStopLr = 5,
    }

    [DataContract(Name = "StatesAfterFailure", Namespace = "http://schemas.example/2017/03/LUXeye")]
    public enum StatesAfterFailure
    {
        [EnumMember]
        Off = 0,

        [EnumMember]
        On = 1,

        [EnumMember]
        LastState = 2,

        [EnumMember]
        StandBy = 3,
    }

    public enum SwitchOnModeState
    {
        LastState = 0,
        Level = 1,
    }

    [DataContract(Name = "TwDetectionMode", Namespace = "http://schemas.example/2017/03/LUXeye")]
    public enum TwDetectionModes
    {
        [EnumMember]
        NotPresent = 0,

        [EnumMember]
        Present = 1,

        [EnumMember]
        Automatic = 2,
    }
}
