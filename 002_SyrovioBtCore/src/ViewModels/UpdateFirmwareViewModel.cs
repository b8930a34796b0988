/*
 * Drives the firmware update screen through a small state machine held in ViewStates:
 * FirmwareInfo, InProgress, WaitForControllerRestart, FinishedUpdating, Broken and Offline. Start
 * commands hand a cancellation token to the firmware service. Events from that service, received
 * on the UI thread, advance the state and refresh the progress bindings. Connection changes of the
 * active controller move it further: losing the link mid-transfer marks it Broken, and
 * reconnecting then resumes the transfer. Every state change also toggles the device's sleep mode,
 * so the screen stays awake only while a transfer runs.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Plugin.Settings;

namespace Syrovio.Bt.Core.ViewModels
{
	[Permission(AppType.Config)]
	internal class UpdateFirmwareViewModel : ConnectionBaseViewModel
	{
		/// <summary>
		/// The label is computed by a utility from the active controller's type; it needs an active
		/// controller, since ActiveController is dereferenced without a null check.
		/// </summary>
		public string ProductType { get { return Utils.Utils.ConvertControllerTypeToName(ActiveController.ControllerInfo.Type); } }

		public string ProductName { get { return ActiveController.Name; } }

		public string CurrentControllerFwVersion { get { return AppResources.ControllerFirmware + " " + CurrentControllerInfo?.FwVersion; } }

		public string CurrentBtModuleFwVersion { get { return AppResources.ControllerFirmware + " " + CurrentControllerInfo?.BtFwVersion; } }

		public string NewControllerFwVersion { get { return _firmwareUpdaterService.NewVersion.ToString(3) ?? ""; } }

		public string NewBtModuleFwVersion { get { return "7.3.0"; } }

		public bool IsBtModuleVisible
		{
			get
			{
				// Only god users can see the BT module firmware.
				var visible = UserService.IsGod ? ActiveController?.IsUpdateHiSpeedWithFwTypeSupported ?? false : false;
				return visible;
			}
		}

		public bool IsFwAvailableSelectable { get { return UserService.IsGod; } }

		public bool NerdStatisticEnabled
		{
			get { return IsAppShowedDiagnostic; }
		}

		public string UpgradeSpeedRate
		{
			get
			{
				// Packs per second is the byte rate divided by 16; for example, 3,200 B/s shows as
				// 200.0 Packs/s.
				return NerdStatisticEnabled ?
					string.Format("{0:#,##0}B/s (min {1:#,##0.0}, max {2:#,##0.0})\n{3:#,##0.0}Packs/s", _firmwareUpdaterService.FwDataToUpload.SpeedRateBs, _firmwareUpdaterService.FwDataToUpload.SpeedRateMinBs, _firmwareUpdaterService.FwDataToUpload.SpeedRateMaxBs, _firmwareUpdaterService.FwDataToUpload.SpeedRateBs / 16d)
					: "";
			}
		}

		public string UpgradePacket
		{
			get
			{
				return NerdStatisticEnabled ?
					string.Format("{0:#,##0} / {1:#,##0} packs", _firmwareUpdaterService.FwDataToUpload.TotalBlockUploaded, _firmwareUpdaterService.FwDataToUpload.TotalBlocks)
					: "";
			}
		}

		public string UpgradeOverhead
		{
			get
			{
				// Each count is followed in parentheses by its excess over the useful amount. For
				// example, 1,050 blocks sent for 16,000 uploaded bytes shows 1,050 (50), because
				// 16,000 / 16 is 1,000.
				return NerdStatisticEnabled ?
					string.Format("{0:#,##0} ({1:#,##0}) - {2:#,##0} ({3:#,##0})",
					 _firmwareUpdaterService.FwDataToUpload.NrOfBlocksTrulyTransmitted, _firmwareUpdaterService.FwDataToUpload.NrOfBlocksTrulyTransmitted - _firmwareUpdaterService.FwDataToUpload.TotalBytesUploaded / 16,
					 _firmwareUpdaterService.FwDataToUpload.NrOfPagesTrulyTransmitted, _firmwareUpdaterService.FwDataToUpload.NrOfPagesTrulyTransmitted - _firmwareUpdaterService.FwDataToUpload.TotalPageUploaded)
					: "";
			}
		}

		public string UpgradeTimeSummary
		{
			get
			{
				// Elapsed and remaining seconds are shown as hh:mm:ss; for example, 3,725 seconds
				// shows as 01:02:05.
				return NerdStatisticEnabled ?
					string.Format("{0:hh\\:mm\\:ss} - {1:hh\\:mm\\:ss}", TimeSpan.FromSeconds(_firmwareUpdaterService.FwDataToUpload.TimeElapsedInSeconds),
									TimeSpan.FromSeconds(_firmwareUpdaterService.FwDataToUpload.TimeLeftInSeconds))
									: "";
			}
		}

		public UpdateFirmwareViewModel(IFirmwareUpdateService firmwareUpdaterService, IUserService userService, ISystemUtils sysUtils)
		{
			_firmwareUpdaterService = firmwareUpdaterService; _sysUtils = new SystemUtils(sysUtils);
			_userService = userService;

			// Subscribed with the UI-thread option, so the handlers can set bound properties
			// directly.
			EventAggregator.Subscribe<UpdateStartedEvent, PackageTransmissionEventArgs>(OnUpdateStarted, ThreadOption.UIThread, false);
			EventAggregator.Subscribe<UpdateFinishedEvent, PackageTransmissionEventArgs>(OnUpdateFinished, ThreadOption.UIThread, false);
			EventAggregator.Subscribe<ProgressTickEvent, PackageTransmissionEventArgs>(OnTransferProgress, ThreadOption.UIThread, false);

			Title = AppResources.FirmWareUpdate;

			// Runs in the constructor, so an active controller must already be set when this view
			// model is built.
			InitController();
		}

		private void InitController()
		{
			FwAvailableList = new ObservableCollection<PickerItemViewModel>();
			// Lists only controller firmware for the active controller's type, each labelled with
			// a three-part version.
			foreach (var fw in _firmwareUpdaterService.GetAllFirmwareDescription(ActiveController.ControllerInfo.Type, FirmwareUpdateService.FirmwareTypes.Controller))
			{
				FwAvailableList.Add(new PickerItemViewModel(fw, fw.Version.ToVersion(3).ToString()));
			}
			// The first entry is preselected, so the service must return at least one description;
			// indexing an empty list throws.
			FwAvailableSelected = FwAvailableList[0].Data as FirmwareDescription;
		}

		public IList<PickerItemViewModel> FwAvailableList { get; set; }
		public FirmwareDescription FwAvailableSelected { get; set; }

		public async Task ViewStatesSetFirmwareInfoAsync()
		{
			ViewStates = UpdateViewStates.FirmwareInfo;
			await UpdateResumeStatusAsync();
		}

		public UpdateViewStates ViewStates
		{
			get => _viewStates;
			// Every assignment runs CheckState and re-raises all the boolean state flags, even
			// when the value did not change.
			private set
			{
				_viewStates = value;
				CheckState();
				RaisePropertyChanged(nameof(InProgress));
				RaisePropertyChanged(nameof(ShowFirmwareInfo));
				RaisePropertyChanged(nameof(FinishedUpdating));
				RaisePropertyChanged(nameof(FinishedUpdatingImageSrc));
				RaisePropertyChanged(nameof(UpdatingBroken));
				RaisePropertyChanged(nameof(ControllerRestarting));
			}
		}

		public string ResultMessage
		{
			get => _resultMessage;
			set
			{
				_resultMessage = value;
				RaisePropertyChanged(nameof(ResultMessage));
			}
		}

		public double Progress => _firmwareUpdaterService.FwDataToUpload.UploadProgress;

		/// <summary>
		/// Progress is a fraction scaled by 100. For 0.4567, a hi-speed controller shows "46%", and
		/// other controllers show "45.67%".
		/// </summary>
		public string ProgressValueText => ActiveController.IsUpdateHiSpeedSupported ? $"{Progress * 100:#,##0}%" : $"{Progress * 100:F}%";

		public string FirmwareVersionText => $"{AppResources.CurrentFirmwareVersion} {CurrentControllerInfo?.FwVersion}\n{AppResources.NewFirmwareVersion} {_firmwareUpdaterService.NewVersion.ToString(3)}";

		public string ResumeText { get; private set; }

		public bool UpdatingBroken => ViewStates == UpdateViewStates.Broken;

		public bool InProgress => ViewStates == UpdateViewStates.InProgress;

		public bool ShowFirmwareInfo => ViewStates == UpdateViewStates.FirmwareInfo;

		public bool ControllerRestarting => ViewStates == UpdateViewStates.WaitForControllerRestart;

		public bool FinishedUpdating => ViewStates == UpdateViewStates.FinishedUpdating;

		public string FinishedUpdatingImageSrc { get; set; }

		private void CheckState()
		{
			// Sleep is turned off only while a transfer is in progress and turned back on for
			// every other state.
			if (ViewStates == UpdateViewStates.InProgress)
			{
				_sysUtils.MobileDevice_SleepMode_Active(false);
			}
			else
			{
				_sysUtils.MobileDevice_SleepMode_Active(true);
			}
		}

		public ICommand StopFirmwareUpdateCommand => _stopFirmwareUpdateCommand ?? (_stopFirmwareUpdateCommand = new Command(StopFirmwareUpdate));

		private async void StopFirmwareUpdate()
		{
			try
			{
				// Cancelling makes the running start method end quietly through its
				// TaskCanceledException handler. The one-second wait gives the service time to
				// stop before the resume percentage is read again.
				_cancellationTokenSource?.Cancel();
				UserDialogs.ShowLoading();
				await Task.Delay(TimeSpan.FromSeconds(1));
				await UpdateResumeStatusAsync();
			}
			catch (Exception ex)
			{
				Logger.Current.Exception("StopFirmwareUpdate", ex);
			}
			finally
			{
				UserDialogs.HideLoading();
			}
			// Runs after the finally block, so the screen returns to firmware info even if the
			// cancel or the status check threw.
			await ViewStatesSetFirmwareInfoAsync();
		}

		public ICommand StartFirmwareUpdateCommand => _startFirmwareUpdateCommand ?? (_startFirmwareUpdateCommand = new Command(StartFirmwareUpdate, NeedUpdate));

		/// <summary>
		/// Shares its backing field with StartFirmwareUpdateCommand, so whichever property is read
		/// first creates the one Command instance that both return.
		/// </summary>
		public ICommand StartCtrlFirmwareUpdateCommand => _startFirmwareUpdateCommand ?? (_startFirmwareUpdateCommand = new Command(StartFirmwareUpdate, NeedUpdate));

		public ICommand StartBtModFirmwareUpdateCommand => _startBtModFirmwareUpdateCommand ?? (_startBtModFirmwareUpdateCommand = new Command(StartBtModFirmwareUpdate, NeedUpdate));

		private bool NeedUpdate()
		{
			return _firmwareUpdaterService.IsUpdateAllowed();
		}

		private async void StartFirmwareUpdate()
		{
			// A local copy of the token source is kept so that the finally block clears the field
			// only if no later start has replaced it.
			var cts = new CancellationTokenSource();
			try
			{
				_cancellationTokenSource = cts;
				// The state is set before the await, so sleep is disabled and the progress view
				// shows for the whole transfer.
				ViewStates = UpdateViewStates.InProgress;

				if (!UserService.IsGod)
				{
					// Users who are not god users cannot choose a firmware, so the selection is
					// replaced by null before it is passed to the service.
					FwAvailableSelected = null;
				}

				await _firmwareUpdaterService.BeginOrResumeFirmwareTransferAsync(_cancellationTokenSource.Token, FirmwareUpdateService.FirmwareTypes.Controller, FwAvailableSelected);
			}
			catch (TaskCanceledException)
			{
			}
			catch (Exception ex)
			{
				Track.TrackError(ex, nameof(UpdateFirmwareViewModel), nameof(StartFirmwareUpdate));
				ShowTransmissionError();
			}
			finally
			{
				cts.Dispose();
				if (_cancellationTokenSource == cts)
				{
					_cancellationTokenSource = null;
				}
			}
		}

		private async void StartBtModFirmwareUpdate()
		{
			try
			{
				_cancellationTokenSource = new CancellationTokenSource();
				ViewStates = UpdateViewStates.InProgress;

				await _firmwareUpdaterService.BeginOrResumeFirmwareTransferAsync(_cancellationTokenSource.Token, FirmwareUpdateService.FirmwareTypes.BtModule, null);
			}
			catch (TaskCanceledException)
			{
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				Track.TrackError(ex, nameof(UpdateFirmwareViewModel), nameof(StartBtModFirmwareUpdate));
				ShowTransmissionError();
			}
		}

		private void OnUpdateFinished(PackageTransmissionEventArgs packageTransmissionEventArgs)
		{
			// On success the screen waits for the controller to restart; the following Online
			// connection change completes the update.
			if (packageTransmissionEventArgs.TransmissionError == TransmissionError.Error)
			{
				ShowTransmissionError();
				Logger.Current.Debug($"FirmWare transmission ERROR!!!");
			}
			else
			{
				Logger.Current.Debug($"FirmWare transmission OK!");
				ViewStates = UpdateViewStates.WaitForControllerRestart;
			}
		}

		private void ShowTransmissionError()
		{
			ResultMessage = AppResources.FwTransmissionError;
			// Sets the message and image before changing the state, so the result view has both
			// when FinishedUpdating is raised.
			FinishedUpdatingImageSrc = "error.png";
			ViewStates = UpdateViewStates.FinishedUpdating;
		}

		private void OnTransferProgress(PackageTransmissionEventArgs packageTransmissionEventArgs)
		{
			RaisePropertyChanged(nameof(Progress));
			RaisePropertyChanged(nameof(ProgressValueText));

			// Statistic strings are refreshed only when they are shown, because their getters
			// return empty text otherwise.
			if (NerdStatisticEnabled)
			{
				RaisePropertyChanged(nameof(UpgradeSpeedRate));
				RaisePropertyChanged(nameof(UpgradePacket));
				RaisePropertyChanged(nameof(UpgradeOverhead));
				RaisePropertyChanged(nameof(UpgradeTimeSummary));
			}
		}

		private void OnUpdateStarted(PackageTransmissionEventArgs packageTransmissionEventArgs)
		{
			ViewStates = UpdateViewStates.InProgress;
		}

		public override Task Cleanup()
		{
			// Stops any running transfer when the view model is torn down.
			_cancellationTokenSource?.Cancel();

			return base.Cleanup();
		}

		protected override async void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
		{
			// The base handler runs first, so CurrentDeviceState already reflects the new
			// connection state.
			base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
			switch (CurrentDeviceState)
			{
				case ControllerState.Offline:
					switch (ViewStates)
					{
						// Going offline while waiting for a restart is expected after a successful
						// transfer, so the state is kept.
						case UpdateViewStates.WaitForControllerRestart: break;
						case UpdateViewStates.InProgress:
							// A transfer cut off by a lost connection is cancelled and marked
							// Broken so that it can resume on reconnect.
							_cancellationTokenSource?.Cancel();
							ViewStates = UpdateViewStates.Broken;
							break;
						default:
							ViewStates = UpdateViewStates.Offline;
							break;
					}
					break;
				case ControllerState.Online:
					switch (ViewStates)
					{
						case UpdateViewStates.WaitForControllerRestart:
							ViewStates = UpdateViewStates.FinishedUpdating;
							ResultMessage = AppResources.FirmwareTransmissionSuccessful;
							FinishedUpdatingImageSrc = "success.png";
							break;
						case UpdateViewStates.Broken:
							// On reconnect after a broken transfer, the begin-or-resume call is
							// started again without user action.
							StartFirmwareUpdate();
							break;
						default:
							await ViewStatesSetFirmwareInfoAsync();
							break;
					}
					break;
			}
		}

		public override async void Loaded()
		{
			base.Loaded();

			// A caller can ask through the navigation parameter to start the transfer immediately;
			// without a parameter the firmware info is shown.
			if (ClassParameter?.ShouldStartUpdateImmediately ?? false)
			{
				StartFirmwareUpdate();
			}
			else
			{
				await ViewStatesSetFirmwareInfoAsync();
			}
		}

		public override void Suspended()
		{
			// Suspending or closing the screen always turns sleep back on, whatever the current
			// state.
			_sysUtils.MobileDevice_SleepMode_Active(true);
			base.Suspended();
		}

		public override async Task<bool> Close()
		{
			_sysUtils.MobileDevice_SleepMode_Active(true);
			return await base.Close();
		}

		private async Task UpdateResumeStatusAsync()
		{
			var percentage = await _firmwareUpdaterService.CheckFirmwareUpdateStatusAsync(true);
			// A value above 0.1 is shown with two decimals, so 42.5 becomes "42.50"; anything
			// lower leaves the resume text empty.
			ResumeText = percentage > 0.1f
				? string.Format(AppResources.FirmWareResumeStatus, percentage.ToString("F"))
				: string.Empty;
			await RaisePropertyChanged(nameof(ResumeText));
		}

		private readonly IFirmwareUpdateService _firmwareUpdaterService;
		private readonly IUserService _userService;
		// Disable the standby mode of the OS during update

		private SystemUtils _sysUtils;
		private string _resultMessage;
		private ICommand _startFirmwareUpdateCommand;
		private ICommand _startBtModFirmwareUpdateCommand;
		private ICommand _stopFirmwareUpdateCommand;
		private UpdateViewStates _viewStates;
		/// <summary>
		/// Shared by the start, stop, cleanup and connection handlers; it is null when no
		/// controller transfer owns it.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;

		/// <summary>
		/// Yields null when the screen was opened with a parameter of another type or with none.
		/// </summary>
		public Parameter ClassParameter => base.ClassParameter as Parameter;

		public new class Parameter : Common.BaseViewModelParameter
		{
			/// <summary>
			/// This screen's parameter always requests modal presentation.
			/// </summary>
			public Parameter() : base(isModal: true)
			{

			}

			public bool ShouldStartUpdateImmediately { get; set; }
		}
	}
}
