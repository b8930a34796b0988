/*
 * Startup helpers for the BLE controller: marking configuration pages and live data as already
 * updated, starting notifications, loading DALI and group parameters, finding a parameter by topic
 * and property id through reflection, and switching presentation mode. The shared state is the
 * IsUpdated flag on each parameter. The Validate methods set it, and the load helpers here skip
 * their device read while it is set unless forceLoad is passed, so calling a Validate method first
 * turns those later loads into no-ops. Presentation mode and factory-new changes run through
 * ExecuteTaskSafely, so their failures are tracked but never reach the caller.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.InputDevice;
using Syrovio.Bt.Core.Utils.MultiPushButton;
using Prism.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ControllerCommunication.Controllers
{
    public partial class BleController : IBleController
    {
        /// <summary>
        /// Reads the configured integrated push-button function set, copies it into a fresh
        /// InpDevIpbConfiguration through IpbUtils and sends that through the input-device
        /// behaviours; each call builds the configuration anew from the current configuration
        /// parameters.
        /// </summary>
        private async Task WriteIntegratedPushButtonConfigurationAsync()
        {
            IpbFunctionalSet ipb = Configuration.ConfigParameters.IntegratedPushButtonBehaviour;
            var conf = new InpDevIpbConfiguration();
            IpbUtils.LoadIpbFunctionSet(conf, ipb.FunctionSet);
            await InpDevicesManager.InpDevBehaviours.SetIntegratedPbConfigurationAsync(conf);
        }

        public bool AreConfigurationParametersLoaded { get; private set; }

        #region Startup

        /// <summary>
        /// Marks the one-byte, two-byte and extended pages only; the group and swarm parameters are
        /// marked by their own methods, which this method does not call.
        /// </summary>
        public void ValidateConfigurationParametersAtStartUp()
        {
            ValidateOneByteParametersPage();
            ValidateTwoByteParametersPage();
            ValidateExtendedParametersPage();
        }

        /// <summary>
        /// Besides the configuration parameters, this page also covers the controller's own
        /// PresentationMode and ErrorMuteFlags parameters.
        /// </summary>
        private void ValidateOneByteParametersPage()
        {
            var configParameters = Configuration.ConfigParameters;

            configParameters.LsAutomaticSwitchOff.IsUpdated = true;
            configParameters.LsAutomaticSwitchOn.IsUpdated = true;
            configParameters.MdAutomaticSwitchOn.IsUpdated = true;
            configParameters.StandByLevel.IsUpdated = true;
            configParameters.StandByLevelState.IsUpdated = true;
            configParameters.MaxLightLevel.IsUpdated = true;
            configParameters.MinLightLevel.IsUpdated = true;
            configParameters.StateAfterPowerFailure.IsUpdated = true;
            configParameters.SwitchOnMode.IsUpdated = true;
            configParameters.SwitchOnLevel.IsUpdated = true;
            configParameters.ErrorFilter.IsUpdated = true;
            configParameters.Tolerance.IsUpdated = true;
            configParameters.TwDetectionMode.IsUpdated = true;
            PresentationMode.IsUpdated = true;
            ErrorMuteFlags.IsUpdated = true;
        }

        private void ValidateGroupParametersPage()
        {
            var configParameters = Configuration.ConfigParameters;

            configParameters.SwitchOnModeGroups.IsUpdated = true;
            configParameters.SwitchOnLevelGroups.IsUpdated = true;
            configParameters.StandByLevelGroups.IsUpdated = true;
            configParameters.DayLightRegulationOffsetGroups.IsUpdated = true;
            configParameters.MaxLightLevelGroups.IsUpdated = true;
            configParameters.MinLightLevelGroups.IsUpdated = true;
        }

        private void ValidateTwoByteParametersPage()
        {
            var configParameters = Configuration.ConfigParameters;

            configParameters.StandByTime.IsUpdated = true;
            configParameters.SwitchOnColorTemp.IsUpdated = true;
            configParameters.MaxTwLevel.IsUpdated = true;
            configParameters.MinTwLevel.IsUpdated = true;
            configParameters.PhysMaxCtLevel.IsUpdated = true;
            configParameters.PhysMinCtLevel.IsUpdated = true;
            configParameters.MdInhibitTime.IsUpdated = true;
        }

        private void ValidateExtendedParametersPage()
        {
            var configParameters = Configuration.ConfigParameters;

            configParameters.SwitchOffDelayTime.IsUpdated = true;
            configParameters.MotionDetection.IsUpdated = true;
            configParameters.RegulationValue.IsUpdated = true;
            configParameters.DayLightRegulation.IsUpdated = true;
        }

        private void ValidateSwarmConfigurationParameters()
        {
            var configParameters = Configuration.ConfigParameters;
            configParameters.SwarmEnable.IsUpdated = true;
            configParameters.SwarmArea.IsUpdated = true;
            configParameters.SwarmRoom.IsUpdated = true;
            configParameters.SwarmZone.IsUpdated = true;
            configParameters.SwarmTriggerZones.IsUpdated = true;
            configParameters.SwarmMdCmd.IsUpdated = true;
            configParameters.SwarmCentralOnCmd.IsUpdated = true;
            configParameters.SwarmCentralOffCmd.IsUpdated = true;
            configParameters.SwarmRepeatMessage.IsUpdated = true;
            configParameters.SwarmRtcSync.IsUpdated = true;
        }

        public void ValidateLiveDataAtStartup()
        {
            ValidateLiveDataPage();
        }

        /// <summary>
        /// Subscribes to the combined level and colour-temperature characteristic when tunable
        /// white commands are supported, and to the plain light level otherwise, then to identify
        /// v2 and change notifications in that order; the first failing subscription stops the rest
        /// and its exception propagates.
        /// </summary>
        public async Task StartNotificationsAsync()
        {
            var methodTimerStopwatch = Stopwatch.StartNew();

            try
            {
                if (IsTunableWhiteCmdSupported)
                {
                    await Levels.StartNotificationsAsync();
                }
                else
                {
                    await LightLevel.StartNotificationsAsync();
                }

                await IdentifyV2.StartNotificationsAsync();
                await ChangeNotification.StartNotificationsAsync();
            }
            finally
            {
                // Runs in finally, so the elapsed time is logged even when a subscription throws.
                methodTimerStopwatch.Stop();
                // The empty Type array selects the parameterless overload, which this method is.
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(StartNotificationsAsync), new Type[0]), methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Each parameter is found through an expression selector on LiveData; the HCL state is a
        /// complex parameter and so goes through GetComplexParameter.
        /// </summary>
        public void ValidateLiveDataPage()
        {
            LiveData.GetParameter(x => x.ActualLightSensorValue).IsUpdated = true;
            LiveData.GetParameter(x => x.CalculatedRegulationValue).IsUpdated = true;
            LiveData.GetParameter(x => x.ControllerErrors).IsUpdated = true;
            LiveData.GetParameter(x => x.LightRegulationStatus).IsUpdated = true;
            LiveData.GetParameter(x => x.LightSensorPresent).IsUpdated = true;
            LiveData.GetParameter(x => x.NumberOfLightSensors).IsUpdated = true;
            LiveData.GetParameter(x => x.OperationTimerPower).IsUpdated = true;
            LiveData.GetParameter(x => x.PirTestMode).IsUpdated = true;
            LiveData.GetParameter(x => x.TwPresent).IsUpdated = true;
            LiveData.GetParameter(x => x.GroupingState).IsUpdated = true;
            LiveData.GetParameter(x => x.AddressingState).IsUpdated = true;
            LiveData.GetComplexParameter(x => x.ControllerHclState).IsUpdated = true;
        }

        /// <summary>
        /// Skips the read when the parameter is already updated and no force is requested;
        /// otherwise it reads with the same force flag, and a failure is logged and rethrown to the
        /// caller.
        /// </summary>
        private async Task LoadGroupsPcsParameterAsync<T>(GroupsPcsParameter<T> parameter, bool forceLoad = false)
        {
            if (parameter.IsUpdated && (!forceLoad))
            {
                return;
            }

            try
            {
                await parameter.GetAsync(forceLoad);
            }
            catch (Exception e)
            {
                Logger.Current.Exception("LoadGroupsPcsParameterAsync/parameter", e);
                throw;
            }
        }

        /// <summary>
        /// The two DALI parameters are checked and read independently, so one already updated does
        /// not stop the other from loading; a failure on the first one is rethrown before the
        /// second is tried.
        /// </summary>
        private async Task LoadDaliParametersAsync(bool forceLoad = false)
        {
            if (!Configuration.ConfigParameters.DaliParamSystemFailureLevel.IsUpdated || forceLoad)
            {
                try
                {
                    await Configuration.ConfigParameters.DaliParamSystemFailureLevel.GetAsync(forceLoad);
                }
                catch (Exception e)
                {
                    Logger.Current.Exception("LoadDaliParametersAsync", e);
                    throw;
                }
            }

            if (!Configuration.ConfigParameters.DaliParamPowerOnLevel.IsUpdated || forceLoad)
            {
                try
                {
                    await Configuration.ConfigParameters.DaliParamPowerOnLevel.GetAsync(forceLoad);
                }
                catch (Exception e)
                {
                    Logger.Current.Exception("LoadDaliParametersAsync", e);
                    throw;
                }
            }
        }

        #endregion Startup

        /// <summary>
        /// Searches this controller's object graph. An exception during the search gets the topic
        /// and property ids attached to its Data, is tracked as a warning and logged, and null is
        /// returned. A plain miss also returns null, but without any log.
        /// </summary>
        private PcsParameter GetParameter(byte topicId, byte propertyId)
        {
            try
            {
                return GetParameter(this, topicId, propertyId, 0);
            }
            catch (Exception e)
            {
                e.Data["TopicId"] = topicId;
                e.Data["PropertyId"] = propertyId;

                Track.TrackWarning(e, GetType().Name, "Parameter not found.");
                Logger.Current.Error($"Parameter not found. TopicId: {topicId}; PropertyId: {propertyId}.");
                return null;
            }
        }

        /// <summary>
        /// Recursion enters only property types whose namespace starts with this one, compared
        /// case-insensitively.
        /// </summary>
        private static string BaseNamespace => typeof(Core.Syrovio).Namespace;

        /// <summary>
        /// Depth-first search. A ParameterSet is searched through its own parameter list. Any other
        /// object has its public instance properties visited in the order reflection returns them:
        /// PcsParameter properties are matched directly, collections are skipped, and types in the
        /// base namespace are searched recursively. The first match wins, and null is returned when
        /// nothing matches.
        /// </summary>
        private static PcsParameter GetParameter(object target, byte topicId, byte propertyId, int level)
        {
            if (target == null)
            {
                return null;
            }

            var parameterSet = target as ParameterSet;
            if (parameterSet != null)
            {
                var result = GetParameter(parameterSet, topicId, propertyId);
                return result;
            }

            var properties = target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (var property in properties)
            {
                var propertyType = property.PropertyType;
                // The getter runs for every public property, including those that are then
                // skipped.
                object propertyValue = property.GetValue(target);

                // A null PcsParameter value reaches DoesMatch, whose exception handler turns it
                // into a logged non-match.
                if (typeof(PcsParameter).IsAssignableFrom(propertyType))
                {
                    var parameter = (PcsParameter)propertyValue;
                    if (DoesMatch(parameter, topicId, propertyId))
                    {
                        return parameter;
                    }
                }
                else if (propertyType.IsArray || typeof(IEnumerable).IsAssignableFrom(propertyType))
                {
                    // It is enumerable, we don't care.
                }
                else if (
                    propertyType.Namespace.StartsWith(BaseNamespace, StringComparison.OrdinalIgnoreCase))
                {
                    var resultOfRecursion = GetParameter(propertyValue, topicId, propertyId, level + 1);
                    if (resultOfRecursion != null)
                    {
                        return resultOfRecursion;
                    }
                }
                else
                {
                    // Do not look into third party classes.
                }
            }

            return null;
        }

        private static PcsParameter GetParameter(ParameterSet parameterSet, byte topicId, byte propertyId)
        {
            var pcsParameter = parameterSet
                .GetAllParameters()
                .FirstOrDefault(parameter => DoesMatch(parameter, topicId, propertyId));
            return pcsParameter;
        }

        private static bool DoesMatch(PcsParameter parameter, byte topicId, byte propertyId)
        {
            try
            {
                // Both ids must match; the topic id is cast to byte before the comparison.
                return (byte)parameter.ParameterMetaData.TopicId == topicId && parameter.ParameterMetaData.PropertyId == propertyId;
            }
            catch (Exception e)
            {
                Logger.Current.Exception("DoesMatch", e);
            }

            return false;
        }

        /// <summary>
        /// Awaits the task and tracks any exception as a warning under the caller's name without
        /// rethrowing, so the caller always completes normally; for example, a failure inside
        /// ChangeFactoryNewStateAsync is tracked as "ChangeFactoryNewStateAsync".
        /// </summary>
        protected async Task ExecuteTaskSafely(Func<Task> getTask, [CallerMemberName] string callerMemberName = "")
        {
            try
            {
                await getTask();
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, GetType().Name, callerMemberName);
            }
        }

        public bool HasMotionSensor => HasLightSensor;

        /// <summary>
        /// The LuxEye Dali and LuxEye Switch types count as having a light sensor whatever live
        /// data reports; every other type depends on LiveData.LightSensorPresent being Yes.
        /// </summary>
        public bool HasLightSensor
            => Type == ControllerTypes.LuxEyeDali || Type == ControllerTypes.LuxEyeSwitch || LiveData.LightSensorPresent == LightSensorPresent.Yes;

        /// <summary>
        /// Reports false while the extended parameters page is null.
        /// </summary>
        public bool IsDayLightRegulationActive => ConfigurationExtendedParametersPage?.DayLightRegulation ?? false;

        public int HowManyLsSensorAreActive { get; set; }

        public Network Network { get; private set; }

        public byte NetworkIndex { get; set; }

        public LiveData LiveData { get; private set; }

        public PcsParameter<byte> ErrorMuteFlags { get; private set; }

        public PcsParameter<bool> PresentationMode { get; private set; }

        /// <summary>
        /// Fixed at 1 for the two LuxEye types; every other type takes the count from live data.
        /// </summary>
        public int NumberOfLightSensors
        {
            get
            {
                if (Type == ControllerTypes.LuxEyeDali || Type == ControllerTypes.LuxEyeSwitch)
                {
                    return 1;
                }
                else
                {
                    return LiveData.NumberOfLightSensors;
                }
            }
        }

        /// <summary>
        /// The LuxEyeDali case falls through to default, so every controller type returns 1.
        /// </summary>
        public int NumberOfMotionSensors
        {
            get
            {
                switch (Type)
                {
                    case ControllerTypes.LuxEyeDali:
                    default:
                        return 1;
                }
            }
        }

        public bool IsPresentationModeActive => PresentationMode.Value;

        public async Task UpdateNetworkInfoAsync(bool forceLoad = false)
        {
            await Network.LoadNetworkInfoAsync(forceLoad);
        }

        public async Task LoadStateInfoAsync(bool forceLoad = false)
        {
            await Network.LoadStateInfoAsync(forceLoad);
        }

        /// <summary>
        /// Reads the flag and, only when the second item of the result is true, writes false and
        /// publishes FactoryNewStatusChangedEvent; a failed read or write is tracked and no event
        /// is published.
        /// </summary>
        public async Task ChangeFactoryNewStateAsync()
        {
            await ExecuteTaskSafely(async () =>
            {
                var factoryNewState = await _isFactoryNew.GetAsync();
                if (factoryNewState.Item2)
                {
                    await _isFactoryNew.SetAsync(false);
                    _eventAggregator.GetEvent<FactoryNewStatusChangedEvent>().Publish();
                }
            });
        }

        public async Task ActivatePresentationModeAsync()
        {
            await TogglePresentationModeAsync(true);
        }

        public async Task StopPresentationModeAsync()
        {
            await TogglePresentationModeAsync(false);
        }

        /// <summary>
        /// Order matters: the PresentationMode flag is written before the single-office
        /// configuration is applied, and the event is published last. A failure at any step skips
        /// the remaining steps, is tracked by ExecuteTaskSafely and is not thrown. Activation sets
        /// RegulationValue to 30; deactivation applies the new configuration without changing that
        /// value.
        /// </summary>
        private async Task TogglePresentationModeAsync(bool isPresentationModeActive)
        {
            await ExecuteTaskSafely(async () =>
            {
                Controller.Configuration.Configuration configuration = CreateSingleOfficeConfiguration();
                if (isPresentationModeActive)
                {
                    configuration.RegulationValue = 30;
                }

                await PresentationMode.SetAsync(isPresentationModeActive);
                await ApplyConfigurationAsync(configuration);

                var msg = new PresentationModeChangedMessage(isPresentationModeActive);
                _eventAggregator.GetEvent<PresentationModeChangedEvent>().Publish(msg);
            });
        }

        /// <summary>
        /// Builds a fresh single-office profile configuration for this controller's type and
        /// firmware version.
        /// </summary>
        private Controller.Configuration.Configuration CreateSingleOfficeConfiguration()
        {
            return new Controller.Configuration.Configuration(Controller.Configuration.ProfileType.SingleOffice, Type,
                FwVersion);
        }
    }
}
