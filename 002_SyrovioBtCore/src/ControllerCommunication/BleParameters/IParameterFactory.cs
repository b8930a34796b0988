/*
 * Declares how callers obtain parameter objects, next to the IPcsParameterHandler that reads and
 * writes them. Generic parameters come from a property id enum, optionally seeded with a value.
 * The other creators return dedicated types for configuration pages, firmware transfer, network
 * nodes, scenes, authentication, time and group settings. Index arguments are plain bytes, and
 * nothing in this contract limits their range.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.ControllerInfo;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.FirmwareUpdate;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.LiveData;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Swarm;
using Syrovio.Bt.Core.Models;
using System;
using Newtonsoft.Json;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    public interface IParameterFactory
    {
        IPcsParameterHandler ParameterHandler { get; }

        /// <summary>
        /// Takes System.Enum, so any enum type compiles here; every property id enum starts at 0,
        /// so a numeric value alone does not tell topics apart.
        /// </summary>
        PcsParameter<T> CreateParameter<T>(Enum propertyId);

        PcsParameter<T> CreateParameter<T>(Enum propertyId, T value);

        ConfigurationByteParametersPage CreateConfigurationByteParametersPage();

        Configuration2ByteParametersPage CreateConfiguration2ByteParametersPage();

        ConfigurationExtendedParametersPage CreateConfigurationExtendedParametersPage();

        BleParameters.LiveData.LiveDataPageParameter CreateLiveDataPage();

        SwarmConfigurationBulk CreateSwarmConfigurationPage();

        GearFailureLevel CreateGearFailureLevelParameter(byte initValue);

        GearPowerOnLevel CreateGearPowerOnLevelParameter(byte initValue);

        ControllerErrors CreateControllerErrorsParameter();

        StatusPackage CreateStatusPackageParameter();

        /// <summary>
        /// The callback has the same EventHandler&lt;PackageTransmissionEventArgs&gt; type as
        /// IPcsParameterHandler.LongCharacteristicPackageSent, so one progress handler can serve
        /// both.
        /// </summary>
        FileDataPackage CreateFileDataPackageParameter(byte[] data, EventHandler<PackageTransmissionEventArgs> longCharacteristicPackageSentCallback);

        FileInfoPackage CreateFileInfoPackageParameter();

        FileInfoExtendedPackage CreateFileInfoExtendedPackageParameter();

        UserPasswordParameter CreateUserPasswordParameter();

        AdminPasswordParameter CreateAdminPasswordParameter();

        /// <summary>
        /// Only ControllerInfoPropertyIds values fit here, whose version members are HwVersion 2
        /// and FwVersion 3; the configuration enum's HwVersion 26 and FirmwareVersion 27 cannot be
        /// passed.
        /// </summary>
        VersionParameter CreateVersionParameter(ControllerInfoPropertyIds propertyId);

        ControllerSynch CreateControllerSynchParameter(byte zIndex);

        ControllerDescription CreateControllerDescriptionParameter(byte zIndex);

        ControllerName CreateControllerNameParameter(byte zIndex);

        NetworkData CreateNetworkDataParameter();

        ControllersList CreateControllersListParameter(byte zIndex);

        /// <summary>
        /// The peripheral creators add gIndex to zIndex; the Network index enums likewise put
        /// ZIndex at 0 and GIndex at 1.
        /// </summary>
        PeripheralName CreatePeripheralNameParameter(byte zIndex, byte gIndex);

        PeripheralInfo CreatePeripheralInfoParameter(byte zIndex, byte gIndex);

        PeripheralData CreatePeripheralDataParameter(byte zIndex, byte gIndex);

        PeripheralModelId CreatePeripheralModelIdParameter(byte zIndex, byte gIndex);

        GroupData CreateGroupDataParameter(byte zIndex);

        RemoveNode CreateRemoveNodeParameter(byte zIndex, byte gIndex);

        CreateNetwork CreateCreateNetworkParameter();

        JoiningState CreateJoiningState();

        /// <summary>
        /// panid is a ushort, matching the two positions NetworkDataIndexes leaves for Panid (2–3)
        /// before Epid at 4.
        /// </summary>
        JoinNetwork CreateJoinNetwork(ushort panid, byte channelId);

        /// <summary>
        /// ScenesPropertyIds has six data pages, ScenesDataPage1 to ScenesDataPage6 at ids 24–29.
        /// </summary>
        ScenesDataPage CreateControllerScenesPageDataParameter(byte index);

        ScenesMetadataParameter CreateScenesMetadataParameter();

        /// <summary>
        /// These creators pair by name with SecureAuthenticationPropertyIds GetChallenge 0 and
        /// SendResponse 1; both take a UserType, and the response also carries crnonce as a ulong
        /// and hash as bytes.
        /// </summary>
        GetChallengePackage CreateGetChallengePackage(UserType userType, ulong tokenValue);

        SendChallengeResponsePackage CreateSendChallengeResponsePackage(UserType userType, ulong crnonce, byte[] hash);

        RtcLocalTime CreateRtcLocalTimeParameter();

        FieldDeviceManager CreateEcgDevicesManager(IBleController bleController);

        InputDevicesManager CreateInpDevicesManager(ControllerTypes controllerType);

        HclCurvesTimersManager CreateHclCurvesTimersManager();

        TimersManager CreateTimersManager();

        RtcTime CreateRtcTime();

        ControllerHclState CreateControllerHclState();

        /// <summary>
        /// The ids with matching names are GroupMembership1 and GroupMembership2 (9, 10) and
        /// GroupNameId1Lsb to GroupNameId15Msb (11–40); any other value of the enum also compiles.
        /// </summary>
        GroupMembershipBase CreateGroupMembership(ConnectedDevicesInfoPropertyIds id);

        GroupNameBase CreateGroupName(ConnectedDevicesInfoPropertyIds id);

        BallastGroup CreateBallastGroup();

        /// <summary>
        /// Each per-group creator takes one array of initial values; only the daylight regulation
        /// one takes bool[], and its id sits in the extended enum (DayLightRegulationGroups 4), not
        /// beside SwitchOnModeGroups 16.
        /// </summary>
        SwitchOnModeGroups CreateSwitchOnModeGroups(byte[] initValues);

        DayLightRegulationGroups CreateDayLightRegulationGroups(bool[] initValues);

        SwitchOnLevelGroups CreateSwitchOnLevelGroups(byte[] initValues);

        DayLightRegulationOffsetGroups CreateDayLightRegulationOffsetGroups(byte[] initValues);

        StandbyLevelGroups CreateStandbyLevelGroups(byte[] initValues);

        MinLightLevelGroups CreateMinLightLevelGroups(byte[] initValues);

        MaxLightLevelGroups CreateMaxLightLevelGroups(byte[] initValues);

        ScenesGroupcastDataPage CreateScenesGroupcastDataPage();

        RecallScene CreateRecallScene();

        LightStatusGroups CreateLightStatusGroups();
    }
}
