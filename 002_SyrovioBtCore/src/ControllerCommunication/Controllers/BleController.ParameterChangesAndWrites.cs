/*
 * Keeps the controller's model in step with the controller in both directions. Incoming
 * notifications arrive in PropertyShortNotificationCallback. Firmware-updater and curves-timers
 * notifications are passed straight on as events; the rest are matched to a model parameter by
 * topic and property, stored when short or medium, and turned into change events by topic.
 * Outgoing, ApplyConfigurationAsync first merges a configuration into Configuration and then
 * writes it page by page or parameter by parameter, with each write step reading from
 * Configuration.ConfigParameters. The remaining methods mark start-up parameters as loaded, load
 * optional features in the background and persist ControllerInfo outside demo mode.
 */
using System.Runtime.CompilerServices;
using Plugin.BLE.Abstractions.Extensions;
using Plugin.BLE.Abstractions.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Utils;
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.Models.Enums;
using System.Threading.Tasks;
using Prism.Events;
using System.Collections.Generic;
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Extensions;
using System.Threading;

namespace Syrovio.Bt.Core.ControllerCommunication.Controllers
{
    public partial class BleController : IBleController
    {
        /// <summary>
        /// Copies the grouping state and group names from GroupsManager into the configuration. A
        /// group that still has its default name is stored as an empty string.
        /// ApplyConfigurationAsync skips SetGroupNameAsync for empty names, so default names are
        /// never written back as custom ones.
        /// </summary>
        public void UpdateGroupDataInConfiguration()
        {
            var configParameters = Configuration.ConfigParameters;
            configParameters.GroupingEnabled = IsGroupingEnabled;
            var group = GroupsManager.GetGroupById(GroupIdType.GroupId1);
            configParameters.Group1Name = group.IsNameDefault ? "" : group.Name;
            group = GroupsManager.GetGroupById(GroupIdType.GroupId2);
            configParameters.Group2Name = group.IsNameDefault ? "" : group.Name;
            group = GroupsManager.GetGroupById(GroupIdType.GroupId3);
            configParameters.Group3Name = group.IsNameDefault ? "" : group.Name;
            group = GroupsManager.GetGroupById(GroupIdType.GroupId4);
            configParameters.Group4Name = group.IsNameDefault ? "" : group.Name;
        }

        #region Read Scenes

        public void ValidateControllerScenes()
        {
            this.ControllerInfo.ControllerScenes.ValidateScenePages();
        }

        /// <summary>
        /// The scene is written through ControllerScenes first. The store is updated only after
        /// that write completes, and a write that throws skips the save.
        /// </summary>
        public async Task UpdateSceneInControllerAsync(Scene scene)
        {
            await ControllerInfo.ControllerScenes.UpdateSceneValuesAsync(scene);
            await UpdateControllerInfoInDataStoreAsync();
        }

        /// <summary>
        /// Same order as UpdateSceneInControllerAsync, for groupcast scenes.
        /// </summary>
        public async Task UpdateSceneGroupcastInControllerAsync(SceneGroupcast scene)
        {
            await ControllerInfo.ControllerScenesGroupcast.UpdateSceneValuesAsync(scene);
            await UpdateControllerInfoInDataStoreAsync();
        }
        #endregion

