/*
 * Runs an advanced light calibration on the active controller. Start records whether light
 * regulation was running and loads the stored regulation value into LightLevel. It then subscribes
 * to level change events and triggers auto-calibration, polling its status. Saving writes
 * LightLevel, floored at 10, to RegulationValue and flags ChangeIsSaved. Cleanup turns regulation
 * back on if it was running before and reports that flag through OnClose.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;

namespace Syrovio.Xamarin.Core.ViewModels
{
    using ControllerCommunication.BleParameters;
    using ControllerCommunication.BleParameterHandling;
    using Common.Contracts;
    using Events;
    using Extensions;
    using Messages.CurrentController;
    using Models;
    
    public class AdvancedLightCalibrationViewModel : LightLevelViewModel
    {
        private readonly IUserDialogs _userDialogs;

        public AdvancedLightCalibrationViewModel(IUserDialogs userDialogs)
        {
            Title = AppResources.AdvancedCalibration;
            _userDialogs = userDialogs;
        }

        private PcsParameter<ushort> RegulationValue => ActiveController.Configuration.ConfigParameters.RegulationValue;

        private PcsParameter<LightRegulationState> LightRegulationStatus =>
            ActiveController.LiveData.GetParameter(x => x.LightRegulationStatus);


        /// <summary>
        /// Set by StoreLightRegulationState and read in Cleanup to decide whether regulation must
        /// be reactivated.
        /// </summary>
        private bool _isLightRegulationOn;

        public Parameter ClassParameter => (Parameter)base.ClassParameter;

        public override async void Start()
        {
            base.Start();

            // Not awaited, so the flag is filled in whenever the status read completes, while
            // Start continues.
            StoreLightRegulationState();

            LightLevel = RegulationValue.Value;

            EventAggregator.Subscribe<ControllerLightLevelChangedEvent, ControllerLightLevelChangedMessage>(
                OnControllerLightLevelChanged);
            EventAggregator.Subscribe<ControllerLevelsChangedEvent, LevelsData>(OnLevelsChanged);

            // Runs after the subscriptions, so level updates during calibration already reach the
            // handlers.
            await SendAutoCalibrateAsync();
        }
        
        /// <summary>
        /// Shows a loading indicator, starts calibration, then checks the status once a second for
        /// up to 10 checks. It stops as soon as the status is no longer CalibrationRunning, giving
        /// a wait of at most about 10 s. Failures are tracked and alerted, and the indicator is
        /// hidden in every case.
        /// </summary>
        private async Task SendAutoCalibrateAsync()
        {
            try
            {
                   _userDialogs.ShowLoading(AppResources.PleaseWait);
            await ActiveController.StartCalibrationAsync();
            
                for (int i = 0; i < 10; i++) // try 10 times and wait 1 second for response
                {
                    await Task.Delay(1000);
                    if (await LightRegulationStatus.GetAsync(true) != LightRegulationState.CalibrationRunning)
                    {
                        break;        
                    }

                    
                }
            }
            catch (System.Exception e)
            {
                Track.TrackWarning(e);
                _userDialogs.Alert("Failed to Send Auto Calibrate");
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        // to be Backward compatible we need to set the regulation back and when necessary we need to switch state back to on
        private async void StoreLightRegulationState()
        {
            try
            {
                var state = await LightRegulationStatus.GetAsync(false);
                switch (state)
                {
                    case LightRegulationState.LightOnAndRunning:
                    case LightRegulationState.LightOffAndRunning:
                        _isLightRegulationOn = true;
                        break;
                    default:
                        _isLightRegulationOn = false;
                        break;
                }
            }
            catch (System.Exception e)
            {
                Track.TrackWarning(e);
            }
        }

 

        /// <summary>
        /// Stores the new light level but raises a change notification only when neither sampler
        /// has a pending write. Both samplers are resumed afterwards.
        /// </summary>
        private void OnControllerLightLevelChanged(ControllerLightLevelChangedMessage message)
        {
            if (LightLevelValueSampler == null || LightStateValueSampler == null)
                return;

            LevelData.LightLevel = message.LightLevel;

            if (!LightLevelValueSampler.IsWritePending && !LightStateValueSampler.IsWritePending)
                RaisePropertyChanged(nameof(LightLevel));

            LightLevelValueSampler.ResumeWrite();
            LightStateValueSampler.ResumeWrite();
        }

        
        /// <summary>
        /// Replaces LevelData with the incoming levels, notifies only when the level sampler has no
        /// pending write, and then resumes it.
        /// </summary>
        private void OnLevelsChanged(LevelsData levelsData)
        {
            if (LevelValueSampler == null || LightStateValueSampler == null)
                return;

            LevelData = levelsData;

            if (!LevelValueSampler.IsWritePending)
                RaisePropertyChanged(nameof(LightLevel));

            LevelValueSampler.ResumeWrite();
        }

       

        public override Task Cleanup()
        {
           
            if (_isLightRegulationOn)
                LightStateValueSampler.EnqueueWrite(LightState.ActivateLightRegulation); // Switch Light Regulation Mode ON again

            // ChangeIsSaved is false unless SaveImplAsync ran, so the caller learns whether a
            // value was saved.
            ClassParameter?.OnClose?.Invoke(ClassParameter.ChangeIsSaved);

            return base.Cleanup();
        }

        protected override Task<bool> SaveImplAsync()
        {
            ClassParameter.ChangeIsSaved = true;

            // Values below 10 are raised to 10; for example, 7 is saved as 10 and 250 stays 250.
            int value = LightLevel >= 10 ? LightLevel : 10;
            return RegulationValue.SetAsync((ushort) value);
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public System.Action<bool> OnClose { get; set; }

            /// <summary>
            /// Set to true by SaveImplAsync and passed to OnClose during Cleanup.
            /// </summary>
            public bool ChangeIsSaved { get; set; }
        }
    }
}
