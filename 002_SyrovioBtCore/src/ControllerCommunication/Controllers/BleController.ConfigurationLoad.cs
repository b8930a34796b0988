/*
 * Fills the controller's configuration model from the controller and reports when that is done.
 * The fast load reads the name, then the description or a preset substitute, then the byte,
 * extended and two-byte parameter pages and, where supported, the group and DALI parameters. It
 * then sets AreConfigurationParametersLoaded and raises ConfigurationLoadedEvent. The start-up
 * loads use paged reads when the controller supports fast reads and single-parameter reads
 * otherwise. The controller-info load ends by persisting ControllerInfo.
 */
using System;
using System.Collections.Immutable;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.ViewModels;
using Prism.Events;

namespace Syrovio.Bt.Core.ControllerCommunication.Controllers
{
    public partial class BleController : IBleController
    {
        public async Task LoadConfigurationParametersFastAsync(bool forceLoad = false)
        {
            // Once the flag is set, the whole load is skipped unless forceLoad is passed.
            if (!AreConfigurationParametersLoaded || forceLoad)
            {
                var configInfo = Configuration.Info;

                try
                {
                    var value = await configInfo.Name.GetAsync(forceLoad);

                    // The second item of the name read is checked against the preset names for
                    // this configuration type. For a preset, the description is set from the name
                    // instead of being read from the controller.
                    if (_configurationDataStore.IsPresetConfiguration(value.Item2, Configuration.Type))
                        Configuration.Description = Configuration.Name;
                    else
                        await configInfo.Description.GetAsync((forceLoad));

                    // LoadOneByteParametersPageAsync returns at once when its page is already
                    // updated and forceLoad is false.
                    await LoadOneByteParametersPageAsync(forceLoad);
                    await LoadExtendedParametersPageAsync(forceLoad);

                    if (IsGroupingSupported)
                        await LoadGroupsConfigurationPropertiesAsync(forceLoad);

                    if (IsDaliParametersSupported)
                        await LoadDaliParametersAsync(forceLoad);

                    await LoadTwoByteParametersPageAsync(forceLoad);
                    await LoadExtendedParametersPageAsync(forceLoad);
                }
                catch (Exception e)
                {
                    Logger.Current.Exception(nameof(LoadConfigurationParametersFastAsync), e);
                    throw;
                }

                // Reached only when every read succeeded. A thrown exception leaves the flag
                // false, so the next call loads again, and no ConfigurationLoadedEvent is
                // published.
                AreConfigurationParametersLoaded = true;
                _eventAggregator.GetEvent<ConfigurationLoadedEvent>().Publish();
            }
        }

        /// <summary>
        /// Reads the firmware and hardware versions, serial number, GTIN, name and user-password
        /// lock one at a time. It then persists ControllerInfo, which is skipped in demo mode.
        /// </summary>
        public async Task LoadAndUpdateControllerInfoAtStartUpUserAppAsync(bool forceRead = false)
        {
            await ControllerInfo.GetVersionParameter(set => set.FwVersion).GetAsync(forceRead);
            await ControllerInfo.GetVersionParameter(set => set.HwVersion).GetAsync(forceRead);
            await ControllerInfo.GetParameter(x => x.SerialNumber).GetAsync(forceRead);
            await ControllerInfo.GetParameter(x => x.Gtin).GetAsync(forceRead);
            await ControllerInfo.GetParameter(x => x.Name).GetAsync(forceRead);

            var passwordLockStatusReceived =
                await ControllerInfo.GetParameter(x => x.UserPasswordLocked).GetAsync(forceRead);

            await UpdateControllerInfoInDataStoreAsync();
        }

        public async Task LoadConfigurationParametersAtStartUpAsync(bool forceLoad = false)
        {
            try
            {
                // Controllers with fast reads get whole pages, each gated by the app's support for
                // its topic. Other controllers get only the daylight-regulation parameter and the
                // presentation mode, each read on its own.
                if (IsFastReadSupported)
                {
                    if (IsSupportedByApp(AppFeaturesType.TopicConfigurationParameter))
                    {
                        await LoadOneByteParametersPageAsync(forceLoad);
                        await LoadTwoByteParametersPageAsync(forceLoad);
                    }

                    if (IsSupportedByApp(AppFeaturesType.TopicConfigurationParameterExtended))
                        await LoadExtendedParametersPageAsync(forceLoad);

                    if (IsGroupingSupported)
                        await LoadGroupsConfigurationPropertiesAsync(forceLoad);
                }
                else
                {
                    await Configuration.ConfigParameters.DayLightRegulation.GetAsync(forceLoad);

                    await PresentationMode.GetAsync(forceLoad);
                }
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(LoadConfigurationParametersAtStartUpAsync), e);
                throw;
            }
        }

        private async Task LoadOneByteParametersPageAsync(bool forceLoad = false)
        {
            // An already loaded page is neither read again nor copied again into the configuration
            // unless forceLoad is set.
            if (ConfigurationByteParametersPage.IsUpdated && !forceLoad)
                return;

            try
            {
                await ConfigurationByteParametersPage.GetAsync(forceLoad);
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(LoadOneByteParametersPageAsync), e);
                throw;
            }


            var parameters = Configuration.ConfigParameters;

            // Copies the page into the configuration parameters. ErrorFilter feeds both the
            // configuration's ErrorFilter and the controller-level ErrorMuteFlags.
            // PresentationMode goes to the controller property, not into the configuration.
            parameters.LsAutomaticSwitchOff.Value = ConfigurationByteParametersPage.LsAutomaticSwitchOff;
            parameters.LsAutomaticSwitchOn.Value = ConfigurationByteParametersPage.LsAutomaticSwitchOn;
            parameters.MdAutomaticSwitchOn.Value = ConfigurationByteParametersPage.MdAutomaticSwitchOn;
            parameters.StandByLevelState.Value = ConfigurationByteParametersPage.StandByLevelState;
            parameters.StandByLevel.Value = ConfigurationByteParametersPage.StandByLevel;
            parameters.StateAfterPowerFailure.Value = ConfigurationByteParametersPage.StateAfterPowerFailure;
            parameters.MaxLightLevel.Value = ConfigurationByteParametersPage.MaxLightLevel;
            parameters.MinLightLevel.Value = ConfigurationByteParametersPage.MinLightLevel;
            parameters.SwitchOnMode.Value = ConfigurationByteParametersPage.SwitchOnMode;
            parameters.SwitchOnLevel.Value = ConfigurationByteParametersPage.SwitchOnLevel;
            parameters.ErrorFilter.Value = ConfigurationByteParametersPage.ErrorFilter;
            ErrorMuteFlags.Value = ConfigurationByteParametersPage.ErrorFilter;
            PresentationMode.Value = ConfigurationByteParametersPage.PresentationMode;
            parameters.Tolerance.Value = ConfigurationByteParametersPage.Tolerance;
            parameters.TwDetectionMode.Value = ConfigurationByteParametersPage.TwDetectionMode;

            // Called only after the copy, so it runs on the page just read.
            ValidateOneByteParametersPage();
        }

        private async Task LoadGroupParametersPageAsync(bool forceLoad = false)
        {
            var parameters = Configuration.ConfigParameters;

            ValidateGroupParametersPage();
        }
    }
}
