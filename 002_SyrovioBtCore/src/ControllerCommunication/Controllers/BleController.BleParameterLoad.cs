/*
 * Reads controller parameters into the controller's model. The live-data page is fetched as a
 * whole, and its fields are then copied into the single LiveData parameters. Group-wise
 * configuration parameters are loaded one after another, and the swarm configuration is loaded at
 * start-up when the app supports that topic. The live-data and swarm loads log any exception and
 * rethrow it, so callers see the failure.
 */
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.Enums;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Utils;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using MethodTimer;

namespace Syrovio.Bt.Core.ControllerCommunication.Controllers
{
    #region Main

    public partial class BleController : IBleController
    {
        #region Load BLE Parameters

        /// <summary>
        /// Load all LiveData and createLiveDatachange events
        /// </summary>
        [Time]
        public async Task LoadLiveDataPageFastAsync(bool forceLoad = false)
        {
            //only if somebody needs LiveData properties, the lookup 
            //will be done
            if (LiveDataPage.IsUpdated && forceLoad == false)
                return;

            try
            {
                // The page and the HCL state are both read before any value is copied. If either
                // read throws, no LiveData parameter is touched and ValidateLiveDataPage is not
                // reached.
                await LiveDataPage.GetAsync(forceLoad);
                await LiveData.ControllerHclState.GetAsync(forceLoad);
            }
            catch (Exception e)
            {
                Logger.Current.Exception("LoadLiveDataPageFastAsync", e);
                throw;
            }

            // Each field of the page is pushed into its own LiveData parameter, so code that works
            // with single parameters sees the page's values. ControllerErrors is narrowed to a
            // byte on the way.
            LiveData.GetParameter<int>(x => x.ActualLightSensorValue).Value = LiveDataPage.ActualLightSensorValue;
            LiveData.GetParameter<byte>(x => x.ControllerErrors).Value = (byte)LiveDataPage.ControllerErrors;
            LiveData.GetParameter<int>(x => x.CalculatedRegulationValue).Value = LiveDataPage.CalculatedRegulationValue;
            LiveData.GetParameter<LightRegulationState>(x => x.LightRegulationStatus).Value = LiveDataPage.LightRegulationStatus;
            LiveData.GetParameter<LightSensorPresent>(x => x.LightSensorPresent).Value = LiveDataPage.LightSensorPresent;
            LiveData.GetParameter<int>(x => x.NumberOfLightSensors).Value = LiveDataPage.NumberOfLightSensors;
            LiveData.GetParameter<int>(x => x.OperationTimerPower).Value = LiveDataPage.OperationTimerPower;
            LiveData.GetParameter<PirTestModeState>(x => x.PirTestMode).Value = LiveDataPage.PirTestMode;
            LiveData.GetParameter<TwPresent>(x => x.TwPresent).Value = LiveDataPage.TwPresent;
            LiveData.GetParameter<GroupingState>(x => x.GroupingState).Value = LiveDataPage.GroupingState;
            LiveData.GetParameter<AddressingState>(x => x.AddressingState).Value = LiveDataPage.AddressingState;

            // Called only after every field has been copied, so it runs on the complete page just
            // read.
            ValidateLiveDataPage();
        }

        /// <summary>
        /// Needed for the overview-grid, which are the input-/output-levels
        /// and the input-/output-on-of-values of the ZigBee controller peripherals
        /// </summary>
        /// <param name="forceLoad"></param>
        [Time]
        private async Task LoadGroupsConfigurationPropertiesAsync(bool forceLoad = false)
        {
            // Six byte-valued group parameters and one bool-valued one are loaded in this order.
            // Each load is awaited before the next one starts.
            await LoadGroupsPcsParameterAsync<byte>(Configuration.ConfigParameters.SwitchOnModeGroups, forceLoad);
            await LoadGroupsPcsParameterAsync<byte>(Configuration.ConfigParameters.SwitchOnLevelGroups, forceLoad);
            await LoadGroupsPcsParameterAsync<byte>(Configuration.ConfigParameters.StandByLevelGroups, forceLoad);
            await LoadGroupsPcsParameterAsync<byte>(Configuration.ConfigParameters.DayLightRegulationOffsetGroups, forceLoad);
            await LoadGroupsPcsParameterAsync<byte>(Configuration.ConfigParameters.MaxLightLevelGroups, forceLoad);
            await LoadGroupsPcsParameterAsync<byte>(Configuration.ConfigParameters.MinLightLevelGroups, forceLoad);
            await LoadGroupsPcsParameterAsync<bool>(Configuration.ConfigParameters.DayLightRegulationGroups, forceLoad);
        }

        [Time]
        public async Task LoadSwarmConfigurationParametersAtStartUpAsync(bool forceLoad = false)
        {
            try
            {
                // When the app lacks the swarm topic, nothing is read and the method returns
                // without error.
                if (IsSupportedByApp(AppFeaturesType.TopicSwarm))
                    await LoadSwarmConfigurationParametersBulkAsync(forceLoad);
            }
            catch (Exception e)
            {
                Logger.Current.Exception("LoadConfigurationParametersAtStartUpAsync", e);
                throw;
            }
        }
        #endregion
    }

    #endregion
}