        /// <summary>
        /// Runs the loads for callback-based features one after another and returns no task, so it
        /// catches and logs every exception itself. A failure in one load skips all the loads after
        /// it.
        /// </summary>
        public async void LoadControllerParametersInBackgroundAsync()
        {
            try
            {
                // Always true, so every feature below is read from the controller again even if it
                // was loaded before. Each load runs only when the app supports its topic and the
                // controller, or the app's display setting, allows it.
                var forceUpdate = true;
                // load all callback based parameters if the the app supports the appropriate controller feature 
                if (IsSupportedByApp(AppFeaturesType.TopicConnectedDevicesInfo) && IsAppShowedInputDevice)
                {
                    await InpDevicesManager.InputDevicesList_UpdateAsync(forceUpdate);
                }
                if (IsSupportedByApp(AppFeaturesType.TopicRtcTime) && IsRtcSupported)
                {
                    await RtcManager.CheckSynchronizationAsync(forceUpdate, false);
                }
                if (IsSupportedByApp(AppFeaturesType.TopicCurvesTimers) && IsHclSupported)
                {
                    await HclManager.LoadCurvesFromControllerAsync(forceUpdate);
                }
                if (IsSupportedByApp(AppFeaturesType.TopicCurvesTimers) && IsTimerSupported && IsAppShowedConfTimer)
                {
                    // Timer loading takes no force flag, unlike the other loads here.
                    await TimsManager.LoadInitTimersFromControllerAsync();
                }
                if (IsSupportedByApp(AppFeaturesType.TopicSwarm) && IsSupportedByController(ControllerFeaturesType.Swarm))
                {
                    // Here the swarm load also checks the controller's feature list, while
                    // LoadSwarmConfigurationParametersAtStartUpAsync checks only the app's
                    // support.
                    await LoadSwarmConfigurationParametersBulkAsync(forceUpdate);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; it does not reach the caller.
                Logger.Current.Exception(nameof(LoadControllerParametersInBackgroundAsync), ex);
            }
        }

        /// <summary>
        /// Marks start-up parameters as already loaded. The configuration parameters are included
        /// only in the admin app.
        /// </summary>
        public void ValidateControllerParametersAtStartUp()
        {
            ValidateControllerInfoAtStartUpUserApp();
            if (Syrovio.IsAdminApp)
                ValidateConfigurationParametersAtStartUp();
            ValidateLiveDataAtStartup();
            ValidateControllerScenes();
        }

        public async Task PersistControllerInDb()
        {
            await UpdateControllerInfoInDataStoreAsync();
        }

        /// <summary>
        /// Name and Description are sent as two separate writes, and the store is updated only
        /// after both succeed.
        /// </summary>
        public async Task SaveAndUpdateControllerNameAndDescriptionAsync()
        {
            await ControllerInfo.WriteParameterAsync(x => x.Name);
            await ControllerInfo.WriteParameterAsync(x => x.Description);
            await UpdateControllerInfoInDataStoreAsync();
        }

        private async Task UpdateControllerInfoInDataStoreAsync()
        {
            // In demo mode, ControllerInfo is never written to the known-controllers store.
            if (!IsDemoModeEnabled)
            {
                await _knownControllersDataStore.SaveOrUpdateAsync(ControllerInfo);
            }
        }

        public void LoadControllerFeaturesSupported()
        {
            _appConfigurationService.LoadControllerFeaturesSupported(Type, FwVersion, IsDemoModeEnabled);
        }

        /// <summary>
        /// Sets IsUpdated without reading anything, so GetDataSource, which reads only when
        /// IsUpdated is false or a read is forced, treats these values as current. Unlike the
        /// user-app variant, this also covers the user and admin passwords.
        /// </summary>
        public void ValidateControllerInfoAtStartUp()
        {
            ControllerInfo.GetVersionParameter(@set => @set.FwVersion).IsUpdated = true;
            ControllerInfo.GetVersionParameter(@set => @set.HwVersion).IsUpdated = true;
            ControllerInfo.GetParameter<string>(x => x.SerialNumber).IsUpdated = true;
            ControllerInfo.GetParameter<string>(x => x.Gtin).IsUpdated = true;
            ControllerInfo.GetParameter<string>(x => x.Name).IsUpdated = true;
            ControllerInfo.GetParameter<bool>(x => x.UserPasswordLocked).IsUpdated = true;
            ControllerInfo.GetParameter<string>(x => x.UserPassword).IsUpdated = true;
            ControllerInfo.GetParameter<string>(x => x.AdminPassword).IsUpdated = true;
        }

        /// <summary>
        /// Marks the same values that LoadAndUpdateControllerInfoAtStartUpUserAppAsync reads.
        /// </summary>
        public void ValidateControllerInfoAtStartUpUserApp()
        {
            ControllerInfo.GetVersionParameter(@set => @set.FwVersion).IsUpdated = true;
            ControllerInfo.GetVersionParameter(@set => @set.HwVersion).IsUpdated = true;
            ControllerInfo.GetParameter<string>(x => x.SerialNumber).IsUpdated = true;
            ControllerInfo.GetParameter<string>(x => x.Gtin).IsUpdated = true;
            ControllerInfo.GetParameter<string>(x => x.Name).IsUpdated = true;
            ControllerInfo.GetParameter<bool>(x => x.UserPasswordLocked).IsUpdated = true;
        }

        #region Connection status notification

        /// <summary>
        /// Callback from the BLE Stack will handle Controllers parameters that are
        /// described as Short Notification Enabled!
        /// Changed value is updated in the Controller Parameters
        /// </summary>
        /// <param name="pcsChangeParameter">The notified parameter.</param>
        void PropertyShortNotificationCallback(PcsParameter pcsChangeParameter)
        {
            if (pcsChangeParameter == null)
                return;
            // A null notification is dropped first. Notifications of topics that bypass the model,
            // the firmware updater and curves/timers, are published as events and handling ends
            // here.
            if (OnNonModelParameterValueChanged(pcsChangeParameter)) return;

            var bd = _bleDevice.Id;
            var metaData = pcsChangeParameter.ParameterMetaData;
            var topicId = (byte)(metaData.TopicId);
            var propertyId = metaData.PropertyId;

            // The notification is a separate parameter object. Its topic and property select the
            // model parameter that receives the data, and a pair with no model parameter is
            // ignored.
            var targetParameter= this.GetParameter(topicId, propertyId);
            if (targetParameter == null)
                return;
            OnModelParameterValueChanged(targetParameter, pcsChangeParameter);
        }

        /*
         * Special handling when a single parameter is feeded with values from Notification
         */

        private bool OnNonModelParameterValueChanged(PcsParameter pcsChangeParameter)
        {
            var bd = _bleDevice.Id;
            var metaData = pcsChangeParameter.ParameterMetaData;
            var propId = metaData.PropertyId;

            // Only these two topics are handled here. For any other topic, the caller goes on to
            // the model lookup.
            switch (metaData.TopicId)
            {
                case TopicIds.FirmwareUpdater:
                    _eventAggregator.GetEvent<FirmwareUpdateEvent>().Publish(pcsChangeParameter);
                    return true;
                case TopicIds.CurvesTimers:
                    _eventAggregator.GetEvent<HclFastPlayStartStopEvent>().Publish(pcsChangeParameter);
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Stores the notified data in the model parameter and collects the events that its topic
        /// and property call for. It then publishes each event with the model parameter as payload.
        /// </summary>
        private void OnModelParameterValueChanged(PcsParameter targetParameter, PcsParameter pcsChangeParameter)
        {
            IList<PubSubEvent<PcsParameter>> eventsSent = new List<PubSubEvent<PcsParameter>>();
            //local var for conclusory print 
            var eventText = String.Empty;
            byte[] oldData = null;

            string eventDbg = $"\nEVENT Notification from Controller:   [{DateTime.Now:HH:mm:ss.fff}]" +
                    $"\n   pcsChangeParameter   {pcsChangeParameter}";
            eventDbg +=
                    $"\n   targetParameter      {targetParameter}" +
                    $"\n   new data             {pcsChangeParameter.Data.ToHexString()}";

            // The previous data is taken before the model parameter is updated, so the status
            // bytes can be compared further down.
            oldData = targetParameter.Data;

            //due to minibox calculation we cannot evaluate READ only callback!
            var tpmetaData = targetParameter.ParameterMetaData;
            // Short and medium notifications carry the value itself and replace the model data.
            // For any other type, the model parameter is marked not updated, so its next
            // non-forced read through GetDataSource fetches it from the controller again.
            if (tpmetaData.PropertyType == PropertyType.Short || tpmetaData.PropertyType == PropertyType.Medium)
            {
                targetParameter.Data = pcsChangeParameter.Data;
                targetParameter.IsUpdated = true;
            }
            else
            {
                targetParameter.IsUpdated = false;
            }

            switch (tpmetaData.TopicId)
            {
                case TopicIds.Reserved0:
                case TopicIds.ControllerInfo:
                case TopicIds.ControllerActionState:
                    Logger.Current.Debug($"TopicId '{tpmetaData.TopicId}' not handled");
                    /* all snapshot paramter are ignored */
                    break;

                // A change to any of the four configuration topics raises the same
                // ConfigurationParameterChangedEvent.
                case TopicIds.ConfigurationInfo:
                case TopicIds.ConfigurationParameter:
                case TopicIds.ConfigurationParameterExtended:
                case TopicIds.ConfigurationParameterInternal:
                    Utils.Utils.AddSorted(eventsSent, _eventAggregator.GetEvent<ConfigurationParameterChangedEvent>());
                    break;

                case TopicIds.LiveData:
                    // Each listed live-data property maps to its own event; properties not listed
                    // here raise none.
                    switch (tpmetaData.PropertyId )
                    {
                        // The three Arlx properties are stored but raise no event.
                        case LiveDataPcsProperties.Arlx1: /* 14: */
                        case LiveDataPcsProperties.Arlx2: /* 15: */
                        case LiveDataPcsProperties.Arlx3: /* 16: */
                            break;
                        case LiveDataPcsProperties.ErrorCode: /* ERROR_CODE = 1; */
                            Utils.Utils.AddSorted(eventsSent, _eventAggregator.GetEvent<ControllerErrorOccurredEvent>());
                            break;
                        case LiveDataPcsProperties.DayLightRegulationStatus: /* DAY_LIGHT_REGULATION_STATUS = 3; */
                            Utils.Utils.AddSorted(eventsSent, _eventAggregator.GetEvent<LightRegulationStatusChangedEvent>());
                            break;
                        case LiveDataPcsProperties.TwPresent: /* TW_PRESENT = 12; */
                            Utils.Utils.AddSorted(eventsSent, _eventAggregator.GetEvent<TwPresentStatusChangedEvent>());
                            break;
                        case LiveDataPcsProperties.NofLightSensors: /* NOF_LIGHT_SENSORS = 11; */
                            Utils.Utils.AddSorted(eventsSent, _eventAggregator.GetEvent<NumberOfLightSensorsChangedEvent>());
                            break;
                        case LiveDataPcsProperties.LightSensorPresent: /* LIGHT_SENSOR_PRESENT = 13; */
                            Utils.Utils.AddSorted(eventsSent, _eventAggregator.GetEvent<LightSensorPresentChangedEvent>());
                            break;
                        // Bytes 0 to 2 of the status are compared one by one, and each byte that
                        // differs adds its own event. For example, with old data 01 00 00 and new
                        // data 01 02 00, only HclStatusChangedEvent is added. Both arrays need at
                        // least four bytes, since byte 3 is read as well.
                        case LiveDataPcsProperties.ControllerStatusUpdate: /* CONTROLLER_STATUS_UPDATE = 17; */
                            if (oldData[0] != targetParameter.Data[0])
                            {
                                // Controller Status (i.e. On, Off,, Emergency Mode, Identify Mode )
                                eventsSent.Add(_eventAggregator.GetEvent<ControllerStatusChangedEvent>());
                                eventText += "Controller Status; ";
                            }
                            if (oldData[1] != targetParameter.Data[1])
                            {
                                // HCL Mode Status (i.e. HCL OFF, RUN, MAX, NIGHT, DIM, ...)
                                eventsSent.Add(_eventAggregator.GetEvent<HclStatusChangedEvent>());
                                eventText += "HCL Status; ";
                            }
                            if (oldData[2] != targetParameter.Data[2])
                            {
                                // Timer Mode Status (i.e. Timer OFF, Timer RUN)
                                eventsSent.Add(_eventAggregator.GetEvent<TimerStatusChangedEvent>());
                                eventText += "Timer Status; ";
                            }

                            var oldControllerStatus = oldData[3];
                            var newControllerStatus = targetParameter.Data[3];

                            eventDbg += $"\n   targetData         {targetParameter.Data.ToHexString()} {DateTime.Now:HH:mm:ss.fff} => {eventText}";
                            break;
                    }
                    break;

                // These topics reach the model but only write a debug log entry; their
                // notifications raise no event here.
                case TopicIds.FirmwareUpdater:
                case TopicIds.CurvesTimers:
                case TopicIds.Production:
                case TopicIds.Network:
                case TopicIds.RtcTime:
                case TopicIds.Scenes:
                case TopicIds.SecureAuthentication:
                case TopicIds.ConnectedDevicesInfo:
                    Logger.Current.Debug($"TopicId '{tpmetaData.TopicId}' not handled");
                    break;
            }

            // Events are published in the order they were collected, each with the updated model
            // parameter.
            if (eventsSent.Count > 0)
            {
                foreach (var ev in eventsSent)
                {
                    ev.Publish(targetParameter);
                    eventDbg = string.Format("{0}\n   => Published event   {1} [{2:HH:mm:ss.fff}]", eventDbg, ev, DateTime.Now);
                }
            }
        }
        /// <summary>
        /// Re-reads the daylight-regulation parameter from the controller, forced, in two cases:
        /// the live-data status is plain active and IsDayLightRegulationActive is set, or the
        /// status is one of the level-limited, off-target, no-sensor, busy or settling states and
        /// the flag is cleared. Any other status changes nothing.
        /// </summary>
        private void OnLightRegulationStatusChanged()
        {
            switch ((LightRegulationState)LiveDataPage.LightRegulationStatus)
            {
                case LightRegulationState.DayLightRegulationActive:
                    {
                        // if day light regulation is active the controller automatically switch off day light regulation.
                        // in this case we have to update the UI to show the new value.
                        if (IsDayLightRegulationActive)
                        {
                            Configuration.ConfigParameters.DayLightRegulation.GetAsync(true);
                        }
                        break;
                    }
                case LightRegulationState.DayLightRegulationActiveLevelLimited:
                case LightRegulationState.DayLightRegulationActiveOffTargetLowerRange:
                case LightRegulationState.DayLightRegulationActiveOffTargetUpperRange:
                case LightRegulationState.DayLightRegulationActiveOffNoLightSensor:
                case LightRegulationState.DayLightRegulationActiveOffSystemBusy:
                case LightRegulationState.DayLightRegulationActiveOffSettling:
                    {
                        // read day light regulation status from the controller to keep the UI up to date.
                        if (!IsDayLightRegulationActive)
                        {
                            Configuration.ConfigParameters.DayLightRegulation.GetAsync(true);
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        #endregion Notification from Controller
        /// <summary>
        /// Returns false when any step throws and true otherwise; no earlier write is undone after
        /// a failure. The given configuration is merged first, and every later write reads its
        /// values from this.Configuration.
        /// </summary>
        public async Task<bool> ApplyConfigurationAsync(global::Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration.Configuration configuration)
        {
            try
            {
                await CommonApplyAsync(configuration);
                // With fast reads, the configuration goes out page by page and feature by feature.
                // Otherwise, each configuration parameter is written on its own.
                if (IsFastReadSupported)
                {
                    await WriteOneByteParametersPageAsync();
                    await WriteTwoByteParametersPageAsync();
                    await WriteExtendedParametersPageAsync();
                    await WriteGroupsConfigurationPropertiesAsync();
                    // Optional parts are written only when the controller supports them, in this
                    // order: curves, DALI, push-button configuration, swarm, grouping.
                    if (IsHclSupported)
                    {
                        await WriteCurvesConfigurationAsync();
                    }
                    if (IsDaliParametersSupported)
                    {
                        await WriteDaliParametersAsync();
                    }
                    if (IsIntegratedInputDeviceAdvancedConfigurationSupported)
                    {
                        await WriteIntegratedPushButtonConfigurationAsync();
                    }
                    if (IsSwarmSupported)
                    {
                        await WriteSwarmConfigurationBulk();
                    }
                    if (IsGroupingSupported)
                    {
                        if (configuration.GroupingEnabled)
                        {
                            // Grouping mode is switched on before any name is set. Only non-empty
                            // names are written, so an empty name leaves that group's current name
                            // on the controller.
                            await EcgDevicesManager.EnableGroupingMode();
                            if (!string.IsNullOrEmpty(configuration.Group1Name))
                            {
                                await GroupsManager.SetGroupNameAsync(GroupIdType.GroupId1, configuration.Group1Name);
                            }
                            if (!string.IsNullOrEmpty(configuration.Group2Name))
                            {
                                await GroupsManager.SetGroupNameAsync(GroupIdType.GroupId2, configuration.Group2Name);
                            }
                            if (!string.IsNullOrEmpty(configuration.Group3Name))
                            {
                                await GroupsManager.SetGroupNameAsync(GroupIdType.GroupId3, configuration.Group3Name);
                            }
                            if (!string.IsNullOrEmpty(configuration.Group4Name))
                            {
                                await GroupsManager.SetGroupNameAsync(GroupIdType.GroupId4, configuration.Group4Name);
                            }
                        }
                        else
                        {
                            // With grouping disabled in the configuration, no group names are
                            // written.
                            await EcgDevicesManager.DisableGroupingMode();
                        }
                    }
                }
                else
                {
                    // fallback mode: Write each parameter individually
                    foreach (var kvp in Configuration.ConfigParameters.GetPcsParameterList(false))
                    {
                        await kvp.Value.SetAsync();
                    }
                }

                // Presentation mode is written on its own only when it is on. In the fast path it
                // has already gone out in the byte page as well.
                if (PresentationMode.Value)
                {
                    await PresentationMode.SetAsync(true);
                }

                // Runs after all the parameter writes, and only if none of them threw.
                await ChangeFactoryNewStateAsync();
            }
            catch (Exception e)
            {
                // The exception goes to the console rather than the logger and is swallowed; the
                // caller sees only false.
                System.Console.WriteLine(e);
                return false;
            }
            return true;
        }


        private async Task CommonApplyAsync(global::Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration.Configuration configuration)
        {
            // Apply must come first, because the name and description written next, and every page
            // written by ApplyConfigurationAsync, take their values from this.Configuration.
            this.Configuration.Apply(configuration);

            try
            {
                // A failing name or description write is logged and rethrown.
                // ApplyConfigurationAsync then returns false before any page is written.
                await Configuration.Info.Name.SetAsync();
                await Configuration.Info.Description.SetAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("CommonApplyAsync", ex);
                throw;
            }
        }
        /// <summary>
        /// Copies the ten swarm values from the configuration into SwarmConfiguration and sends
        /// them in one write.
        /// </summary>
        private async Task WriteSwarmConfigurationBulk()
        {
            var ccConfig = this.Configuration.ConfigParameters;
            SwarmConfiguration.Enable = ccConfig.SwarmEnable.Value;
            SwarmConfiguration.Area = ccConfig.SwarmArea.Value;
            SwarmConfiguration.Room = ccConfig.SwarmRoom.Value;
            SwarmConfiguration.Zone = ccConfig.SwarmZone.Value;
            SwarmConfiguration.TriggerZonesBitmask = ccConfig.SwarmTriggerZones.Value;
            SwarmConfiguration.MotionDetectionCommand = ccConfig.SwarmMdCmd.Value;
            SwarmConfiguration.CentralOnCommand = ccConfig.SwarmCentralOnCmd.Value;
            SwarmConfiguration.CentralOffCommand = ccConfig.SwarmCentralOffCmd.Value;
            SwarmConfiguration.RepeatMessage = ccConfig.SwarmRepeatMessage.Value;
            SwarmConfiguration.RtcSync = ccConfig.SwarmRtcSync.Value;
            try
            {
                await SwarmConfiguration.SetAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("WriteSwarmConfigurationBulk", ex);
                throw;
            }
        }

        /// <summary>
        /// Fills the one-byte page from the configuration and sends it in one write. The exception
        /// is PresentationMode, which comes from the controller property. A failed write is logged
        /// and rethrown, so ApplyConfigurationAsync reports false.
        /// </summary>
        private async Task WriteOneByteParametersPageAsync()
        {
            var ccConfig = this.Configuration.ConfigParameters;
            ConfigurationByteParametersPage.StateAfterPowerFailure = ccConfig.StateAfterPowerFailure.Value;
            ConfigurationByteParametersPage.LsAutomaticSwitchOff = ccConfig.LsAutomaticSwitchOff.Value;
            ConfigurationByteParametersPage.LsAutomaticSwitchOn = ccConfig.LsAutomaticSwitchOn.Value;
            ConfigurationByteParametersPage.MdAutomaticSwitchOn = ccConfig.MdAutomaticSwitchOn.Value;
            ConfigurationByteParametersPage.PushButtonBehaviour = ccConfig.PushButtonBehaviour.Value;
            ConfigurationByteParametersPage.StandByLevelState = ccConfig.StandByLevelState.Value;
            ConfigurationByteParametersPage.StandByLevel = ccConfig.StandByLevel.Value;
            ConfigurationByteParametersPage.SwitchOnLevel = ccConfig.SwitchOnLevel.Value;
            ConfigurationByteParametersPage.SwitchOnMode = ccConfig.SwitchOnMode.Value;
            ConfigurationByteParametersPage.Tolerance = ccConfig.Tolerance.Value;
            ConfigurationByteParametersPage.MaxLightLevel = ccConfig.MaxLightLevel.Value;
            ConfigurationByteParametersPage.MinLightLevel = ccConfig.MinLightLevel.Value;
            ConfigurationByteParametersPage.PresentationMode = this.PresentationMode.Value;
            ConfigurationByteParametersPage.TwDetectionMode = ccConfig.TwDetectionMode.Value;
            // write to the controller
            try
            {
                await ConfigurationByteParametersPage.SetAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("WriteOneByteParametersPageAsync", ex);
                throw;
            }
        }


        /// <summary>
        /// Fills the four two-byte values; the motion-detection inhibit time is taken from
        /// MdInhibitTime.
        /// </summary>
        private async Task WriteTwoByteParametersPageAsync()
        {
            var ccConfig = this.Configuration.ConfigParameters;
            Configuration2ByteParametersPage.MaxTwLevel = ccConfig.MaxTwLevel.Value;
            Configuration2ByteParametersPage.MinTwLevel = ccConfig.MinTwLevel.Value;
            Configuration2ByteParametersPage.StandByTime = ccConfig.StandByTime.Value;
            Configuration2ByteParametersPage.MotionDetectionInhibitTime = ccConfig.MdInhibitTime.Value;
            // write to the controller
            try
            {
                await Configuration2ByteParametersPage.SetAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("WriteTwoByteParametersPageAsync", ex);
                throw;
            }
        }
        /// <summary>
        /// Fills the switch-off delay, daylight regulation, motion detection and regulation value,
        /// and writes them as one page.
        /// </summary>
        private async Task WriteExtendedParametersPageAsync()
        {
            var ccConfig = this.Configuration.ConfigParameters;
            ConfigurationExtendedParametersPage.SwitchOffDelayTime = ccConfig.SwitchOffDelayTime.Value;
            ConfigurationExtendedParametersPage.DayLightRegulation = ccConfig.DayLightRegulation.Value;
            ConfigurationExtendedParametersPage.MotionDetection = ccConfig.MotionDetection.Value;
            ConfigurationExtendedParametersPage.RegulationValue = ccConfig.RegulationValue.Value;
            // write to the controller
            try
            {
                await ConfigurationExtendedParametersPage.SetAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("WriteExtendedParametersPageAsync", ex);
                throw;
            }
        }
        /// <summary>
        /// Writes one group parameter as it stands in the configuration. Unlike the page writers,
        /// nothing is copied into it first.
        /// </summary>
        private async Task WriteGroupsPcsParameterAsync<T>(GroupsPcsParameter<T> parameter)
        {
            // write to the controller
            try
            {
                await parameter.SetAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("WriteGroupsPcsParameterAsync/parameter", ex);
                throw;
            }
        }

        private async Task WriteGroupsConfigurationPropertiesAsync()
        {
            var ccConfig = this.Configuration.ConfigParameters;
            // The seven group parameters are written one after another, and a failure stops the
            // ones that follow.
            await WriteGroupsPcsParameterAsync(ccConfig.SwitchOnModeGroups);
            await WriteGroupsPcsParameterAsync(ccConfig.SwitchOnLevelGroups);
            await WriteGroupsPcsParameterAsync(ccConfig.DayLightRegulationOffsetGroups);
            await WriteGroupsPcsParameterAsync(ccConfig.DayLightRegulationGroups);
            await WriteGroupsPcsParameterAsync(ccConfig.StandByLevelGroups);
            await WriteGroupsPcsParameterAsync(ccConfig.MinLightLevelGroups);
            await WriteGroupsPcsParameterAsync(ccConfig.MaxLightLevelGroups);
        }
        private async Task WriteCurvesConfigurationAsync()
        {
            var ccConfig = this.Configuration.ConfigParameters;
            // HclCurve_Add returns whether the curve was accepted, along with its id. Only an
            // accepted curve is sent to the controller; a rejected one is skipped without error.
            var (ret, curveId) = HclManager.HclCurve_Add(ccConfig.HclCurve1);
            if (ret)
            {
                await HclManager.HclCurve_SetAsync(curveId);
            }
        }

        /// <summary>
        /// The two DALI parameters are written one at a time, without a log entry of their own on
        /// failure.
        /// </summary>
        private async Task WriteDaliParametersAsync()
        {
            var ccConfig = this.Configuration.ConfigParameters;
            await ccConfig.DaliParamSystemFailureLevel.SetAsync();
            await ccConfig.DaliParamPowerOnLevel.SetAsync();
        }
    }
}
