/*
 * Wraps one Bluetooth LE device as a lighting controller. It resolves the Prism event aggregator
 * and two data stores from the MvvmCross container, and builds every parameter, page and model
 * through one ParameterFactory bound to the device. Values move either one parameter at a time or
 * in batched pages, and page contents are copied into or out of the Configuration and LiveData
 * models with IsUpdated set. Device notifications come in through characteristic handlers:
 * firmware-updater topics are republished directly, and the rest are matched by reflection to a
 * model parameter, copied in and republished as typed events. Most operations that change
 * controller info finish by saving ControllerInfo to the known-controllers store, which is skipped
 * in demo mode, and many async methods report their duration to MethodTimeLogger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Scenes;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Xamarin.Core.ControllerCommunication.DemoMode.Devices;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Models;
using Syrovio.Xamarin.Core.Models.App;
using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Messages.App;
using PropertyType = Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.PropertyType;



namespace Syrovio.Xamarin.Core.ControllerCommunication.Controllers
{
    /// <summary>
    /// Each instance is bound to the IDevice passed to its main constructor. Every parameter, page
    /// and characteristic handler it creates reads and writes through that device, so controller
    /// state is held per device instance.
    /// </summary>
    public class BleController : IBleController
    {
        /// <summary>
        /// Only UpdateControllerInfoInDataStoreAsync uses this store, to save the current
        /// ControllerInfo.
        /// </summary>
        private readonly IKnownControllersDataStore _knownControllersDataStore;
        /// <summary>
        /// Used only to test whether a configuration name read from the controller matches a preset
        /// for the current configuration type.
        /// </summary>
        private readonly IConfigurationDataStore _configurationDataStore;

        /// <summary>
        /// Assigned once in the constructor from the device. Pages, models and single parameters
        /// all come from this factory, so they share its device binding.
        /// </summary>
        protected readonly IParameterFactory _parameterFactory;
        protected readonly IEventAggregator _eventAggregator;
        protected readonly IDevice _bleDevice;
        /// <summary>
        /// Gate for LoadConfigurationParametersFastAsync. It is set to true only after a full load
        /// succeeds, and from then on that method does nothing unless forceLoad is passed.
        /// </summary>
        protected bool AreParametersLoaded;
        /// <summary>
        /// ChangeFactoryNewStateAsync writes true to this parameter. IsProgrammed does not read it;
        /// it asks DeviceUtils about the device instead.
        /// </summary>
        private readonly PcsParameter<bool> _isProgrammed;
        /// <summary>
        /// EnableIsInNetworkStateAsync writes it and IsInNetwork reads its cached Value, so
        /// IsInNetwork reflects only what this parameter last held.
        /// </summary>
        private readonly PcsParameter<bool> _isInNetwork;

        /// <summary>
        /// Batch page for live data. LoadLiveDataPageFastAsync reads it in one request and then
        /// copies each field into the matching LiveData parameter.
        /// </summary>
        private LiveDataPageParameter LiveDataPage { get; }
        /// <summary>
        /// Each configuration page mirrors a subset of ConfigParameters. The Write*PageAsync
        /// methods copy from the model into the page and send it, and the Load*PageAsync methods
        /// fetch the page and copy it back into the model.
        /// </summary>
        private ConfigurationByteParametersPage ConfigurationByteParametersPage { get; }
        private Configuration2ByteParametersPage Configuration2ByteParametersPage { get; }
        private ConfigurationExtendedParametersPage ConfigurationExtendedParametersPage { get; }

        /// <summary>
        /// Main constructor; a null device throws. ControllerInfo has to be built before
        /// SupportsTunnableWhite is read, because that property reads Type through ControllerInfo.
        /// </summary>
        public BleController(IDevice bleDevice)
        {
            if (bleDevice == null)
                throw new ArgumentNullException(nameof(bleDevice));

            // Resolving through the MvvmCross container means the container must be set up before
            // any controller is constructed.
            _eventAggregator = GetService<IEventAggregator>();

            _knownControllersDataStore = GetService<IKnownControllersDataStore>();
            _configurationDataStore = GetService<IConfigurationDataStore>();

            Scenes = new List<Scene>();
            _bleDevice = bleDevice;

            var newControllerId = bleDevice.Id;
            // An empty string stands in when the device yields no display name, so Name is not
            // null after construction.
            var newControllerName = DeviceUtils.DisplayName(bleDevice) ?? string.Empty;
            var newControllerType = DeviceUtils.GetControllerType(bleDevice);

            // Demo mode depends only on the device's runtime type. It makes State report Demo and
            // stops every data-store write.
            IsDemoModeEnabled = bleDevice is ControllerMock;
            _parameterFactory = new ParameterFactory(bleDevice);

            ControllerInfo = new ControllerInfo(_parameterFactory)
            {
                Id = newControllerId,
                Type = newControllerType,
                Name = newControllerName
            };
            // The configuration proxy is created for the controller type found on the device.
            // ApplyAsync, the page writers and the page loaders all work on its ConfigParameters.
            Configuration = new ConfigurationParametersProxy(_parameterFactory, newControllerType);

            // No callback is passed for light state, so changes on that characteristic raise no
            // event from this class.
            LightState = new LightStateCharacteristicHandler(bleDevice, newControllerType, null);
            // Only one of Levels or LightLevel is created and the other stays null. Any code that
            // uses them must branch on SupportsTunnableWhite the same way StartNotificationsAsync
            // and StopNotifications do.
            if (SupportsTunnableWhite)
            {
                Levels = new LevelCharacteristicHandler(bleDevice, newControllerType, LevelNotificationCallback);
            }
            else
            {
                LightLevel = new LightLevelCharacteristicHandler(bleDevice, newControllerType, LightLevelNotificationCallback);
            }

            // Parameter-change notifications are handed to PropertyShortNotificationCallback,
            // which routes them into the model and onto events.
            ChangeNotification = new ConfigurationNotificationCharacteristicHandler(bleDevice,
                PropertyShortNotificationCallback);
            LiveData = new LiveData(_parameterFactory);

            Network = new Network(_parameterFactory);

            // This controller-level parameter is shared with the one-byte page:
            // LoadOneByteParametersPageAsync fills it from the page, and
            // WriteOneByteParametersPageAsync copies it into the page.
            PresentationMode =
                _parameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIds.PresentationMode);
            ErrorMuteFlags = _parameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.ErrorFilter);

            // The ParameterFactory property returns _parameterFactory, which is already assigned
            // above, so these pages are bound to the same device.
            ConfigurationByteParametersPage = ParameterFactory.CreateConfigurationByteParametersPage();
            Configuration2ByteParametersPage = ParameterFactory.CreateConfiguration2ByteParametersPage();
            ConfigurationExtendedParametersPage = ParameterFactory.CreateConfigurationExtendedParametersPage();
            LiveDataPage = ParameterFactory.CreateLiveDataPage();

            // The factory-new-state flag is created here but only written, by
            // ChangeFactoryNewStateAsync.
            _isProgrammed = _parameterFactory.CreateParameter<bool>(ControllerInfoPropertyIds.FactoryNewState);
            _isInNetwork = _parameterFactory.CreateParameter<bool>(ControllerInfoPropertyIds.IsInNetwork);
        }

        /// <summary>
        /// True only for DaliEcoBt and DaliBt. It decides between the Levels and LightLevel
        /// handlers and covers the same types as IsSupportedFastRead.
        /// </summary>
        public bool SupportsTunnableWhite =>
            Type == ControllerType.DaliEcoBt
            || Type == ControllerType.DaliBt;

        /// <summary>
        /// Builds the controller from the device first and then merges the given info over the
        /// device-derived values using SetControllerInfo's rules. The chained constructor still
        /// needs a non-null device, so passing null here throws ArgumentNullException.
        /// </summary>
        public BleController(ControllerInfo controllerInfo, IDevice bleDevice = null)
            : this(bleDevice)
        {
            SetControllerInfo(controllerInfo);
        }

        /// <summary>
        /// Used for tunable-white controllers. It publishes the LevelsData payload as received,
        /// without wrapping it with the controller the way the light-level callback does.
        /// </summary>
        private void LevelNotificationCallback(LevelsData levelsData)
        {
            var controllerLevelsChangedEvent = _eventAggregator.GetEvent<ControllerLevelsChangedEvent>();
            controllerLevelsChangedEvent.Publish(levelsData);
        }

        /// <summary>
        /// Sends the calibration command as a single boolean write through SendCommandAsync.
        /// </summary>
        public Task StartCalibrationAsync()
        {
            return SendCommandAsync(ControllerStatePropertyIds.StartCalibration);
        }

        /// <summary>
        /// Every service this class uses is resolved through this helper, so the lookup depends on
        /// the MvvmCross container having the type registered.
        /// </summary>
        protected TService GetService<TService>() where TService : class
        {
            return Mvx.Resolve<TService>();
        }

        #region BleController Properties

        /// <summary>
        /// These identity properties all read through to ControllerInfo, so SetControllerInfo and
        /// parameter reads change what they return.
        /// </summary>
        public Guid Id => ControllerInfo.Id;
        public string Name => ControllerInfo.Name;
        public string UserName => ControllerInfo.UserName;
        public string SerialNumber => ControllerInfo.SerialNumber;
        public ControllerType Type => ControllerInfo.Type;

        public IDevice BleDevice =>
            _bleDevice;

        public ControllerInfo ControllerInfo { get; }
        public ConfigurationParametersProxy Configuration { get; }

        #endregion

        /// <summary>
        /// Universal scene class that will be used by Configurator and App for temporary scene handling and loading controller 
        /// scenes from controller
        /// </summary>
        public List<Scene> Scenes { get; }

        public IParameterFactory ParameterFactory
        {
            get { return _parameterFactory; }
        }

        /// <summary>
        /// Demo mode wins over the connection state. Otherwise only a Connected device counts as
        /// Online, and every other DeviceState maps to Offline.
        /// </summary>
        public ControllerState State
        {
            get
            {
                if (IsDemoModeEnabled)
                    return ControllerState.Demo;

                return _bleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected
                    ? ControllerState.Online
                    : ControllerState.Offline;
            }
        }

        /// <summary>
        /// Builds a new bool parameter for the command id, passing true, and writes it with
        /// SetAsync. A fresh parameter is made on every call, so no cached value is shared between
        /// commands.
        /// </summary>
        protected async Task SendCommandAsync(ControllerStatePropertyIds command)
        {
            PcsParameter parameter = _parameterFactory.CreateParameter<bool>(command, true);
            await parameter.SetAsync();
        }

        /// <summary>
        /// An admin password counts as present only when it is neither null nor empty; the
        /// user-password check follows the same rule.
        /// </summary>
        public bool HasAdminPassword => !String.IsNullOrEmpty(ControllerInfo.AdminPassword);

        public bool HasUserPassword => !String.IsNullOrEmpty(ControllerInfo.UserPassword);

        protected bool IsDemoModeEnabled { get; }

        public GenericCharacteristicHandler<byte> LightLevel { get; }

        public GenericCharacteristicHandler<LevelsData> Levels { get; }

        public GenericCharacteristicHandler<LightState> LightState { get; }

        public ConfigurationNotificationCharacteristicHandler ChangeNotification { get; }

        /// <summary>
        /// Wraps the new level together with this controller, so subscribers can tell which
        /// controller reported it.
        /// </summary>
        private void LightLevelNotificationCallback(byte newValue)
        {
            var changedMessage = new ControllerLightLevelChangedMessage(this, newValue);
            var controllerLightLevelChangedEvent = _eventAggregator.GetEvent<ControllerLightLevelChangedEvent>();
            controllerLightLevelChangedEvent.Publish(changedMessage);
        }

        /// <summary>
        /// Starts the level handler chosen by SupportsTunnableWhite before the change-notification
        /// handler. If the first start throws, the second is never started, and the finally block
        /// still logs the elapsed time.
        /// </summary>
        public async Task StartNotificationsAsync()
        {
            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                if (SupportsTunnableWhite)
                {
                    await Levels.StartNotificationsAsync();
                }
                else
                {
                    await LightLevel.StartNotificationsAsync();
                }

                await ChangeNotification.StartNotificationsAsync();
            }
            finally
            {
                methodTimerStopwatch.Stop();
                // An empty type array makes GetMethod select the parameterless public overload,
                // which is the reflection handle the timing logger expects.
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(StartNotificationsAsync), new Type[0]),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Stops the same level handler that StartNotificationsAsync picked, then stops change
        /// notifications.
        /// </summary>
        public void StopNotifications(bool lightLevelOnly = false)
        {
            if (SupportsTunnableWhite)
                Levels.StopNotifications();
            else
                LightLevel.StopNotifications();
            ChangeNotification.StopNotifications();
        }


        /// <summary>
        /// Merge rules: Id and Type are copied only while the current values are unset (an empty
        /// Guid or Unknown). Every other field is copied only when the incoming value is present,
        /// meaning a non-empty string, a non-zero coordinate, a non-default date or a non-null
        /// project. For example, a current Name "A" stays "A" if the incoming Name is empty.
        /// </summary>
        public void SetControllerInfo(ControllerInfo controllerInfo)
        {
            if (ControllerInfo.Id == default(Guid))
                ControllerInfo.Id = controllerInfo.Id;

            if (ControllerInfo.Type == ControllerType.Unknown)
                ControllerInfo.Type = controllerInfo.Type;

            if (!string.IsNullOrEmpty(controllerInfo.Name))
                ControllerInfo.Name = controllerInfo.Name;

            if (!string.IsNullOrEmpty(controllerInfo.UserName))
                ControllerInfo.UserName = controllerInfo.UserName;

            if (!string.IsNullOrEmpty(controllerInfo.Description))
                ControllerInfo.Description = controllerInfo.Description;

            if (!string.IsNullOrEmpty(controllerInfo.Gtin))
                ControllerInfo.Gtin = controllerInfo.Gtin;

            if (!string.IsNullOrEmpty(controllerInfo.SerialNumber))
                ControllerInfo.SerialNumber = controllerInfo.SerialNumber;

            if (!string.IsNullOrEmpty(controllerInfo.FwVersion))
                ControllerInfo.FwVersion = controllerInfo.FwVersion;

            if (!String.IsNullOrEmpty(controllerInfo.HwVersion))
                ControllerInfo.HwVersion = controllerInfo.HwVersion;

            if (!String.IsNullOrEmpty(controllerInfo.AdminPassword))
                ControllerInfo.AdminPassword = controllerInfo.AdminPassword;

            // The user password and its locked flag move as a pair, so the locked flag is never
            // copied without a password.
            if (!String.IsNullOrEmpty(controllerInfo.UserPassword))
            {
                ControllerInfo.UserPassword = controllerInfo.UserPassword;
                ControllerInfo.UserPasswordLocked = controllerInfo.UserPasswordLocked;
            }

            if (!String.IsNullOrEmpty(controllerInfo.StreetAddress))
                ControllerInfo.StreetAddress = controllerInfo.StreetAddress;

            // Zero is treated as unset, so a coordinate of exactly 0 can never overwrite an
            // existing one through this merge.
            if (controllerInfo.Latitude != 0)
                ControllerInfo.Latitude = controllerInfo.Latitude;

            if (controllerInfo.Longitude != 0)
                ControllerInfo.Longitude = controllerInfo.Longitude;

            if (controllerInfo.LastAccess != default(DateTime))
                ControllerInfo.LastAccess = controllerInfo.LastAccess;

            if (controllerInfo.ProjectId != null)
                ControllerInfo.ProjectId = controllerInfo.ProjectId;

            // Incoming scenes replace the current scene collection rather than merging into it.
            // The new collection is bound to this controller's ParameterFactory, and each entry is
            // added as its Clone() under the same key.
            if (controllerInfo.ControllerScenes != null)
            {
                ControllerInfo.ControllerScenes = new ControllerScenes(ParameterFactory)
                {
                    Version = controllerInfo.ControllerScenes.Version
                };

                foreach (int key in controllerInfo.ControllerScenes.ControllerScenesList.Keys)
                {
                    ControllerInfo.ControllerScenes.ControllerScenesList.Add(key, controllerInfo.ControllerScenes.ControllerScenesList[key].Clone());
                }
            }
        }

        /// <summary>
        /// This asynchronous method reads the controller scenes from
        /// the controler. Afterwards it updates the controller info in
        /// the data store.
        /// </summary>
        /// <param name="forceRead">if true ignores any caching</param>
        public async Task ReadControllerScenesAsync(bool forceRead = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                // Scenes are loaded before anything is saved, so a load failure leaves the data
                // store untouched. The exception is logged and rethrown with its original stack.
                await ControllerInfo.ControllerScenes.LoadAllScenesAsync(forceRead);
                await UpdateControllerInfoInDataStoreAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(ReadControllerScenesAsync), ex);
                throw;
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(ReadControllerScenesAsync), new[] {typeof(bool)}),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Writes the scene values to the controller first and saves ControllerInfo only if that
        /// write succeeds.
        /// </summary>
        public async Task UpdateSceneInControllerAsync(Scene scene)
        {
            await ControllerInfo.ControllerScenes.UpdateSceneValuesAsync(scene);
            await UpdateControllerInfoInDataStoreAsync();
        }

        /// <summary>
        /// Reads configuration parameters for the current controller from the controller and updates the 
        /// configuration model accordingly
        /// </summary>
        /// <returns></returns>
        public async Task LoadControllerParametersAtStartUpAsync()
        {
            // Startup order is configuration, then live data, then scenes. The first failure is
            // logged and rethrown, and the steps after it do not run.
            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                await LoadConfigurationParametersAtStartUpAsync();
                await LoadLiveDataAtStartupAsync();
                await ReadControllerScenesAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(LoadControllerParametersAtStartUpAsync), ex);
                throw;
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(LoadControllerParametersAtStartUpAsync), new Type[0]),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Public entry point for saving ControllerInfo. In demo mode nothing is saved.
        /// </summary>
        public async Task PersistControllerInDb()
        {
            await UpdateControllerInfoInDataStoreAsync();
        }

        /// <summary>
        /// deletes a scene on controller and updates controller in database
        /// </summary>
        /// <param name="sceneIndex">sceneIndex</param>
        /// <returns></returns>
        public async Task DeleteSceneAsync(int sceneIndex)
        {
            // Deletes the scene on the controller and saves only if the delete completes without
            // throwing.
            await ControllerInfo.ControllerScenes.DeleteScene(sceneIndex);
            await UpdateControllerInfoInDataStoreAsync();
        }

        /// <summary>
        /// This asynchronous method reads the controller info from 
        /// the controler. Afterwards it updates the controller info in
        /// the data store.
        /// </summary>
        public async Task ReadControllerInfoAsync()
        {
            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                // Reads every info parameter before saving, so the store receives the values just
                // read.
                await ControllerInfo.ReadAllParametersAsync();
                await UpdateControllerInfoInDataStoreAsync();
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(ReadControllerInfoAsync), new Type[0]),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        //Used when user changes name or description in app
        public async Task SaveAndUpdateControllerNameAndDescriptionAsync()
        {
            // Name is written before Description, and the data store is updated only after both
            // writes complete.
            await ControllerInfo.WriteParameterAsync(x => x.Name);
            await ControllerInfo.WriteParameterAsync(x => x.Description);

            await UpdateControllerInfoInDataStoreAsync();
        }

        /// <summary>
        /// All saving in this class goes through here, so demo-mode controllers never touch the
        /// known-controllers store.
        /// </summary>
        private async Task UpdateControllerInfoInDataStoreAsync()
        {
            if (!IsDemoModeEnabled)
            {
                await _knownControllersDataStore.SaveOrUpdateAsync(ControllerInfo);
            }
        }

        /// <summary>
        /// Reads firmware version, serial number, article number and name in that order, each
        /// cached unless forceRead is true, and then saves ControllerInfo as it stands afterwards.
        /// </summary>
        public async Task LoadAndUpdateControllerInfoAtStartUpAsync(bool forceRead = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                var firmwareVersion = await ControllerInfo.GetVersionParameter(x => x.FwVersion)
                    .GetAsync(forceRead);

                var serialNumber = await ControllerInfo.GetParameter(x => x.SerialNumber)
                    .GetAsync(forceRead);
                var articlenumber = await ControllerInfo.GetParameter(x => x.Gtin)
                  .GetAsync(forceRead);
                var name = await ControllerInfo.GetParameter(x => x.Name)
                    .GetAsync(forceRead);

                await UpdateControllerInfoInDataStoreAsync();
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(LoadAndUpdateControllerInfoAtStartUpAsync), new[] { typeof(bool) }),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Called from the devices ParameterChanged-CharacteristicHandler to process notifications of 
        /// changed parameters on the controller; 
        /// </summary>
        /// <param name="pcsChangeParameter">The changed parameter with int value and MetaData object 
        /// to identify the parameter</param>
        private void PropertyShortNotificationCallback(PcsParameter pcsChangeParameter)
        {
            // A null notification is ignored.
            if (pcsChangeParameter == null)
                return;

            //Create appropriate Event for the EventAggregator
            if (OnNonModelParameterValueChanged(pcsChangeParameter))
                return;

            var targetControllerId = _bleDevice.Id;

            var metaData = pcsChangeParameter.ParameterMetaData;
            // The topic is cast to byte so it matches the byte comparison done in DoesMatch.
            var notifiedTopicId = (byte)metaData.TopicId;
            var notifiedPropertyId = metaData.PropertyId;

            // The reflection search returns null both when no parameter matches and when the
            // search throws; in either case the notification is dropped.
            PcsParameter targetParameter = GetParameter(notifiedTopicId, notifiedPropertyId);
            if (targetParameter == null)
                return;

            // Update the parameter value in our model.
            OnModelParameterValueChanged(targetParameter, pcsChangeParameter);
        }

        /// <summary>
        /// Returns true only for the FirmwareUpdater topic. In that case it publishes the incoming
        /// notification parameter itself, not a model parameter.
        /// </summary>
        private bool OnNonModelParameterValueChanged(PcsParameter pcsChangeParameter)
        {
            var targetControllerId = _bleDevice.Id;

            var metaData = pcsChangeParameter.ParameterMetaData;
            var notifiedPropertyId = metaData.PropertyId;
            var topicId = metaData.TopicId;

            // Dispatch controller independent events.
            if (topicId == TopicIds.FirmwareUpdater)
            {
                _eventAggregator.GetEvent<FirmwareUpdateEvent>().Publish(pcsChangeParameter);
                return true;
            }
            return false;
        }

        /// <summary>
        /// For Short and Medium properties the notified Data is copied into the model parameter and
        /// it is marked updated. Any other type leaves the value unchanged and clears IsUpdated, so
        /// the model value counts as stale.
        /// </summary>
        private void OnModelParameterValueChanged(PcsParameter targetParameter, PcsParameter pcsChangeParameter)
        {
            var parameterMetaData = targetParameter.ParameterMetaData;
            if (parameterMetaData.PropertyType == PropertyType.Short || parameterMetaData.PropertyType == PropertyType.Medium)
            {
                targetParameter.Data = pcsChangeParameter.Data;
                targetParameter.IsUpdated = true;
            }
            else
            {
                targetParameter.IsUpdated = false;
            }

            // Stays null for topics and ids that have no event, so those notifications update the
            // model but publish nothing.
            PubSubEvent<PcsParameter> pcsEvent = null;
            switch (parameterMetaData.TopicId)
            {
                case TopicIds.ConfigurationInfo:
                case TopicIds.ConfigurationParameter:
                case TopicIds.ConfigurationParameterExtended:
                case TopicIds.ConfigurationParameterInternal:
                    pcsEvent = _eventAggregator.GetEvent<ConfigurationParameterChangedEvent>();
                    break;
                // Live-data property ids map to events as follows: 1 to errors, 3 to regulation
                // status, 11 to sensor count, 12 to tunable-white presence and 13 to sensor
                // presence. Any other id publishes nothing; for example, id 2 only updates the
                // model.
                case TopicIds.LiveData:
                    switch (parameterMetaData.PropertyId)
                    {
                        case 1:
                            pcsEvent = _eventAggregator.GetEvent<ControllerErrorOccurredEvent>();
                            break;
                        case 3:
                            pcsEvent = _eventAggregator.GetEvent<LightRegulationStatusChangedEvent>();
                            break;
                        case 12:
                            pcsEvent = _eventAggregator.GetEvent<TwPresentStatusChangedEvent>();
                            break;
                        case 11:
                            pcsEvent = _eventAggregator.GetEvent<NumberOfLightSensorsChangedEvent>();
                            break;
                        case 13:
                            pcsEvent = _eventAggregator.GetEvent<LightSensorPresentChangedEvent>();
                            break;
                    }

                    break;
                // These topics are only logged at debug level. Topics missing from the switch fall
                // through silently.
                case TopicIds.Reserved0:
                case TopicIds.ControllerInfo:
                case TopicIds.DeviceAction:
                case TopicIds.FirmwareUpdater:
                case TopicIds.NotUsed9:
                case TopicIds.Production:
                    Logger.Current.Debug($"TopicId '{parameterMetaData.TopicId}' not handled");
                    break;
            }
            // Subscribers receive the model parameter after the update, not the raw notification
            // object.
            pcsEvent?.Publish(targetParameter);
        }

        #region Configuration parameters

        /// <summary>
        /// Slow apply: once name and description are written, every parameter in the configuration
        /// list is written one by one, in list order. The first failure stops the remaining writes.
        /// </summary>
        public async Task ApplyAsync(Configuration configuration)
        {
            try
            {
                await CommonApplyAsync(configuration);

                foreach (var property in Configuration.ConfigParameters.GetPcsParameterList(false))
                {
                    await property.Value.SetAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(ApplyAsync), ex);
                throw;
            }
        }

        /// <summary>
        /// Fast apply writes three pages instead of one request per parameter. Only the fields
        /// copied in the three Write*PageAsync methods reach the controller.
        /// </summary>
        public async Task ApplyFastAsync(Configuration configuration)
        {
            try
            {
                await CommonApplyAsync(configuration);
                await WriteOneByteParametersPageAsync();
                await WriteTwoByteParametersPageAsync();
                await WriteExtendedParametersPageAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(ApplyFastAsync), ex);
                throw;
            }
        }

        /// <summary>
        /// Copies the configuration into the proxy before writing anything, so every later write in
        /// ApplyAsync or ApplyFastAsync sends the newly applied values. Name is written before
        /// Description.
        /// </summary>
        private async Task CommonApplyAsync(Configuration configuration)
        {
            this.Configuration.Apply(configuration);
            try
            {
                await Configuration.Info.Name.SetAsync();
                await Configuration.Info.Description.SetAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(CommonApplyAsync), ex);
                throw;
            }
        }

        /// <summary>
        /// Copies fourteen values into the one-byte page. PresentationMode comes from the
        /// controller-level parameter, not from ConfigParameters. ErrorFilter is not assigned here,
        /// so the page sends whatever value it already holds, for example the one from the last
        /// LoadOneByteParametersPageAsync.
        /// </summary>
        private async Task WriteOneByteParametersPageAsync()
        {
            var configParametersSource = Configuration.ConfigParameters;

            ConfigurationByteParametersPage.StateAfterPowerFailure = configParametersSource.StateAfterPowerFailure.Value;
            ConfigurationByteParametersPage.LsAutomaticSwitchOff = configParametersSource.LsAutomaticSwitchOff.Value;
            ConfigurationByteParametersPage.LsAutomaticSwitchOn = configParametersSource.LsAutomaticSwitchOn.Value;
            ConfigurationByteParametersPage.MdAutomaticSwitchOn = configParametersSource.MdAutomaticSwitchOn.Value;
            ConfigurationByteParametersPage.PushButtonBehaviour = configParametersSource.PushButtonBehaviour.Value;
            ConfigurationByteParametersPage.StandByLevelState = configParametersSource.StandByLevelState.Value;
            ConfigurationByteParametersPage.StandByLevel = configParametersSource.StandByLevel.Value;
            ConfigurationByteParametersPage.SwitchOnLevel = configParametersSource.SwitchOnLevel.Value;
            ConfigurationByteParametersPage.SwitchOnMode = configParametersSource.SwitchOnMode.Value;
            ConfigurationByteParametersPage.Tolerance = configParametersSource.Tolerance.Value;
            ConfigurationByteParametersPage.MaxLightLevel = configParametersSource.MaxLightLevel.Value;
            ConfigurationByteParametersPage.MinLightLevel = configParametersSource.MinLightLevel.Value;
            ConfigurationByteParametersPage.PresentationMode = PresentationMode.Value;
            ConfigurationByteParametersPage.TwDetectionMode = configParametersSource.TwDetectionMode.Value;

            try
            {
                await ConfigurationByteParametersPage.SetAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(WriteOneByteParametersPageAsync), ex);
                throw;
            }
        }

        /// <summary>
        /// Copies the tunable-white limits and stand-by time into the two-byte page and sends it in
        /// one write.
        /// </summary>
        private async Task WriteTwoByteParametersPageAsync()
        {
            var configParametersSource = Configuration.ConfigParameters;

            Configuration2ByteParametersPage.MaxTwLevel = configParametersSource.MaxTwLevel.Value;
            Configuration2ByteParametersPage.MinTwLevel = configParametersSource.MinTwLevel.Value;
            Configuration2ByteParametersPage.StandByTime = configParametersSource.StandByTime.Value;

            try
            {
                await Configuration2ByteParametersPage.SetAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(WriteTwoByteParametersPageAsync), ex);
                throw;
            }
        }

        /// <summary>
        /// Copies the switch-off delay, daylight regulation, motion detection and regulation value
        /// into the extended page and sends it in one write.
        /// </summary>
        private async Task WriteExtendedParametersPageAsync()
        {
            var configParametersSource = Configuration.ConfigParameters;

            ConfigurationExtendedParametersPage.SwitchOffDelayTime = configParametersSource.SwitchOffDelayTime.Value;
            ConfigurationExtendedParametersPage.DayLightRegulation = configParametersSource.DayLightRegulation.Value;
            ConfigurationExtendedParametersPage.MotionDetection = configParametersSource.MotionDetection.Value;
            ConfigurationExtendedParametersPage.RegulationValue = configParametersSource.RegulationValue.Value;

            try
            {
                await ConfigurationExtendedParametersPage.SetAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(WriteExtendedParametersPageAsync), ex);
                throw;
            }
        }

        /// <summary>
        /// Runs once per controller unless forced. Name is read first, then Description is read (or
        /// replaced), then the three pages are loaded. The loaded flag is set and
        /// ConfigurationLoadedEvent is published only after all of these succeed, so a failure
        /// leaves the flag false and the next call tries again.
        /// </summary>
        public async Task LoadConfigurationParametersFastAsync(bool forceLoad = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                if (AreParametersLoaded == false || forceLoad)
                {
                    ConfigInfo configInfo = this.Configuration.Info;

                    try
                    {
                        var name = await configInfo.Name.GetAsync(forceLoad);

                        // When the name matches a preset for this configuration type, Description
                        // is set from Name locally and nothing is read from the controller.
                        if (_configurationDataStore.GetPresetConfiguration(name, Configuration.Type) != null)
                        {
                            Configuration.Description = Configuration.Name;
                        }
                        else
                        {
                            await configInfo.Description.GetAsync(forceLoad);
                        }

                        await LoadOneByteParametersPageAsync(forceLoad);
                        await LoadTwoByteParametersPageAsync(forceLoad);
                        await LoadExtendedParametersPageAsync(forceLoad);
                    }
                    catch (Exception ex)
                    {
                        Logger.Current.Exception(nameof(LoadConfigurationParametersFastAsync), ex);
                        throw;
                    }

                    AreParametersLoaded = true;

                    _eventAggregator.GetEvent<ConfigurationLoadedEvent>()
                        .Publish();//description can change in Configuration-Page
                }
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(LoadConfigurationParametersFastAsync), new[] { typeof(bool) }),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// DaliEcoBt and DaliBt load the one-byte and extended pages, but not the two-byte page.
        /// Every other type reads only DayLightRegulation and PresentationMode, one parameter at a
        /// time.
        /// </summary>
        public async Task LoadConfigurationParametersAtStartUpAsync(bool forceLoad = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                if (IsSupportedFastRead())
                {
                    await LoadOneByteParametersPageAsync(forceLoad);
                    await LoadExtendedParametersPageAsync(forceLoad);
                }
                else
                {
                    await Configuration.ConfigParameters.DayLightRegulation.GetAsync(forceLoad);
                    await PresentationMode.GetAsync(forceLoad);
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(LoadConfigurationParametersAtStartUpAsync), ex);
                throw;
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(LoadConfigurationParametersAtStartUpAsync), new[] { typeof(bool) }),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Skips the read when the page is already marked updated and no force is requested.
        /// Otherwise it fetches the page and copies each field into ConfigParameters, marking it
        /// updated; PresentationMode and ErrorMuteFlags are also filled from this page.
        /// </summary>
        private async Task LoadOneByteParametersPageAsync(bool forceLoad = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                if (ConfigurationByteParametersPage.IsUpdated && !forceLoad)
                    return;

                try
                {
                    await ConfigurationByteParametersPage.GetAsync(forceLoad);
                }
                catch (Exception ex)
                {
                    Logger.Current.Exception(nameof(LoadOneByteParametersPageAsync), ex);
                    throw;
                }

                var configParametersDestination = Configuration.ConfigParameters;

                configParametersDestination.PushButtonBehaviour.Value =
                    ConfigurationByteParametersPage.PushButtonBehaviour;

                configParametersDestination.PushButtonBehaviour.IsUpdated = true;
                configParametersDestination.LsAutomaticSwitchOff.Value =
                    ConfigurationByteParametersPage.LsAutomaticSwitchOff;
                configParametersDestination.LsAutomaticSwitchOff.IsUpdated = true;
                configParametersDestination.LsAutomaticSwitchOn.Value =
                    ConfigurationByteParametersPage.LsAutomaticSwitchOn;
                configParametersDestination.LsAutomaticSwitchOn.IsUpdated = true;
                configParametersDestination.MdAutomaticSwitchOn.Value =
                    ConfigurationByteParametersPage.MdAutomaticSwitchOn;
                configParametersDestination.MdAutomaticSwitchOn.IsUpdated = true;
                configParametersDestination.StandByLevel.Value = ConfigurationByteParametersPage.StandByLevel;
                configParametersDestination.StandByLevel.IsUpdated = true;
                configParametersDestination.StandByLevelState.Value =
                    ConfigurationByteParametersPage.StandByLevelState;
                configParametersDestination.StandByLevelState.IsUpdated = true;
                configParametersDestination.MaxLightLevel.Value = ConfigurationByteParametersPage.MaxLightLevel;
                configParametersDestination.MaxLightLevel.IsUpdated = true;
                configParametersDestination.MinLightLevel.Value = ConfigurationByteParametersPage.MinLightLevel;
                configParametersDestination.MinLightLevel.IsUpdated = true;
                configParametersDestination.StateAfterPowerFailure.Value =
                    ConfigurationByteParametersPage.StateAfterPowerFailure;
                configParametersDestination.StateAfterPowerFailure.IsUpdated = true;
                configParametersDestination.SwitchOnMode.Value = ConfigurationByteParametersPage.SwitchOnMode;
                configParametersDestination.SwitchOnMode.IsUpdated = true;
                configParametersDestination.SwitchOnLevel.Value = ConfigurationByteParametersPage.SwitchOnLevel;
                configParametersDestination.SwitchOnLevel.IsUpdated = true;
                configParametersDestination.Tolerance.Value = ConfigurationByteParametersPage.Tolerance;
                configParametersDestination.Tolerance.IsUpdated = true;
                configParametersDestination.TwDetectionMode.Value =
                    ConfigurationByteParametersPage.TwDetectionMode;
                configParametersDestination.TwDetectionMode.IsUpdated = true;
                PresentationMode.Value = ConfigurationByteParametersPage.PresentationMode;
                PresentationMode.IsUpdated = true;
                ErrorMuteFlags.Value = ConfigurationByteParametersPage.ErrorFilter;
                ErrorMuteFlags.IsUpdated = true;
            }
            finally
            {
                methodTimerStopwatch.Stop();
                // Without the NonPublic and Instance flags, GetMethod would not find this private
                // method and the logger would receive null.
                MethodTimeLogger.Log(
                    typeof(BleController).GetMethod(nameof(LoadOneByteParametersPageAsync),
                        BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Same pattern as the one-byte loader, covering the tunable-white minimum and maximum and
        /// the stand-by time.
        /// </summary>
        private async Task LoadTwoByteParametersPageAsync(bool forceLoad = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                if (Configuration2ByteParametersPage.IsUpdated && !forceLoad)
                    return;

                try
                {
                    await Configuration2ByteParametersPage.GetAsync(forceLoad);
                }
                catch (Exception ex)
                {
                    Logger.Current.Exception(nameof(LoadTwoByteParametersPageAsync), ex);
                    throw;
                }

                var configParametersDestination = Configuration.ConfigParameters;

                configParametersDestination.MaxTwLevel.Value = Configuration2ByteParametersPage.MaxTwLevel;
                configParametersDestination.MaxTwLevel.IsUpdated = true;
                configParametersDestination.MinTwLevel.Value = Configuration2ByteParametersPage.MinTwLevel;
                configParametersDestination.MinTwLevel.IsUpdated = true;
                configParametersDestination.StandByTime.Value = Configuration2ByteParametersPage.StandByTime;
                configParametersDestination.StandByTime.IsUpdated = true;
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(
                    typeof(BleController).GetMethod(nameof(LoadTwoByteParametersPageAsync),
                        BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Same pattern as the one-byte loader, covering the four extended fields.
        /// </summary>
        private async Task LoadExtendedParametersPageAsync(bool forceLoad = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                if (ConfigurationExtendedParametersPage.IsUpdated && !forceLoad)
                    return;

                try
                {
                    await ConfigurationExtendedParametersPage.GetAsync(forceLoad);
                }
                catch (Exception ex)
                {
                    Logger.Current.Exception(nameof(LoadExtendedParametersPageAsync), ex);
                    throw;
                }

                var configParametersDestination = Configuration.ConfigParameters;

                configParametersDestination.DayLightRegulation.Value =
                    ConfigurationExtendedParametersPage.DayLightRegulation;
                configParametersDestination.DayLightRegulation.IsUpdated = true;
                configParametersDestination.MotionDetection.Value =
                    ConfigurationExtendedParametersPage.MotionDetection;
                configParametersDestination.MotionDetection.IsUpdated = true;
                configParametersDestination.RegulationValue.Value =
                    ConfigurationExtendedParametersPage.RegulationValue;
                configParametersDestination.RegulationValue.IsUpdated = true;
                configParametersDestination.SwitchOffDelayTime.Value =
                    ConfigurationExtendedParametersPage.SwitchOffDelayTime;
                configParametersDestination.SwitchOffDelayTime.IsUpdated = true;
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(
                    typeof(BleController).GetMethod(nameof(LoadExtendedParametersPageAsync),
                        BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        #endregion

        #region LiveData

        public async Task LoadLiveDataAtStartupAsync(bool forceLoad = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();

            try
            {
                // Dali and Switch controllers read three live-data parameters one at a time. Every
                // other type reads the whole live-data page.
                if (Type == ControllerType.Dali || Type == ControllerType.Switch)
                {
                    await LoadLiveDataSlowAsync(forceLoad);
                }
                else
                {
                    await LoadLiveDataPageFastAsync(forceLoad);
                }
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(LoadLiveDataAtStartupAsync), new[] { typeof(bool) }),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Reads regulation status, PIR test mode and tunable-white presence in sequence. Any
        /// failure is logged and rethrown, and the reads after it do not run.
        /// </summary>
        public async Task LoadLiveDataSlowAsync(bool forceLoad = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();

            try
            {
                await LiveData
                    .GetParameter(x => x.LightRegulationStatus)
                    .GetAsync(forceLoad);

                await LiveData
                    .GetParameter(x => x.PirTestMode)
                    .GetAsync(forceLoad);

                await LiveData
                    .GetParameter(x => x.TwPresent)
                    .GetAsync(forceLoad);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(LoadLiveDataSlowAsync), ex);
                throw;
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(LoadLiveDataSlowAsync), new[] { typeof(bool) }),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Skips the read when the page is already updated and not forced. Otherwise it copies nine
        /// page fields into LiveData and marks each one updated.
        /// </summary>
        public async Task LoadLiveDataPageFastAsync(bool forceLoad = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();

            try
            {
                if (LiveDataPage.IsUpdated && !forceLoad)
                    return;

                try
                {
                    await LiveDataPage.GetAsync(forceLoad);
                }
                catch (Exception ex)
                {
                    Logger.Current.Exception(nameof(LoadLiveDataPageFastAsync), ex);
                    throw;
                }

                LiveData.GetParameter(x => x.ActualLightSensorValue).Value = LiveDataPage.ActualLightSensorValue;
                LiveData.GetParameter(x => x.ActualLightSensorValue).IsUpdated = true;
                LiveData.GetParameter(x => x.CalculatedRegulationValue).Value =
                    LiveDataPage.CalculatedRegulationValue;
                LiveData.GetParameter(x => x.CalculatedRegulationValue).IsUpdated = true;
                // The LiveData parameter holds a byte. If the page value is wider, only its low
                // eight bits survive this unchecked cast.
                LiveData.GetParameter(x => x.ControllerErrors).Value = (byte)LiveDataPage.ControllerErrors;
                LiveData.GetParameter(x => x.ControllerErrors).IsUpdated = true;
                LiveData.GetParameter(x => x.LightRegulationStatus).Value = LiveDataPage.LightRegulationStatus;
                LiveData.GetParameter(x => x.LightRegulationStatus).IsUpdated = true;
                LiveData.GetParameter(x => x.LightSensorPresent).Value = LiveDataPage.LightSensorPresent;
                LiveData.GetParameter(x => x.LightSensorPresent).IsUpdated = true;
                LiveData.GetParameter(x => x.NumberOfLightSensors).Value = LiveDataPage.NumberOfLightSensors;
                LiveData.GetParameter(x => x.NumberOfLightSensors).IsUpdated = true;
                LiveData.GetParameter(x => x.OperationTimerPower).Value = LiveDataPage.OperationTimerPower;
                LiveData.GetParameter(x => x.OperationTimerPower).IsUpdated = true;
                LiveData.GetParameter(x => x.PirTestMode).Value = LiveDataPage.PirTestMode;
                LiveData.GetParameter(x => x.PirTestMode).IsUpdated = true;
                LiveData.GetParameter(x => x.TwPresent).Value = LiveDataPage.TwPresent;
                LiveData.GetParameter(x => x.TwPresent).IsUpdated = true;
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(LoadLiveDataPageFastAsync), new[] { typeof(bool) }),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        #endregion

        /// <summary>
        /// Starts the reflection search from this controller at depth 0. Any exception is tagged
        /// with the topic and property ids in its Data, tracked as a warning and logged, and the
        /// method returns null instead of throwing.
        /// </summary>
        private PcsParameter GetParameter(byte topicId, byte propertyId)
        {
            try
            {
                return GetParameter(this, topicId, propertyId, 0);
            }
            catch (Exception ex)
            {
                ex.Data["TopicId"] = topicId;
                ex.Data["PropertyId"] = propertyId;
                Track.TrackWarning(ex, GetType().Name, "Parameter not found.");
                Logger.Current.Error(string.Format("Parameter not found. TopicId: {0}; PropertyId: {1}.", topicId,
                    propertyId));
                return null;
            }
        }

        /// <summary>
        /// Root namespace taken from a marker type. Property types whose namespace does not start
        /// with it, compared case-insensitively, are not searched.
        /// </summary>
        private static string BaseNamespace => typeof(Syrovio).Namespace;

        /// <summary>
        /// Depth-first search. A ParameterSet is searched through its own parameter list; any other
        /// object has each public instance property examined in reflection order. PcsParameter
        /// properties are matched directly, and other types from the base namespace are recursed
        /// into, so the first match found wins. The level argument only counts nesting depth.
        /// </summary>
        private static PcsParameter GetParameter(object target, byte topicId, byte propertyId, int level)
        {
            if (target == null)
                return null;

            var parameterSet = target as ParameterSet;
            if (parameterSet != null)
            {
                return GetParameter(parameterSet, topicId, propertyId);
            }

            var properties = target.GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (var propertyInfo in properties)
            {
                var propertyType = propertyInfo.PropertyType;
                // The value is read before the type test, so every public getter along the search
                // path runs, even for properties that are skipped afterwards.
                var propertyValue = propertyInfo.GetValue(target);
                if (typeof(PcsParameter).IsAssignableFrom(propertyType))
                {
                    var parameter = (PcsParameter)propertyValue;
                    if (DoesMatch(parameter, topicId, propertyId))
                    {
                        return parameter;
                    }
                }
                else if (propertyType.IsArray
                         || typeof(IEnumerable).IsAssignableFrom(propertyType)
                         || propertyType.Namespace.StartsWith(BaseNamespace, StringComparison.OrdinalIgnoreCase) == false)
                {
                    // it's a simple value type or enumeration.
                    continue;
                }
                else
                {
                    var resultParameter = GetParameter(propertyValue, topicId, propertyId, level + 1);
                    if (resultParameter != null)
                    {
                        return resultParameter;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first parameter in the set whose topic and property ids both match, or null
        /// if none does.
        /// </summary>
        private static PcsParameter GetParameter(
            ParameterSet parameterSet, byte topicId, byte propertyId)
        {
            return parameterSet
                .GetAllParameters()
                .FirstOrDefault(parameter => DoesMatch(parameter, topicId, propertyId));
        }

        /// <summary>
        /// The topic id is compared after a cast to byte; the property id is compared directly.
        /// </summary>
        private static bool DoesMatch(PcsParameter parameter, byte topicId, byte propertyId)
        {
            var match = (byte)parameter.ParameterMetaData.TopicId == topicId
                        && parameter.ParameterMetaData.PropertyId == propertyId;
            return match;
        }

        #region Utils

        /// <summary>
        /// The wrapper routine that encapsulates a try/catch box around a async call that should not fail;
        /// Use this whenever you want to call some api methods on the ble module, which can fail when BT-Stack 
        /// is not enabled.
        /// FireAndForget-Style
        /// </summary>
        /// <param name="getTask">The routine that returns the task (call asynchronous method in lambda)</param>
        protected async Task ExecuteTaskSafely(Func<Task> getTask, [CallerMemberName] string callerMemberName = "")
        {
            try
            {
                await getTask();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, callerMemberName);
            }
        }

        #endregion
    
    /// <summary>
    /// Same controller types as SupportsTunnableWhite. It selects the page-based configuration read
    /// at startup.
    /// </summary>
    public bool IsSupportedFastRead()
        {
            return Type == ControllerType.DaliEcoBt || Type == ControllerType.DaliBt;
        }

        public Network Network { get; }
        public byte NetworkIndex { get; set; }
        public LiveData LiveData { get; }
        public PcsParameter<byte> ErrorMuteFlags { get; }
        public PcsParameter<bool> PresentationMode { get; }
        /// <summary>
        /// Follows the light-sensor answer exactly.
        /// </summary>
        public bool HasMotionSensor => HasLightSensor;
        /// <summary>
        /// Dali and Switch always report a light sensor. Other types depend on the LiveData value,
        /// which is current only after live data has been loaded or notified.
        /// </summary>
        public bool HasLightSensor => Type == ControllerType.Dali || Type == ControllerType.Switch || LiveData.LightSensorPresent == LightSensorPresent.Yes;
        /// <summary>
        /// Dali and Switch always count one sensor; other types use the LiveData count, for example
        /// 2 if the controller reported two sensors.
        /// </summary>
        public int NumberOfLightSensors => Type == ControllerType.Dali || Type == ControllerType.Switch ? 1 : LiveData.NumberOfLightSensors;
        public int NumberOfMotionSensors => Type == ControllerType.Dali ? 1 : 1;
        public bool IsPresentationModeActive => PresentationMode.Value;
        /// <summary>
        /// Read from the device through DeviceUtils, not from the cached factory-new-state
        /// parameter.
        /// </summary>
        public bool IsProgrammed => DeviceUtils.IsProgrammed(_bleDevice);
        public bool IsInNetwork => _isInNetwork.Value;
        /// <summary>
        /// Calls through IBleController reach this separate settable auto-property, not the
        /// computed IsInPirTest below.
        /// </summary>
        bool IBleController.IsInPirTest { get; set; }
        /// <summary>
        /// Any PirTestMode value above NotInTestMode counts as being in a PIR test.
        /// </summary>
        public bool IsInPirTest => LiveData.PirTestMode > PirTestModeState.NotInTestMode;
        /// <summary>
        /// True only when the LiveData tunable-white presence value is Yes.
        /// </summary>
        public bool HasTunableWhite => LiveData.TwPresent == TwPresent.Yes;

        /// <summary>
        /// Delegates to Network; forceLoad is passed through unchanged.
        /// </summary>
        public async Task UpdateNetworkInfoAsync(bool forceLoad = false)
        {
            await Network.LoadNetworkInfoAsync(forceLoad);
        }

        public async Task LoadStateInfoAsync(bool forceLoad = false)
        {
            await Network.LoadStateInfoAsync(forceLoad);
        }

        public Task StartPirTestAsync()
        {
            return SendCommandAsync(ControllerStatePropertyIds.StartPirTest);
        }

        /// <summary>
        /// The stopwatch stops in the finally block as soon as the command task is returned, so the
        /// logged time covers only starting the write.
        /// </summary>
        public Task StopPirTestAsync()
        {
            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                return SendCommandAsync(ControllerStatePropertyIds.StopPirTest);
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(StopPirTestAsync), new Type[0]),
                    methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        public Task RebootAsync()
        {
            return SendCommandAsync(ControllerStatePropertyIds.Reboot);
        }

        /// <summary>
        /// Does nothing if the device already counts as programmed. Otherwise it writes true and
        /// publishes the event. A failed write is swallowed by ExecuteTaskSafely and the event is
        /// not published.
        /// </summary>
        public async Task ChangeFactoryNewStateAsync()
        {
            await ExecuteTaskSafely(async () =>
            {
                if (IsProgrammed)
                    return;

                await _isProgrammed.SetAsync(true);

                _eventAggregator.GetEvent<FactoryNewStatusChangedEvent>().Publish();
            }, nameof(ChangeFactoryNewStateAsync));
        }

        /// <summary>
        /// Does nothing if the cached value already reads true. Otherwise it writes true and
        /// publishes the event; a failure is swallowed and the event is skipped.
        /// </summary>
        public async Task EnableIsInNetworkStateAsync()
        {
            await ExecuteTaskSafely(async () =>
            {
                if (IsInNetwork)
                    return;

                await _isInNetwork.SetAsync(true);

                _eventAggregator.GetEvent<IsInNetworkStatusChangedEvent>().Publish();
            }, nameof(EnableIsInNetworkStateAsync));
        }

        public Task ActivatePresentationModeAsync()
        {
            return TogglePresentationModeAsync(true);
        }

        public Task StopPresentationModeAsync()
        {
            return TogglePresentationModeAsync(false);
        }

        /// <summary>
        /// Builds a fresh SingleOffice configuration and applies it through the fast page path. It
        /// then writes PresentationMode, updates the factory-new state and publishes the change.
        /// The whole sequence runs inside ExecuteTaskSafely, so a failure silently stops the
        /// remaining steps and no event is published.
        /// </summary>
        private async Task TogglePresentationModeAsync(bool isPresentationModeActive)
        {
            await ExecuteTaskSafely(async () =>
            {
                var configuration = CreateSingleOfficeConfiguration();

                // When activating presentation mode set regulation to 30%.
                if (isPresentationModeActive)
                    configuration.RegulationValue = 30;

                await ApplyFastAsync(configuration);

                // ApplyFastAsync has already sent the previous cached PresentationMode inside the
                // one-byte page; this separate write then sets the requested value.
                await PresentationMode.SetAsync(isPresentationModeActive);

                // This call has its own safety wrapper, so a failure inside it does not stop the
                // event below.
                await ChangeFactoryNewStateAsync();

                var presentationModeChangedMessage = new PresentationModeChangedMessage(isPresentationModeActive);
                _eventAggregator.GetEvent<PresentationModeChangedEvent>().Publish(presentationModeChangedMessage);
            }, nameof(TogglePresentationModeAsync));
        }

        /// <summary>
        /// The configuration uses the SingleOffice profile and this controller's current Type.
        /// </summary>
        private Configuration CreateSingleOfficeConfiguration()
        {
            return new Configuration(ProfileType.SingleOffice, Type);
        }
    }
}
