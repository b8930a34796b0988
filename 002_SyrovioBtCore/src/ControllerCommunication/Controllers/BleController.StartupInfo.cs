/*
 * Runs the startup read sequence. Controller info is read first: versions, serial number, GTIN,
 * name and the password-lock flag, plus the passwords when the controller lacks secure connection.
 * Live data follows when the app supports that topic. Background parameter loading is then kicked
 * off, followed by configuration parameters, grouping and scenes, each gated on app or controller
 * feature support. The info and scene reads end with UpdateControllerInfoInDataStoreAsync so the
 * store reflects what was read.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.Controllers
{
    #region

    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using Contracts;
    using Helpers;
    using Models.Enums;
    #endregion // using

    /// <summary>
    /// The BLE controller.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:Elements should be documented", Justification = "Reviewed.")]
    public partial class BleController : IBleController
    {
        #region Public methods

        #region Load configuration info at startup methods

        /// <summary>
        /// The load controller parameters at start up async.
        /// </summary>
        public async Task LoadControllerParametersAtStartUpAsync()
        {
            // Any failure is logged and rethrown, so the steps after a failing one do not run.
            try
            {
                // Only the grouping load is forced; every other step reads with force off.
                bool forceRead = true;
                await LoadAndUpdateControllerInfoAtStartUpAsync(false).ConfigureAwait(false);
                if (IsSupportedByApp(AppFeaturesType.TopicLiveData))
                {
                    await LoadLiveDataAtStartupAsync(false).ConfigureAwait(false);
                }

                // The call is not awaited, so any work it leaves running after it returns overlaps
                // the loads below.
                LoadControllerParametersInBackgroundAsync();

                await LoadConfigurationParametersAtStartUpAsync(false).ConfigureAwait(false);

                // Grouping needs both the app's connected-devices topic and grouping support on
                // the controller.
                if (IsSupportedByApp(AppFeaturesType.TopicConnectedDevicesInfo) && IsGroupingSupported)
                {
                    await LoadGroupingConfigurationParametersAsync(forceRead).ConfigureAwait(false);
                }

                if (IsSupportedByApp(AppFeaturesType.TopicScenes))
                {
                    await LoadSceneConfigurationParametersAsync(false).ConfigureAwait(false);
                }
            }
            catch (Exception exp)
            {
                Logger.Current.Exception("LoadControllerParametersAtStartUpAsync", exp);
                throw;
            }
        }

        #endregion // Load configuration info at startup methods

        /// <summary>
        /// The read controller info async.
        /// </summary>
        /// <returns>
        /// The <see cref="Task"/>
        /// </returns>
        public async Task ReadControllerInfoAsync()
        {
            await ControllerInfo.ReadAllParametersAsync().ConfigureAwait(false);
            await UpdateControllerInfoInDataStoreAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The read controller scenes async.
        /// </summary>
        /// <param name="forceRead">
        /// The force read.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        public async Task ReadControllerScenesAsync(bool forceRead = false)
        {
            // Grouping controllers load scenes through the groupcast scene set, and others through
            // the plain one. Unlike the startup loader, failures are only logged and swallowed,
            // and the data store update is then skipped.
            try
            {
                if (IsGroupingSupported)
                {
                    await ControllerInfo.ControllerScenesGroupcast.LoadAllScenesAsync(forceRead).ConfigureAwait(false);
                }
                else
                {
                    await ControllerInfo.ControllerScenes.LoadAllScenesAsync(forceRead).ConfigureAwait(false);
                }

                await UpdateControllerInfoInDataStoreAsync().ConfigureAwait(false);
            }
            catch (Exception exp)
            {
                Logger.Current.Exception("ReadControllerScenesAsync", exp);
            }
        }

        #region Private methods

        /// <summary>
        /// The load and update controller info at start up async.
        /// </summary>
        /// <param name="forceRead">
        /// The force read.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        public async Task LoadAndUpdateControllerInfoAtStartUpAsync(bool forceRead = false)
        {
            // Reads the firmware version first, then the hardware version and identity fields,
            // each honouring forceRead.
            await ControllerInfo.GetVersionParameter(x => x.FwVersion).GetAsync(forceRead).ConfigureAwait(false);
            await ControllerInfo.GetVersionParameter(x => x.HwVersion).GetAsync(forceRead).ConfigureAwait(false);
            await ControllerInfo.GetParameter<string>(x => x.SerialNumber).GetAsync(forceRead).ConfigureAwait(false);
            await ControllerInfo.GetParameter<string>(x => x.Gtin).GetAsync(forceRead).ConfigureAwait(false);
            await ControllerInfo.GetParameter<string>(x => x.Name).GetAsync(forceRead).ConfigureAwait(false);
            await ControllerInfo.GetParameter<bool>(x => x.UserPasswordLocked).GetAsync(forceRead).ConfigureAwait(false);

            //// If the controller supports secure connection check is unnecessary.
            if (!IsSupportedByController(ControllerFeaturesType.SecureConnection))
            {
                await ControllerInfo.GetParameter<string>(x => x.UserPassword).GetAsync(forceRead).ConfigureAwait(false);
                await ControllerInfo.GetParameter<string>(x => x.AdminPassword).GetAsync(forceRead).ConfigureAwait(false);
            }

            await UpdateControllerInfoInDataStoreAsync().ConfigureAwait(false);
        }
        #endregion // Private methods
        #endregion Public methods
    }
}
