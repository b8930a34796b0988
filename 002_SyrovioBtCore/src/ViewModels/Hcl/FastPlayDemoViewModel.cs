/*
 * Plays a full 24-hour HCL curve in sped-up time. The start/stop call first sends a fast-play
 * command for the curve to the controller. If the command succeeds, a 100 ms timer moves a
 * displayed clock forward. Each tick adds a fixed number of simulated seconds, chosen so that a
 * whole day fits into the selected play duration. When the day is complete, the timer stops itself
 * and resets the clock. The curve passed to the last start/stop call is kept and reused by the
 * bound start/stop command.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.HCL;
using Syrovio.Bt.Core.Utils;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Syrovio.Bt.Core.ViewModels.Hcl
{
    public class FastPlayDemoViewModel: Common.BaseViewModel
    {
        #region Data members
        /// <summary>
        /// Periodic timer that drives the progress clock. A new one is created on each successful
        /// start, and it is disposed on stop or when the simulated day ends.
        /// </summary>
        private Timer _fastPlayTimeBase;
        private TimeSpan _progressTime;
        private IBleController _controller;
        private HclCurve _hclCurve;
        private bool _isFastPlayRunning;
        #endregion

        #region Properties

        const int _progressTimeUpdatePeriodMs = 100;
        /// <summary>
        /// Simulated seconds added per tick: 86400 divided by the number of ticks in the play
        /// duration. For None, 72000 ms / 100 ms = 720 ticks, so 86400 / 720 = 120 s per tick.
        /// Medium gives 72 s per tick and Slow gives 36 s.
        /// </summary>
        private int _secondsPerTick => 86400 / (TotalPlayDurationMs / _progressTimeUpdatePeriodMs);

        /// <summary>
        /// Real time, in milliseconds, over which one simulated day is played at the selected
        /// speed: 72, 120 or 240 seconds.
        /// </summary>
        private int TotalPlayDurationMs
        {
            get
            {
                switch (FastPlaySelectedSpeed)
                {
                    case HclCurveFastPlay.ExecutionSpeeds.None:
                        return 72000;

                    case HclCurveFastPlay.ExecutionSpeeds.Medium:
                        return 120000;

                    case HclCurveFastPlay.ExecutionSpeeds.Slow:
                        return 240000;

                    default:
                        return 0;
                }
            }
        }

        #endregion

        #region Constructor

        public FastPlayDemoViewModel(IBleController controller)
        {
            _controller = controller;
            _isFastPlayRunning = false;

            FastPlayAvailableSpeedList = new ObservableCollection<Common.PickerItemViewModel>
            {
                new Common.PickerItemViewModel(HclCurveFastPlay.ExecutionSpeeds.None, Utils.Utils.ConvertFastPlaySpeedToString(HclCurveFastPlay.ExecutionSpeeds.None)),
                new Common.PickerItemViewModel(HclCurveFastPlay.ExecutionSpeeds.Medium, Utils.Utils.ConvertFastPlaySpeedToString(HclCurveFastPlay.ExecutionSpeeds.Medium)),
                new Common.PickerItemViewModel(HclCurveFastPlay.ExecutionSpeeds.Slow, Utils.Utils.ConvertFastPlaySpeedToString(HclCurveFastPlay.ExecutionSpeeds.Slow)),
            };

            FastPlaySelectedSpeed = HclCurveFastPlay.ExecutionSpeeds.None;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Shows only hours and minutes. The clock is reset before it reaches 24 hours, so a day
        /// count never appears.
        /// </summary>
        public String ProgressTime => $"{_progressTime.Hours:00}:{_progressTime.Minutes:00}";
        public String FastPlayStartStopButtonText => _isFastPlayRunning? Resources.AppResources.Stop: Resources.AppResources.Start;
        
        public ObservableCollection<Common.PickerItemViewModel> FastPlayAvailableSpeedList { get; }

        public HclCurveFastPlay.ExecutionSpeeds FastPlaySelectedSpeed { get; set; }

        public bool IsFastPlayRunning
        {
            get => _isFastPlayRunning;
            set
            {
                if (_isFastPlayRunning != value)
                {
                    _isFastPlayRunning = value;
                    RaisePropertyChanged(nameof(IsFastPlayRunning));
                    RaisePropertyChanged(nameof(FastPlayStartStopButtonText));
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The controller command is sent first, and local running state changes only if it
        /// succeeds; the progress clock is reset either way. On stop, the timer is disposed and the
        /// tick handler is called once with running already false, so it only publishes the reset
        /// 00:00 time.
        /// </summary>
        public async Task<bool> OnFastPlayStartStop(HclCurve curve, bool hasToBeStarted)
        {
            _hclCurve = curve;
            bool wasStartSuccessfull = await FastPlayStartStopAsync(curve, hasToBeStarted);

            _progressTime = TimeSpan.Zero;

            if (wasStartSuccessfull)
            {
                IsFastPlayRunning = hasToBeStarted;

                if (hasToBeStarted)
                {
                    // A due time of zero makes the first tick fire at once, so right after
                    // starting the clock already shows one step past midnight.
                    _fastPlayTimeBase = new Timer(OnFastPlayTimeout, null, TimeSpan.Zero, TimeSpan.FromMilliseconds(_progressTimeUpdatePeriodMs));
                }
                else
                {
                    _fastPlayTimeBase?.Dispose();
                    OnFastPlayTimeout(null);
                }
            }
          
            return wasStartSuccessfull;
        }
        
        public void OnFastPlayStartStopNotification(PcsParameter pcsParameter)
        {
            Logger.Current.Debug($"Received notification {nameof(OnFastPlayStartStopNotification)}...unhandled for the time being.");
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Toggles playback for the curve stored by the previous OnFastPlayStartStop call, so that
        /// call must have run first.
        /// </summary>
        public ICommand FastPlayStartStopCommand => new Xamarin.Forms.Command(FastPlayStartStop);

        private async void FastPlayStartStop()
        {
            if (! await OnFastPlayStartStop(_hclCurve, !IsFastPlayRunning))
            {
                await UserDialogs.AlertAsync(Resources.AppResources.HCL_FastPlayError);
            }
        }

        /// <summary>
        /// Runs on each timer tick and once after a stop. Example at None speed: after 719 ticks
        /// the clock is 23:58. The next step reaches 24:00, which is at least 23:59:59, so the
        /// clock resets, the timer is disposed and running turns false.
        /// </summary>
        private void OnFastPlayTimeout(object state)
        {
            if (IsFastPlayRunning)
            {
                TimeSpan progressTimeTemp = _progressTime + TimeSpan.FromSeconds(_secondsPerTick);

                if (progressTimeTemp >= new TimeSpan(23, 59, 59))
                {
                    _progressTime = TimeSpan.Zero;

                    _fastPlayTimeBase.Dispose();
                    IsFastPlayRunning = false;
                }
                else
                {
                    _progressTime = progressTimeTemp;
                }
            }
            RaisePropertyChanged(nameof(ProgressTime));
        }
        
        #endregion

        #region Auxiliary functions
        private async Task<bool> FastPlayStartStopAsync(HclCurve curve, bool hasToBeStarted)
        {
            HclCurveFastPlay.Commands command = hasToBeStarted ? HclCurveFastPlay.Commands.Start : HclCurveFastPlay.Commands.Stop;
            // Sends start or stop with the curve's Id, the fixed value 15 and the selected speed,
            // and returns the controller's success flag.
            return await _controller.HclManager.HclCurveFastPlayCommand(command, curve.Id, 15, FastPlaySelectedSpeed);
        }

        #endregion
    }
}
