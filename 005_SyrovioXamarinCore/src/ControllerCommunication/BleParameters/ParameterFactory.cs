/*
 * Turns one BLE device into a single parameter handler and builds parameter objects that all talk
 * to the controller through that handler. Most Create methods construct a specific parameter class
 * and pass along the handler plus any index arguments unchanged. The generic CreateParameter
 * overloads derive the metadata themselves. The topic comes from the runtime enum type of the
 * property id. The property type, stop condition and size come from the value type T and the enum
 * member's name. They then wrap that metadata in a PcsParameter<T>.
 */
using System;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.FirmwareUpdate;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Scenes;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
    /// <summary>
    /// Implements IParameterFactory, so callers can obtain parameters without knowing the handler
    /// type.
    /// </summary>
    public class ParameterFactory : IParameterFactory
    {
        /// <summary>
        /// A null device is rejected here, so every parameter built later has a handler backed by a
        /// real device.
        /// </summary>
        public ParameterFactory(IDevice bleDevice)
        {
            if (bleDevice == null)
                throw new ArgumentNullException("bleDevice");

            // Created once per factory, so every parameter from this instance shares this handler.
            this.ParameterHandler = new PcsParameterHandler(bleDevice, null);
        }

        /// <summary>
        /// Set only in the constructor and handed to every parameter this factory creates.
        /// </summary>
        private readonly IPcsParameterHandler ParameterHandler;

        public AdminPasswordParameter CreateAdminPasswordParameter()
        {
            return new AdminPasswordParameter(this.ParameterHandler);
        }

        public UserPasswordParameter CreateUserPasswordParameter()
        {
            return new UserPasswordParameter(this.ParameterHandler);
        }

        public ControllerErrors CreateControllerErrorsParameter()
        {
            return new ControllerErrors(this.ParameterHandler);
        }

        public RtcTime CreateRtcTimeParameter()
        {
            return new RtcTime(this.ParameterHandler);
        }

        public StatusPackage CreateStatusPackageParameter()
        {
            return new StatusPackage(this.ParameterHandler);
        }

        public FileDataPackage CreateFileDataPackageParameter(byte[] data, EventHandler<PackageTransmissionEventArgs> longCharacteristicPackageSentCallback)
        {
            return new FileDataPackage(this.ParameterHandler, data, longCharacteristicPackageSentCallback);
        }

        public FileInfoPackage CreateFileInfoPackageParameter()
        {
            return new FileInfoPackage(this.ParameterHandler);
        }

        /// <summary>
        /// Metadata is built inline here: the ControllerInfo topic, the enum value cast to a byte
        /// as the property id, Short type, the enum member name as display name, no stop condition,
        /// and a package size of 8.
        /// </summary>
        public VersionParameter CreateVersionParameter(ControllerInfoPropertyIds propertyId)
        {
            return new VersionParameter(
                new ParameterMetaData(TopicIds.ControllerInfo, (byte)propertyId, PropertyType.Short, propertyId.ToString(), StopCondition.None, 0x08),
                this.ParameterHandler);
        }

        public ScenesMetadataParameter CreateScenesMetadataParameter()
        {
            return new ScenesMetadataParameter(this.ParameterHandler);
        }

        public LiveDataPageParameter CreateLiveDataPage()
        {
            return new LiveDataPageParameter(this.ParameterHandler);
        }

        public ConfigurationByteParametersPage CreateConfigurationByteParametersPage()
        {
            return new ConfigurationByteParametersPage(this.ParameterHandler);
        }

        public Configuration2ByteParametersPage CreateConfiguration2ByteParametersPage()
        {
            return new Configuration2ByteParametersPage(this.ParameterHandler);
        }

        public ConfigurationExtendedParametersPage CreateConfigurationExtendedParametersPage()
        {
            return new ConfigurationExtendedParametersPage(this.ParameterHandler);
        }

        /// <summary>
        /// The zIndex is not checked here and is handed straight to ControllerSynch; the other
        /// zIndex-taking methods below pass it on the same way.
        /// </summary>
        public ControllerSynch CreateControllerSynchParameter(byte zIndex)
        {
            return new ControllerSynch(this.ParameterHandler, zIndex);
        }

        public ControllerDescription CreateControllerDescriptionParameter(byte zIndex)
        {
            return new ControllerDescription(this.ParameterHandler, zIndex);
        }

        public ControllerName CreateControllerNameParameter(byte zIndex)
        {
            return new ControllerName(this.ParameterHandler, zIndex);
        }

        public NetworkData CreateNetworkDataParameter()
        {
            return new NetworkData(this.ParameterHandler);
        }

        public ControllersList CreateControllersListParameter(byte zIndex)
        {
            return new ControllersList(this.ParameterHandler, zIndex);
        }

        /// <summary>
        /// Both indices are forwarded as given; the peripheral, remove-node and model-id methods
        /// follow the same pattern.
        /// </summary>
        public PeripheralName CreatePeripheralNameParameter(byte zIndex, byte gIndex)
        {
            return new PeripheralName(this.ParameterHandler, zIndex, gIndex);
        }

        public PeripheralInfo CreatePeripheralInfoParameter(byte zIndex, byte gIndex)
        {
            return new PeripheralInfo(ParameterHandler, zIndex, gIndex);
        }

        public PeripheralData CreatePeripheralDataParameter(byte zIndex, byte gIndex)
        {
            return new PeripheralData(ParameterHandler, zIndex, gIndex);
        }

        public PeripheralModelId CreatePeripheralModelIdParameter(byte zIndex, byte gIndex)
        {
            return new PeripheralModelId(ParameterHandler, zIndex, gIndex);
        }

        public GroupData CreateGroupDataParameter(byte zIndex)
        {
            return new GroupData(ParameterHandler, zIndex);
        }

        public RemoveNode CreateRemoveNodeParameter(byte zIndex, byte gIndex)
        {
            return new RemoveNode(ParameterHandler, zIndex, gIndex);
        }

        public CreateNetwork CreateCreateNetworkParameter()
        {
            return new CreateNetwork(this.ParameterHandler);
        }

        /// <summary>
        /// Always built with 0 and NodeType.Controller; callers cannot choose either value through
        /// this method.
        /// </summary>
        public JoiningState CreateJoiningState()
        {
            return new JoiningState(this.ParameterHandler, 0, NodeType.Controller);
        }

        /// <summary>
        /// The arguments are swapped on the way through: this method takes panid first, but
        /// JoinNetwork receives channelId first.
        /// </summary>
        public JoinNetwork CreateJoinNetwork(ushort panid, byte channelId)
        {
            return new JoinNetwork(this.ParameterHandler, channelId, panid);
        }

        public ScenesDataPage CreateControllerScenesPageDataParameter(byte index)
        {
            return new ScenesDataPage(this.ParameterHandler, index);
        }

        /// <summary>
        /// Creates a generic parameter
        /// </summary>
        /// <typeparam name="T">Expected parameter size</typeparam>
        /// <param name="propertyId">Property id</param>
        /// <returns>New PcsParameter instance</returns>
        public PcsParameter<T> CreateParameter<T>(Enum propertyId)
        {
            // Return the correct type of parameter
            if (typeof(T) == typeof(String))
                return this.CreateStringParameter(propertyId, string.Empty) as PcsParameter<T>;

            // Non-string types start from default(T), such as 0 for numbers or null for byte[].
            // Strings are routed above so they start from string.Empty instead of null; the `as`
            // cast there always succeeds because T is string in that branch.
            return this.CreateParameter<T>(propertyId, default(T));
        }

        /// <summary>
        /// Generates a new PCS string parameter
        /// </summary>
        /// <param name="propertyId">Property id</param>
        /// <param name="value">String property value</param>
        /// <returns>New PcsParameter instance</returns>
        private PcsParameter<string> CreateStringParameter(Enum propertyId, string value)
        {
            // Delegates to the public overload with T fixed to string, so string parameters get
            // the same topic lookup and metadata rules as every other type.
            return CreateParameter<string>(propertyId, value);
        }

        /// <summary>
        /// Generates a new PCS parameter
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyId">Property id</param>
        /// <param name="value">Value</param>
        /// <returns>New PcsParameter instance</returns>
        public PcsParameter<T> CreateParameter<T>(Enum propertyId, T value)
        {
            // Get topic id depending on property id
            TopicIds topicId = ParameterFactory.GetTopicId(propertyId);

            // GetTopicId throws InvalidOperationException if the enum type is not one of its
            // mapped types, so no parameter is created for an unknown id family.
            return CreateParameter<T>(topicId, propertyId, value);
        }

        /// <summary>
        /// Generates a new PCS parameter
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="topicId">Topic id offset</param>
        /// <param name="propertyId">Property id</param>
        /// <param name="value">parameter value</param>
        /// <returns>New PcsParameter instance</returns>
        private PcsParameter<T> CreateParameter<T>(TopicIds topicId, Enum propertyId, T value)
        {
            // Worked cases: T = string with a member name ending in "Description" gives Long type,
            // null-terminated stop, size 12. Any other string gives Medium type, null-terminated
            // stop, size 8. T = byte[] gives Medium type, no stop, size 8. Any other T, such as
            // ushort, gives Short type, no stop, size 8.
            bool isString = typeof(T) == typeof(string);
            bool isBuffer = typeof(T) == typeof(byte[]);
            // The check uses the enum member's name text, so renaming an enum member changes the
            // property type and size sent to the controller.
            bool isStringDescription = isString && propertyId.ToString().EndsWith("Description");

            // Compute stop condition, if required.
            StopCondition stopCondition = isString ? StopCondition.NullTerminatedString : StopCondition.None;

            // Compute property type
            PropertyType type = isString ? (isStringDescription ? PropertyType.Long : PropertyType.Medium) : (isBuffer ? PropertyType.Medium : PropertyType.Short);

            // Compute max size based on type
            int maxSize = isStringDescription ? ParameterMetaData.LongPropertyMaxPayloadSize : 8;

            // Convert the given Enum to a byte. The given enum values must be specified like byte values
            byte propertyIdInt = (byte)Convert.ChangeType(propertyId, typeof(byte));

            // Create metadata for this property and resolve its connection
            var metaData = new ParameterMetaData(topicId, propertyIdInt, type, propertyId.ToString(), stopCondition, (byte)maxSize);
            // The shared factory handler is used, so generic parameters use the same device
            // connection as the typed ones above.
            IPcsParameterHandler connection = this.ParameterHandler;

            // The initial value is stored in the parameter only; nothing is read from or written
            // to the device until GetAsync or SetAsync is called.
            return new PcsParameter<T>(metaData, connection, value);
        }

        /// <summary>
        /// Maps custom topic id to its specific enumeration type
        /// </summary>
        /// <param name="propertyId"></param>
        /// <returns></returns>
        private static TopicIds GetTopicId(Enum propertyId)
        {
            // The exact runtime enum type is compared, so a value must be typed as one of the
            // listed enums; a boxed integer or an unlisted enum ends in the exception below.
            Type type = propertyId.GetType();

            TopicIds topicId;

            // Each enum type maps to exactly one topic. Supporting a new property family needs a
            // new branch here, or CreateParameter throws for it.
            if (type == typeof(ControllerInfoPropertyIds))
                topicId = TopicIds.ControllerInfo;
            else if (type == typeof(ControllerStatePropertyIds))
                topicId = TopicIds.DeviceAction;
            else if (type == typeof(ConfigurationInfoPropertyIds))
                topicId = TopicIds.ConfigurationInfo;
            else if (type == typeof(ConfigurationParameterPropertyIds))
                topicId = TopicIds.ConfigurationParameter;
            else if (type == typeof(ConfigurationParameterPropertyIdExtendedPropertyIds))
                topicId = TopicIds.ConfigurationParameterExtended;
            else if (type == typeof(ConfigurationParameterInternalPropertyIds))
                topicId = TopicIds.ConfigurationParameterInternal;
            else if (type == typeof(LiveDataPropertyIds))
                topicId = TopicIds.LiveData;
            else if (type == typeof(FirmwarePropertyIds))
                topicId = TopicIds.FirmwareUpdater;
            else if (type ==  typeof(ProductionPropertyIds))
                topicId = TopicIds.Production;
            else if (type == typeof(NetworkPropertyIds))
                topicId = TopicIds.Network;
            else if (type == typeof(ScenesPropertyIds))
                topicId = TopicIds.Scenes;
            else
                throw new InvalidOperationException();

            // The returned topic becomes the first field of the parameter's metadata, alongside
            // the byte property id taken from the same enum value.
            return topicId;
        }
    }
}
