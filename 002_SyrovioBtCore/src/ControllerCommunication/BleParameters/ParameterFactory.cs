/*
 * Builds the parameter objects used to read and write settings on one BLE controller. Every one of
 * them is bound to a single PcsParameterHandler, which the constructor makes from that device.
 * Most methods are thin wrappers that pass the shared handler, plus any initial values, indices,
 * ids or callbacks, straight to a constructor without checking them. The generic CreateParameter
 * path instead works out the metadata itself: GetTopicId maps the enum type of the property id to
 * a topic, and the value type picks the property type, stop condition and package size. Since all
 * created parameters share one handler, they all reach the device through it.
 */
using System;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.ControllerInfo;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.FirmwareUpdate;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.LiveData;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Rtc;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.SecureAuthentication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Swarm;
using Syrovio.Bt.Core.Models;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    public class ParameterFactory : IParameterFactory
    {
        /// <summary>
        /// Created once per factory and handed to every parameter built here; it is readonly, so
        /// all of them keep using the same instance for the factory's lifetime.
        /// </summary>
        private readonly IPcsParameterHandler _parameterHandler;

        /// <summary>
        /// Exposes that same shared handler, so callers that talk to it directly go through the
        /// instance the parameters use.
        /// </summary>
        public IPcsParameterHandler ParameterHandler
        {
            get { return _parameterHandler; }
        }


        /// <summary>
        /// The null check runs before the handler is built, so a null device fails here with an
        /// ArgumentNullException naming bleDevice instead of surfacing later inside the handler or
        /// a parameter.
        /// </summary>
        public ParameterFactory(IDevice bleDevice)
        {
            if (bleDevice == null)
            {
                throw new ArgumentNullException(nameof(bleDevice));
            }

            _parameterHandler = new PcsParameterHandler(bleDevice);
        }

        /// <summary>
        /// Parameters that need nothing beyond the handler, like this one, are created fresh on
        /// each call; the factory keeps no cache, so two calls give two separate objects.
        /// </summary>
        public ControllerHclState CreateControllerHclState()
        {
            return new ControllerHclState(_parameterHandler);
        }

        public ScenesGroupcastDataPage CreateScenesGroupcastDataPage()
        {
            return new ScenesGroupcastDataPage(_parameterHandler);
        }

        public RecallScene CreateRecallScene()
        {
            return new RecallScene(_parameterHandler);
        }
        
        public LightStatusGroups CreateLightStatusGroups()
        {
            return new LightStatusGroups(_parameterHandler);
        }

        public AdminPasswordParameter CreateAdminPasswordParameter()
        {
            return new AdminPasswordParameter(_parameterHandler);
        }

        /// <summary>
        /// The group arrays given to this and the following group factories are forwarded as they
        /// are, with no copy and no length or range check in this class.
        /// </summary>
        public SwitchOnModeGroups CreateSwitchOnModeGroups(byte[] initValues)
        {
            return new SwitchOnModeGroups(_parameterHandler, initValues);
        }

        /// <summary>
        /// Takes a bool per group, unlike the byte arrays used by the neighbouring group factories.
        /// </summary>
        public DayLightRegulationGroups CreateDayLightRegulationGroups(bool[] initValues)
        {
            return new DayLightRegulationGroups(_parameterHandler, initValues);
        }

        public SwitchOnLevelGroups CreateSwitchOnLevelGroups(byte[] initValues)
        {
            return new SwitchOnLevelGroups(_parameterHandler, initValues);
        }

        public DayLightRegulationOffsetGroups CreateDayLightRegulationOffsetGroups(byte[] initValues)
        {
            return new DayLightRegulationOffsetGroups(_parameterHandler, initValues);
        }

        public StandbyLevelGroups CreateStandbyLevelGroups(byte[] initValues)
        {
            return new StandbyLevelGroups(_parameterHandler, initValues);
        }

        public MinLightLevelGroups CreateMinLightLevelGroups(byte[] initValues)
        {
            return new MinLightLevelGroups(_parameterHandler, initValues);
        }

        public MaxLightLevelGroups CreateMaxLightLevelGroups(byte[] initValues)
        {
            return new MaxLightLevelGroups(_parameterHandler, initValues);
        }

        public UserPasswordParameter CreateUserPasswordParameter()
        {
            return new UserPasswordParameter(_parameterHandler);
        }

        public ControllerErrors CreateControllerErrorsParameter()
        {
            return new ControllerErrors(_parameterHandler);
        }

        public RtcLocalTime CreateRtcLocalTimeParameter()
        {
            return new RtcLocalTime(_parameterHandler);
        }

        /// <summary>
        /// A single byte sets the starting value, rather than an array as for the group parameters.
        /// </summary>
        public GearFailureLevel CreateGearFailureLevelParameter(byte initValue)
        {
            return new GearFailureLevel(_parameterHandler, initValue);
        }

        public GearPowerOnLevel CreateGearPowerOnLevelParameter(byte initValue)
        {
            return new GearPowerOnLevel(_parameterHandler, initValue);
        }

        /// <summary>
        /// The manager receives the controller as well as the shared handler.
        /// </summary>
        public FieldDeviceManager CreateEcgDevicesManager(IBleController bleController)
        {
            return new FieldDeviceManager(_parameterHandler, bleController);
        }

        /// <summary>
        /// The controller type is forwarded alongside the handler.
        /// </summary>
        public InputDevicesManager CreateInpDevicesManager(ControllerTypes controllerType)
        {
            return new InputDevicesManager(_parameterHandler, controllerType);
        }

        public HclCurvesTimersManager CreateHclCurvesTimersManager()
        {
            return new HclCurvesTimersManager(this._parameterHandler);
        }

        public TimersManager CreateTimersManager()
        {
            return new TimersManager(this._parameterHandler);
        }

        public RtcTime CreateRtcTime()
        {
            return new RtcTime(this._parameterHandler);
        }

        public StatusPackage CreateStatusPackageParameter()
        {
            return new StatusPackage(_parameterHandler);
        }

        /// <summary>
        /// Both the file bytes and the callback are passed unchanged to the package; when the
        /// callback is raised is up to FileDataPackage.
        /// </summary>
        public FileDataPackage CreateFileDataPackageParameter(byte[] data, EventHandler<PackageTransmissionEventArgs> longCharacteristicPackageSentCallback)
        {
            return new FileDataPackage(_parameterHandler, data, longCharacteristicPackageSentCallback);
        }

        public FileInfoPackage CreateFileInfoPackageParameter()
        {
            return new FileInfoPackage(_parameterHandler);
        }
        

        public FileInfoExtendedPackage CreateFileInfoExtendedPackageParameter()
        {
            return new FileInfoExtendedPackage(_parameterHandler);
        }

        public VersionParameter CreateVersionParameter(ControllerInfoPropertyIds propertyId)
        {
            // The metadata is built by hand: the ControllerInfo topic, the enum value cast to a
            // byte as the property id, the Short type, the enum name, no stop condition and a
            // package size of 8. These match what CreateParameter derives for a value that is
            // neither a string nor a byte array, but the result here is a VersionParameter.
            var parameterMetaData = new ParameterMetaData(TopicIds.ControllerInfo, (byte)propertyId, PropertyType.Short, propertyId.ToString(), StopConditions.None, 8);

            return new VersionParameter(parameterMetaData, _parameterHandler);
        }

        public ScenesMetadataParameter CreateScenesMetadataParameter()
        {
            return new ScenesMetadataParameter(_parameterHandler);
        }

        public LiveDataPageParameter CreateLiveDataPage()
        {
            return new LiveDataPageParameter(_parameterHandler);
        }
        
        public SwarmConfigurationBulk CreateSwarmConfigurationPage()
        {
            return new SwarmConfigurationBulk(_parameterHandler);
        }

        /// <summary>
        /// UserType and Token are set by the object initializer, so they are assigned after the
        /// constructor has run with only the handler.
        /// </summary>
        public GetChallengePackage CreateGetChallengePackage(UserType userType, ulong tokenValue)
        {
            return new GetChallengePackage(_parameterHandler) { UserType = userType, Token = tokenValue };
        }

        /// <summary>
        /// Same pattern: user type, hash bytes and nonce are assigned through the initializer once
        /// the package exists.
        /// </summary>
        public SendChallengeResponsePackage CreateSendChallengeResponsePackage(UserType userType, ulong crNonce, byte[] hash)
        {
            return new SendChallengeResponsePackage(_parameterHandler) { UserType = userType, HashBytes = hash, CrNonce = crNonce };
        }

        public DateTimeUtc CreateDateTimeUtc()
        {
            return new DateTimeUtc(_parameterHandler);
        }

        public BallastGroup CreateBallastGroup()
        {
            return new BallastGroup(_parameterHandler);
        }

        /// <summary>
        /// The property id chooses which membership entry the object stands for; the name objects
        /// below take the same id enum.
        /// </summary>
        public GroupMembershipBase CreateGroupMembership(ConnectedDevicesInfoPropertyIds id)
        {
            return new GroupMembershipBase(_parameterHandler, id);
        }

        public GroupNameBase CreateGroupName(ConnectedDevicesInfoPropertyIds id)
        {
            return new GroupNameBase(_parameterHandler, id);
        }

        /// <summary>
        /// The three configuration pages are created the same way, each only from the shared
        /// handler.
        /// </summary>
        public ConfigurationByteParametersPage CreateConfigurationByteParametersPage()
        {
            return new ConfigurationByteParametersPage(this._parameterHandler);
        }

        public Configuration2ByteParametersPage CreateConfiguration2ByteParametersPage()
        {
            return new Configuration2ByteParametersPage(this._parameterHandler);
        }

        public ConfigurationExtendedParametersPage CreateConfigurationExtendedParametersPage()
        {
            return new ConfigurationExtendedParametersPage(this._parameterHandler);
        }

        /// <summary>
        /// zIndex is forwarded as given; no bounds check happens here, here or in the other indexed
        /// factories.
        /// </summary>
        public ControllerSynch CreateControllerSynchParameter(byte zIndex)
        {
            return new ControllerSynch(_parameterHandler, zIndex);
        }

        public ControllerDescription CreateControllerDescriptionParameter(byte zIndex)
        {
            return new ControllerDescription(_parameterHandler, zIndex);
        }

        public ControllerName CreateControllerNameParameter(byte zIndex)
        {
            return new ControllerName(_parameterHandler, zIndex);
        }

        public NetworkData CreateNetworkDataParameter()
        {
            return new NetworkData(_parameterHandler);
        }

        public ControllersList CreateControllersListParameter(byte zIndex)
        {
            return new ControllersList(_parameterHandler, zIndex);
        }

        /// <summary>
        /// Peripheral objects are addressed by two indices, zIndex then gIndex, passed to the
        /// constructor in that order.
        /// </summary>
        public PeripheralName CreatePeripheralNameParameter(byte zIndex, byte gIndex)
        {
            return new PeripheralName(_parameterHandler, zIndex, gIndex);
        }

        public PeripheralInfo CreatePeripheralInfoParameter(byte zIndex, byte gIndex)
        {
            return new PeripheralInfo(_parameterHandler, zIndex, gIndex);
        }

        public PeripheralData CreatePeripheralDataParameter(byte zIndex, byte gIndex)
        {
            return new PeripheralData(_parameterHandler, zIndex, gIndex);
        }

        public PeripheralModelId CreatePeripheralModelIdParameter(byte zIndex, byte gIndex)
        {
            return new PeripheralModelId(_parameterHandler, zIndex, gIndex);
        }
        


        /// <summary>
        /// Group data is addressed by zIndex alone, unlike the peripheral objects.
        /// </summary>
        public GroupData CreateGroupDataParameter(byte zIndex)
        {
            return new GroupData(_parameterHandler, zIndex);
        }

        public RemoveNode CreateRemoveNodeParameter(byte zIndex, byte gIndex)
        {
            return new RemoveNode(_parameterHandler, zIndex, gIndex);
        }

        public CreateNetwork CreateCreateNetworkParameter()
        {
            return new CreateNetwork(_parameterHandler);
        }

        /// <summary>
        /// Always built with 0 and NodeType.Controller, so callers cannot choose these values
        /// through the factory.
        /// </summary>
        public JoiningState CreateJoiningState()
        {
            return new JoiningState(_parameterHandler, 0, NodeType.Controller);
        }

        /// <summary>
        /// The constructor receives channelId before panid, the reverse of this method's parameter
        /// order, so keep that mapping when changing either signature.
        /// </summary>
        public JoinNetwork CreateJoinNetwork(ushort panid, byte channelId)
        {
            return new JoinNetwork(_parameterHandler, channelId, panid);
        }
        
        public ScenesDataPage CreateControllerScenesPageDataParameter(byte index)
        {
            return new ScenesDataPage(_parameterHandler, index);
        }




        /// <summary>
        /// For strings the starting value is string.Empty rather than default(T), which would be
        /// null. The call goes through CreateStringParameter so the compiler sees
        /// PcsParameter&lt;string&gt;, and the as cast back to PcsParameter&lt;T&gt; succeeds
        /// because T is string in that branch. Every other T starts at default(T), for example 0
        /// for int.
        /// </summary>
        public PcsParameter<T> CreateParameter<T>(Enum propertyId)
        {
            if (typeof(T) == typeof(string))
            {
                return CreateStringParameter(propertyId, string.Empty) as PcsParameter<T>;
            }

            return CreateParameter<T>(propertyId, default(T));
        }

        /// <summary>
        /// Fixes T to string so the string path can call the generic overload with a typed value.
        /// </summary>
        private PcsParameter<string> CreateStringParameter(Enum propertyId, string value)
        {
            return CreateParameter(propertyId, value);
        }

        /// <summary>
        /// GetTopicId runs first, so an enum type it does not know throws InvalidOperationException
        /// before any metadata is made.
        /// </summary>
        public PcsParameter<T> CreateParameter<T>(Enum propertyId, T value)
        {
            TopicIds topicId = GetTopicId(propertyId);

            return CreateParameter(topicId, propertyId, value);
        }

        /// <summary>
        /// The value type decides the metadata. A string whose property id name ends in Description
        /// gets Long, ZeroDetected and size 12. Any other string gets Medium, ZeroDetected and 8. A
        /// byte array gets Medium, None and 8, and every other type gets Short, None and 8.
        /// </summary>
        private PcsParameter<T> CreateParameter<T>(TopicIds topicId, Enum propertyId, T value)
        {
            bool isStringValue = (typeof(T) == typeof(string));
            bool isByteArrayValue = (typeof(T) == typeof(byte[]));
            // The suffix test uses the enum member name, so renaming an id changes how its string
            // parameter is typed and sized.
            bool isLongStringValue = isStringValue && propertyId.ToString().EndsWith("Description");
            // Only string values get ZeroDetected as their stop condition.
            var stopCondition = (isStringValue ? StopConditions.ZeroDetected : StopConditions.None);
            var propertyType = (isStringValue ? (isLongStringValue ? PropertyType.Long : PropertyType.Medium) :
                                    (isByteArrayValue ? PropertyType.Medium : PropertyType.Short));
            int packageSize = (isLongStringValue ? 12 : 8);
            // Convert.ChangeType goes through the enum's IConvertible to a byte, so an underlying
            // value outside 0 to 255 throws OverflowException instead of wrapping.
            byte propertyIdByteValue = (byte)Convert.ChangeType(propertyId, typeof(byte));

            var parameterMetaData = new ParameterMetaData(topicId, propertyIdByteValue, propertyType, propertyId.ToString(),
                stopCondition, (byte)packageSize);

            var parameterHandler = _parameterHandler;

            return new PcsParameter<T>(parameterMetaData, parameterHandler, value);
        }


        /// <summary>
        /// Compares the exact runtime type of the enum value, with one branch per property id enum.
        /// A new id enum needs its own branch here, or CreateParameter will throw for it.
        /// </summary>
        private static TopicIds GetTopicId(Enum propertyId)
        {
            TopicIds topicId;
            var enumType = propertyId.GetType();

            if (enumType == typeof(ControllerInfoPropertyIds))
            {
                topicId = TopicIds.ControllerInfo;
            }
            else if (enumType == typeof(ControllerActionStatePropertyIds))
            {
                topicId = TopicIds.ControllerActionState;
            }
            else if (enumType == typeof(ConfigurationInfoPropertyIds))
            {
                topicId = TopicIds.ConfigurationInfo;
            }
            else if (enumType == typeof(ConfigurationParameterPropertyIds))
            {
                topicId = TopicIds.ConfigurationParameter;
            }
            else if (enumType == typeof(ConfigurationParameterPropertyIdExtendedPropertyIds))
            {
                topicId = TopicIds.ConfigurationParameterExtended;
            }
            else if (enumType == typeof(ConfigurationParameterInternalPropertyIds))
            {
                topicId = TopicIds.ConfigurationParameterInternal;
            }
            else if (enumType == typeof(LiveDataPropertyIds))
            {
                topicId = TopicIds.LiveData;
            }
            else if (enumType == typeof(FirmwarePropertyIds))
            {
                topicId = TopicIds.FirmwareUpdater;
            }
            else if (enumType == typeof(CurvesTimersPropertyIds))
            {
                topicId = TopicIds.CurvesTimers;
            }
            else if (enumType == typeof(ProductionPropertyIds))
            {
                topicId = TopicIds.Production;
            }
            else if (enumType == typeof(NetworkPropertyIds))
            {
                topicId = TopicIds.Network;
            }
            else if (enumType == typeof(RtcTimePropertyIds))
            {
                topicId = TopicIds.RtcTime;
            }
            else if (enumType == typeof(ScenesPropertyIds))
            {
                topicId = TopicIds.Scenes;
            }
            else if (enumType == typeof(SecureAuthenticationPropertyIds))
            {
                topicId = TopicIds.SecureAuthentication;
            }
            else if (enumType == typeof(ConnectedDevicesInfoPropertyIds))
            {
                topicId = TopicIds.ConnectedDevicesInfo;
            }
            else if (enumType == typeof(SwarmPropertyIds))
            {
                topicId = TopicIds.Swarm;
            }
            else
            {
                // Reached for any enum type not listed above; the exception carries no message.
                throw new InvalidOperationException();
            }

            return topicId;
        }
    }
}
