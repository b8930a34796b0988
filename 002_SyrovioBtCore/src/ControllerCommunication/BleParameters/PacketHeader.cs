/*
 * Defines header positions, flag masks and value enums shared by property packets. Each
 * PropertyReadFlags mask equals 1 shifted by the PropertyFlagsIndex of the same flag; for example
 * LastPacketIndicator at index 3 gives 0x08.
 */
using System;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    /// <summary>
    /// Declaration of packet header enums.
    /// </summary>

    public enum PropertyHeaderIndexes
    {
        /// <summary>
        /// TopicId and PropertyId take positions 0 and 1, pairing a TopicIds value with a member of
        /// the property id enum named after that topic.
        /// </summary>
        TopicId = 0,
        PropertyId,
        Flags,
        PackageSize,
        Address,
    }

    [Flags]
    public enum PropertyReadFlags
    {
        ReadRights = 0x01,
        Validity = 0x02,
        Implementation = 0x04,
        LastPacketIndicator = 0x08,
    }

    public enum StopConditions
    {
        ZeroDetected = 0,
        None = 1,
    }

    public enum ParameterLockMode
    {
        Unlock = 0,
        LockToOnlyApp = 1
    }

    public enum PropertyFlagsIndex
    {
        ReadOnly_Select_Write,
        ContentValidity,
        PropertyImplementated,
        LastPacketIndicator,
    }

    public enum TerminatingFlag
    {
        NoMoreData,
        MoreDataToRead,
    }
    public enum ParameterMode
    {
        Poti = 0,
        App = 1,
    }

    public enum PropertyType : byte
    {
        Short,
        Medium,
        Long,
    }

    /// <summary>
    /// Runs 0–18 with Reserved0 holding 0, so ControllerInfo is 1 and DaliParameters is 18.
    /// </summary>
    public enum TopicIds : byte
    {
        Reserved0,
        ControllerInfo,
        ControllerActionState,
        ConfigurationInfo,        
        ConfigurationParameter,
        ConfigurationParameterExtended,
        ConfigurationParameterInternal,
        LiveData,
        FirmwareUpdater,
        CurvesTimers,
        Production,
        Network,
        RtcTime,
        Scenes,
        SecureAuthentication,
        ConnectedDevicesInfo,
        Swarm,
        Mucota,
        DaliParameters,
    }
}
