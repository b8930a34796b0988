/*
 * Runs advanced light-level calibration on top of LightLevelViewModel. Start records whether light
 * regulation was running, broadcasts an off command to all lamps when group regulation is
 * supported, then starts the base view and tags the title with the selected group. Saving stores
 * the regulation set point. Cleanup re-activates regulation if it was running at start and reports
 * through OnClose whether a save happened.
 */
using Syrovio.Bt.Core.Contracts;
using System;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ViewModels
{
    public class AdvancedLightCalibrationViewModel : LightLevelViewModel
    {
        #region members

        private bool _isLightRegulationOn;
        private bool _changeIsSaved;

        #endregion

        #region ctor

        /// <inheritdoc />
        public AdvancedLightCalibrationViewModel(ILightingControlService lightingControlService) : base(lightingControlService)
        {
            Title = AppResources.AdvancedCalibration;
        }

        #endregion

        #region overrides
        /// <inheritdoc />
        public override async void Start()
        {
            // wait for value before ViewAppeared is executed
            await StoreLightRegulationState();

            //SwitchOff all lamps before proceeding calibration
            if (IsLrGroupSupportedByController)
            {
                await SwitchOffAllGroups();
            }

            // base.Start runs only after the regulation state has been read and the lamps have
            // been switched off.
            base.Start();
            // Reset on each start, so Cleanup reports false unless SaveImplAsync runs.
            _changeIsSaved = false;
            if (Parameters.TargetGroupId != GroupIdType.GroupIdAll)     // add group number if group is selected
            {
                // A selected group adds its number to the title, as in "Title - Group 3"; the
                // all-groups target keeps the plain title.
                this.Title = $"{this.Title} - Group {((byte)Parameters.TargetGroupId)}";
            }
        }


        /// <summary>
        /// SwitchOffAllGroups
        /// </summary>
        private async Task SwitchOffAllGroups()
        {
            // A broadcast command with address 0 reaches every field device, so all lamps switch
            // off, not only the target group.
            WriteLightCommand(new LightCommandExtended
            {
                LightState = LightState.Off,
                LightVersion = LightVersions.BtEcoPhase2,
                CmdType = FieldDeviceCmdType.Broadcast,
                Address = 0
            });


            // Gives the lamps 500 ms to switch off before calibration starts.
            await Task.Delay(500);
        }



        /// <summary>
        /// Stores the current light regulation state that has bee set at the time
        /// the calibration is started. This value gets restored after finishing calibration 
        /// because the setup parameter can be changed to set a new reference value
        /// request the Control controller's current lightregulation state
        /// 
        /// </summary>
        private async Task StoreLightRegulationState()
        {
            try
            {
                var lightRegulationStatus = (await ActiveController.LiveData
                        .GetParameter<LightRegulationState>(x => x.LightRegulationStatus)
                        .GetAsync(false))
                    .Item2;

                // Both running states count as on, whether the light is currently on or off, and
                // any other state counts as off. If the read fails, a warning is tracked and the
                // flag keeps its previous value.
                if (lightRegulationStatus == LightRegulationState.LightOnAndRunning ||
                    lightRegulationStatus == LightRegulationState.LightOffAndRunning)
                {
                    _isLightRegulationOn = true;
                }
                else
                {
                    _isLightRegulationOn = false;
                }
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, nameof(AdvancedLightCalibrationViewModel), nameof(StoreLightRegulationState));
            }
        }


        /// <inheritdoc />
        public override Task Cleanup()
        {
            // Regulation is switched back on by broadcast only when it was running at start,
            // undoing the change made for calibration.
            if (_isLightRegulationOn)
            {
                var command = new LightCommandExtended
                {
                    LightState = LightState.ActivateLightRegulation,
                    LightVersion = LightVersions.BtEcoPhase2,
                    CmdType = FieldDeviceCmdType.Broadcast,
                    Address = 0
                };

                WriteLightCommand(command);
            }
            
            // Tells the opener whether the level was saved.
            this.Parameters.OnClose?.Invoke(_changeIsSaved);

            return base.Cleanup();
        }
        #endregion

        #region override

        protected override Task<bool> SaveImplAsync()
        {
            _changeIsSaved = true;
            if (!ActiveController.IsStoreLrSetPointViaDedicatedCommandSupported)
            {
                // Controllers without the dedicated command get the level written as the
                // regulation value, raised to at least 10; 4 becomes 10 and 250 stays 250.
                var levelValue = LightLevel >= 10 ? LightLevel : 10;
                return ActiveController.Configuration.ConfigParameters.RegulationValue.SetAsync((ushort)levelValue);
            }

            // new controller
            return ActiveController.SaveCurrentRegulationPointAsync();
        }

        #endregion
    }
}
