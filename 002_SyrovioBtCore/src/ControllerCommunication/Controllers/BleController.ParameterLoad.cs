/*
 * Reads controller parameters over BLE and copies them into the shared
 * Configuration.ConfigParameters model. Each loader follows the same pattern: start a stopwatch,
 * fetch a parameter page (or single parameters) with GetAsync, log and rethrow any read failure,
 * copy the fetched fields into the config parameters, and, for the paged loaders, run a matching
 * validation method. The three page loaders return early when their page is already updated and no
 * forced reload is asked for. Every loader reports its elapsed time to MethodTimeLogger from a
 * finally block, so timing is logged even when a read throws.
 */
using System;
using Syrovio.Bt.Core.Models;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Helpers;
using Plugin.BLE.Abstractions.EventArgs;
using Syrovio.Bt.Core.Models.App;
using System.Linq;
using System.Collections.Immutable;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.ControllerCommunication.Controllers
{
    public partial class BleController : IBleController
    {
        #region Load parameters

        /// <summary>
        /// Chooses between one fast page read and a series of single-parameter reads, based on
        /// IsFastReadSupported; forceLoad is passed through unchanged to whichever path runs.
        /// </summary>
        public async Task LoadLiveDataAtStartupAsync(bool forceLoad = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();

            try
            {
                if (IsFastReadSupported)
                {
                    await LoadLiveDataPageFastAsync(forceLoad);
                }
                else
                {
                    await LoadLiveDataSlowAsync(forceLoad);
                }
            }
            finally
            {
                methodTimerStopwatch.Stop();
                // The method is looked up by name plus its single bool parameter; because it is
                // public, the default binding flags find it.
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(LoadLiveDataAtStartupAsync), new[] { typeof(bool) }), methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        private async Task LoadExtendedParametersPageAsync(bool forceLoad = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();

            try
            {
                // Skip guard: with IsUpdated true and forceLoad false, no BLE read happens and the
                // config parameters keep their current values, but the finally block still logs
                // the short elapsed time.
                if (ConfigurationExtendedParametersPage.IsUpdated && !forceLoad)
                {
                    return;
                }

                try
                {
                    await ConfigurationExtendedParametersPage.GetAsync(forceLoad);
                }
                catch (Exception ex)
                {
                    Logger.Current.Exception(nameof(LoadExtendedParametersPageAsync), ex);
                    // Rethrowing with a bare throw keeps the original stack trace; the copy and
                    // validation steps below are skipped, so the config parameters keep their
                    // previous values.
                    throw;
                }

                var configParameters = Configuration.ConfigParameters;

                // Each config parameter takes the page value through its Value property, so the
                // model only changes after the whole page has been read successfully.
                configParameters.SwitchOffDelayTime.Value = ConfigurationExtendedParametersPage.SwitchOffDelayTime;
                configParameters.MotionDetection.Value = ConfigurationExtendedParametersPage.MotionDetection;
                configParameters.RegulationValue.Value = ConfigurationExtendedParametersPage.RegulationValue;
                configParameters.DayLightRegulation.Value = ConfigurationExtendedParametersPage.DayLightRegulation;

                // Validation runs only after all four values are assigned, so it sees the complete
                // page at once.
                ValidateExtendedParametersPage();
            }
            finally
            {
                methodTimerStopwatch.Stop();
                // Private instance methods are not found by GetMethod's default public lookup, so
                // NonPublic and Instance flags are passed together with the bool parameter
                // signature.
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(LoadExtendedParametersPageAsync), BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null), methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        private async Task LoadTwoByteParametersPageAsync(bool forceLoad = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();

            try
            {
                if (Configuration2ByteParametersPage.IsUpdated && !forceLoad)
                {
                    return;
                }

                try
                {
                    await Configuration2ByteParametersPage.GetAsync(forceLoad);
                }
                catch (Exception ex)
                {
                    Logger.Current.Exception(nameof(LoadTwoByteParametersPageAsync), ex);
                    throw;
                }

                var configParameters = Configuration.ConfigParameters;

                configParameters.StandByTime.Value = Configuration2ByteParametersPage.StandByTime;
                // The page's tunable-white power-up value feeds SwitchOnColorTemp, and the
                // physical tunable-white limits below feed the PhysMax/PhysMin colour-temperature
                // parameters.
                configParameters.SwitchOnColorTemp.Value = Configuration2ByteParametersPage.TunableWhiteAfterPowerUp;
                configParameters.MaxTwLevel.Value = Configuration2ByteParametersPage.MaxTwLevel;
                configParameters.MinTwLevel.Value = Configuration2ByteParametersPage.MinTwLevel;
                configParameters.PhysMaxCtLevel.Value = Configuration2ByteParametersPage.PhysicalMaxTwLevel;
                configParameters.PhysMinCtLevel.Value = Configuration2ByteParametersPage.PhysicalMinTwLevel;
                configParameters.MdInhibitTime.Value = Configuration2ByteParametersPage.MotionDetectionInhibitTime;

                ValidateTwoByteParametersPage();
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(LoadTwoByteParametersPageAsync), BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null), methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        private async Task LoadSwarmConfigurationParametersBulkAsync(bool forceLoad = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();

            try
            {
                // Same skip rule as the other pages: an already updated swarm configuration is
                // reused unless forceLoad is true.
                if (SwarmConfiguration.IsUpdated && !forceLoad)
                {
                    return;
                }

                try
                {
                    await SwarmConfiguration.GetAsync(forceLoad);
                }
                catch (Exception ex)
                {
                    Logger.Current.Exception(nameof(LoadSwarmConfigurationParametersBulkAsync), ex);

                    throw;
                }

                var configParameters = Configuration.ConfigParameters;

                configParameters.SwarmEnable.Value = SwarmConfiguration.Enable;
                configParameters.SwarmArea.Value = SwarmConfiguration.Area;
                configParameters.SwarmRoom.Value = SwarmConfiguration.Room;
                configParameters.SwarmZone.Value = SwarmConfiguration.Zone;
                // The trigger zones are copied as the raw bitmask, with no per-zone decoding here.
                configParameters.SwarmTriggerZones.Value = SwarmConfiguration.TriggerZonesBitmask;
                configParameters.SwarmMdCmd.Value = SwarmConfiguration.MotionDetectionCommand;
                configParameters.SwarmCentralOnCmd.Value = SwarmConfiguration.CentralOnCommand;
                configParameters.SwarmCentralOffCmd.Value = SwarmConfiguration.CentralOffCommand;
                configParameters.SwarmRepeatMessage.Value = SwarmConfiguration.RepeatMessage;
                configParameters.SwarmRtcSync.Value = SwarmConfiguration.RtcSync;

                // Validation runs once, after all ten swarm values have been assigned.
                ValidateSwarmConfigurationParameters();
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(LoadSwarmConfigurationParametersBulkAsync), BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null), methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// There is no IsUpdated guard here; forceUpdate goes straight to
        /// ReadControllerScenesAsync, which decides whether to read again.
        /// </summary>
        public async Task LoadSceneConfigurationParametersAsync(bool forceUpdate = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                await ReadControllerScenesAsync(forceUpdate);

                var configParameters = Configuration.ConfigParameters;
                // The list is cleared only after the scene read succeeds, so a failed read leaves
                // the old scenes in place; clearing first stops repeated loads from adding
                // duplicates.
                configParameters.Scenes.ControllerSceneList.Clear();
                foreach (var controllerSceneEntry in ControllerInfo.ControllerScenesGroupcast.ControllerScenesList)
                {
                    // Each entry's Value becomes one SceneModel, with its Index used as the scene
                    // Id; the scenes are added in the enumeration order of ControllerScenesList.
                    configParameters.Scenes.ControllerSceneList.Add(new SceneModel() { Id = controllerSceneEntry.Value.Index, Name = controllerSceneEntry.Value.Name, FadeInTimeInS = controllerSceneEntry.Value.FadeInTimeInS, ColorTemperatures = controllerSceneEntry.Value.TwLevels, LightLevels = controllerSceneEntry.Value.LightLevels });
                }
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(LoadSceneConfigurationParametersAsync), new[] { typeof(bool) }), methodTimerStopwatch.ElapsedMilliseconds);
            }
        }

        public async Task LoadLiveDataSlowAsync(bool forceLoad = false)
        {
            var methodTimerStopwatch = Stopwatch.StartNew();

            try
            {
                try
                {
                    // The three parameters are read one after another, each with the same
                    // forceLoad flag; if one read throws, the later reads do not run.
                    await LiveData.GetParameter(x => x.LightRegulationStatus).GetAsync(forceLoad);
                    await LiveData.GetParameter(x => x.PirTestMode).GetAsync(forceLoad);
                    await LiveData.GetParameter(x => x.TwPresent).GetAsync(forceLoad);
                }
                catch (Exception ex)
                {
                    Logger.Current.Exception(nameof(LoadLiveDataSlowAsync), ex);
                    // The failure is logged under this method's name and then passed on to the
                    // caller, such as LoadLiveDataAtStartupAsync.
                    throw;
                }
            }
            finally
            {
                methodTimerStopwatch.Stop();
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(LoadLiveDataSlowAsync), new[] { typeof(bool) }), methodTimerStopwatch.ElapsedMilliseconds);
            }
        }
        #endregion
    }
}
