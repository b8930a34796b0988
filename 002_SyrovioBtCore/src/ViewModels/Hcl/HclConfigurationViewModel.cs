/*
 * Drives the configuration screen for the controller's first HCL curve. When the view appears, it
 * loads curves from the controller and builds one HclPointViewModel per point. If no curve can be
 * read, it falls back to a default curve and saves that. Adding, editing and deleting points go
 * through NewHclPoint and the point editor; each committed change rebuilds the list and pushes the
 * curve back to the controller. Saves are skipped while another save is running or while the view
 * is not shown. The fast-play demo is a child view model on the same controller, and opening or
 * closing its view starts or stops playback.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.HCL;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Hcl
{
    [Utils.Permission(AppType.Config)]
    public class HclConfigurationViewModel : ConnectionBaseViewModel
    {
        #region Data members

        public enum ViewDetailsModes
        {
            GraphList,
            List
        }

        public ObservableCollection<HclPointViewModel> HclPointsList { get; set; } = new ObservableCollection<HclPointViewModel>();

        private ViewDetailsModes _ViewDetailsMode;
        private int _hclCurrentProfileId;
        private bool _pointEditorShowed;
        private bool _isFastPlayRunning;
        private bool _isVisibleFastPlayDemoView;
        /// <summary>
        /// The stored point currently being edited. When it is set, SaveHclPoint deletes it before
        /// adding NewHclPoint, so an edit is really a replace.
        /// </summary>
        private HclPoint _editedHclPoint;

        public HclPointViewModel SelectedHclPoint { get; set; }
        public HclPoint NewHclPoint { get; set; }
        public bool IsSaveCmdVisible => false;
        public bool IsGraphShowed => false;
        public bool IsVisibleAddButton => !_pointEditorShowed;

        public bool IsVisiblePointEditor
        {
            get => _pointEditorShowed;
            set
            {
                _pointEditorShowed = value;
                RaisePropertyChanged(nameof(IsVisiblePointEditor));
                RaisePropertyChanged(nameof(IsVisibleAddButton));
            }
        }

        const byte HclInvalidCurveId = 255;
        const int HclCurveIndex = 0;

        /// <summary>
        /// Returns the curve at index 0 of the controller's HCL manager, or null when there is
        /// none. The setter adds the value only when no curve exists yet; an assignment while a
        /// curve is present is ignored.
        /// </summary>
        private HclCurve HclCurve
        {
            get
            {
                if (ActiveController.HclManager.HclCurves.Any())
                {
                    return ActiveController.HclManager.HclCurves[HclCurveIndex];
                }

                return null;
            }

            set
            {
                if (HclCurve == null)
                {
                    ActiveController?.HclManager.HclCurve_Add(value);
                }
            }
        }

        public int HclCurrentCurveNrPoint => HclCurve?.Points.Count ?? 0;

        /// <summary>
        /// Point count against the 24-point limit, for example "5 / 24".
        /// </summary>
        public string PointsNr => $"{HclCurrentCurveNrPoint} / 24";

        public int LLevelMin => ActiveController.Configuration.MinLightLevel;
        public int LLevelMax => ActiveController.Configuration.MaxLightLevel;
        public int TwLevelMin => ActiveController.Configuration.MinTwLevel;
        public int TwLevelMax => ActiveController.Configuration.MaxTwLevel;

        /// <summary>
        /// Setting this raises only FastPlayIconImage, which is a fixed image name.
        /// </summary>
        public bool IsFastPlayRunning
        {
            get => _isFastPlayRunning;
            set
            {
                if (_isFastPlayRunning != value)
                {
                    _isFastPlayRunning = value;
                    RaisePropertyChanged(nameof(FastPlayIconImage));
                }
            }
        }

        public string FastPlayIconImage => "HclFastPlay.png";

        public bool IsVisibleFastPlayDemoView
        {
            get => _isVisibleFastPlayDemoView;
            set
            {
                if (_isVisibleFastPlayDemoView != value)
                {
                    _isVisibleFastPlayDemoView = value;
                    RaisePropertyChanged(nameof(IsVisibleFastPlayDemoView));
                }
            }
        }

        public FastPlayDemoViewModel FastPlayDemoViewModel { get; }

        #endregion

        #region Constructor

        public HclConfigurationViewModel() : base()
        {
            Title = AppResources.HCL_MnuMain;

            _pointEditorShowed = false;
            _isFastPlayRunning = false;
            // The demo view model is built once, with the controller that is active at
            // construction. Its handler receives fast-play start/stop notifications from the event
            // aggregator.
            FastPlayDemoViewModel = new FastPlayDemoViewModel(ActiveController);
            EventAggregator.Subscribe<HclFastPlayStartStopEvent, ControllerCommunication.BleParameters.PcsParameter>(FastPlayDemoViewModel.OnFastPlayStartStopNotification);
        }
        #endregion

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Not awaited, so the load runs in the background after the view appears.
            HclCurveLoadFromControllerAsync();
        }

        #region Commands

        public ICommand FastPlayDemoViewOpen => new Command(() => OnFastPlayDemoViewOpenClose(true));
        public ICommand FastPlayDemoViewClose => new Command(() => OnFastPlayDemoViewOpenClose(false));
        public ICommand AddHclPointCommand => new Command(AddHclPoint);
        public ICommand MoreCommand => new Command<HclPointViewModel>(ShowPointOptionsMenu);
        public ICommand CmdSaveHclPoint => new Command(SaveHclPoint);
        public ICommand CmdCancel => new Command(CancelAction);

        #endregion

        /// <summary>
        /// Opening starts playback and closing stops it. The demo view is shown or hidden only when
        /// the controller accepts the command; otherwise an error is shown and visibility stays as
        /// it was.
        /// </summary>
        async private void OnFastPlayDemoViewOpenClose(bool hasToBeOpened)
        {
            if (HclCurve == null)
            {
                await UserDialogs.AlertAsync(AppResources.HCL_FastPlayNoCurveConfiguredError);
                return;
            }

            if (await FastPlayDemoViewModel.OnFastPlayStartStop(HclCurve, hasToBeOpened))
            {
                IsVisibleFastPlayDemoView = hasToBeOpened;
            }
            else
            {
                await UserDialogs.AlertAsync(AppResources.HCL_FastPlayError);
            }
        }

        private void OnFastPlayTimeout(object obj)
        {
            IsFastPlayRunning = false;
        }

        /// <summary>
        /// The new point is copied from the selected point, or else from the curve's last point, so
        /// the editor starts near an existing value; with neither, a default HclPoint is used. At
        /// 24 points an alert is shown instead, and it is not awaited.
        /// </summary>
        public void AddHclPoint()
        {
            if (HclCurrentCurveNrPoint < 24)
            {
                HclPoint prevPoint = SelectedHclPoint == null ? HclCurve?.Points.LastOrDefault() : SelectedHclPoint.HclPoint;
                NewHclPoint = prevPoint == null ? new HclPoint() : new HclPoint { TimeInTimeSpan = prevPoint.TimeInTimeSpan, LightLevel = prevPoint.LightLevel, ColorTemperature = prevPoint.ColorTemperature };
                IsVisiblePointEditor = true;
                RaisePropertyChanged("NewHclPoint");
                return;
            }

            UserDialogs.AlertAsync(string.Format(AppResources.HCL_MessMaxNrOfPointsReached, 24));
        }

        /// <summary>
        /// Removes the point being edited first, then adds NewHclPoint, rebuilds the list and
        /// starts a save. With no curve, the delete and add are skipped, but the list refresh and
        /// the save still run.
        /// </summary>
        public void SaveHclPoint()
        {
            if (_editedHclPoint != null)
            {
                HclCurve?.DeletePoint(_editedHclPoint);
                _editedHclPoint = null;
            }
            HclCurve?.AddPoint(NewHclPoint);
            IsVisiblePointEditor = false;
            RaisePropertyChanged(nameof(IsVisiblePointEditor));

            UpdateHclPointViewModels();
            HclCurveSaveToControllerAsync();
        }

        /// <summary>
        /// Clearing _editedHclPoint stops a later save of a new point from deleting the point whose
        /// edit was cancelled.
        /// </summary>
        public void CancelAction()
        {
            NewHclPoint = new HclPoint();
            _editedHclPoint = null;
            IsVisiblePointEditor = false;
        }

        /// <summary>
        /// Prevents overlapping runs of HclCurveSaveToControllerAsync. A save requested while one
        /// is in flight is dropped, not queued.
        /// </summary>
        bool _isCurveUpdating = false;

        private bool IsViewModelStartingUp => !IsShown;

        /// <summary>
        /// Goes through the HclCurve setter, so the default curve is added only when the manager
        /// has no curve.
        /// </summary>
        private void HclCurveLoadDefault()
        {
            HclCurve = new HclCurve()
            {
                Points = Constants.DefaultConfigurationValues.HclDefaultCurvePoints,
                Id = HclInvalidCurveId,
                CurveType = CurveConfigurator.CurveTypes.LightLevelColorTemperature,
                SetView = CurveConfigurator.CurvesSetView.Advanced,
                Enabled = true,
                TargetGroup = 15,
            };
        }

        /// <summary>
        /// Replaces the whole collection instead of clearing it, then raises HclPointsList so
        /// bindings pick up the new instance. Every row shares this view model's MoreCommand.
        /// </summary>
        private void UpdateHclPointViewModels()
        {
            if (HclCurve != null)
            {
                HclPointsList = new ObservableCollection<HclPointViewModel>();

                foreach (HclPoint point in HclCurve.Points)
                {
                    HclPointsList.Add(new HclPointViewModel(point) { MoreCommand = MoreCommand });
                }
                RaisePropertyChanged("HclPointsList");
                RaisePropertyChanged(nameof(PointsNr));
            }
        }

        /// <summary>
        /// If the load fails, an alert is shown and the existing list is left unchanged. If reading
        /// index 0 throws, the default curve is installed and a save is started before the list is
        /// rebuilt.
        /// </summary>
        async private void HclCurveLoadFromControllerAsync()
        {
            UserDialogs.ShowLoading(AppResources.PleaseWait);
            bool wasLoadSuccessful = await ActiveController.HclManager.LoadCurvesFromControllerAsync(true);
            UserDialogs.HideLoading();

            if (!wasLoadSuccessful)
            {
                await UserDialogs.AlertAsync(AppResources.HCL_LoadFromControllerError);
                return;
            }

            try
            {
                // When a curve already exists, the setter ignores this assignment. If indexing
                // throws, the catch below installs the default curve instead.
                HclCurve = ActiveController.HclManager.HclCurves[HclCurveIndex];
            }
            catch (Exception)
            {
                HclCurveLoadDefault();
                HclCurveSaveToControllerAsync();
            }

            UpdateHclPointViewModels();
        }

        /// <summary>
        /// HclCurve_Add returns an added flag and an index, and the curve is written to the
        /// controller only when both show it was added at index 0. Exceptions are logged and
        /// alerted. The flag is cleared after the try/catch, so a caught failure does not block
        /// later saves.
        /// </summary>
        async private void HclCurveSaveToControllerAsync()
        {
            if (_isCurveUpdating || IsViewModelStartingUp)
            {
                return;
            }

            _isCurveUpdating = true;

            try
            {
                (bool added, byte index) = ActiveController.HclManager.HclCurve_Add(HclCurve);
                int currentCurveIndex = index;

                if (added && currentCurveIndex == HclCurveIndex)
                {
                    bool wasBleOperationSuccessful = await ActiveController.HclManager.HclCurve_SetAsync(HclCurveIndex);
                    if (!wasBleOperationSuccessful)
                    {
                        await UserDialogs.AlertAsync(AppResources.HCL_SaveToControllerError);
                    }
                }
            }
            catch (Exception error)
            {
                Logger.Current.Exception("HclBasicCurveSaveToControllerAsync", error);
                await UserDialogs.AlertAsync(AppResources.HCL_SaveToControllerError);
            }

            _isCurveUpdating = false;
        }

        /// <summary>
        /// Queues the light-level write first, then sends the enable-group command for the curve's
        /// Id. A false result shows the save error.
        /// </summary>
        async private void HclSetEnableDisableFlagToControllerAsync()
        {
            StopHclAndLightRegulation();

            bool operationRes = await ActiveController.HclManager.HclCurveEnableGroupSetAsync(HclCurve.Id);
            if (!operationRes)
            {
                await UserDialogs.AlertAsync(AppResources.HCL_SaveToControllerError);
            }
        }

        /// <summary>
        /// Creates a new sampler on each call that wraps Levels.SetAsync with the value 2000. It
        /// then queues a payload built from the selected group's light level, ushort.MaxValue, true
        /// and the current grouping settings.
        /// </summary>
        private void StopHclAndLightRegulation()
        {
            var levelsSampler = new ValueSampler<LevelsData>(ActiveController.Levels.SetAsync, 2000);

            var payload = CharacteristicPayloadBuilder.BuildLightLevelPayload(
                ActiveController.GroupsManager.SelectedGroup.LightLevel, ushort.MaxValue, true, ActiveController.IsGroupingEnabled, ActiveController.GroupsManager);

            levelsSampler.EnqueueWrite(payload);
        }

        /// <summary>
        /// The curve changes only after the user confirms; the list is then rebuilt and a save is
        /// started.
        /// </summary>
        async private void DeleteHclPoint(HclPoint hclPoint)
        {
            bool confirmRemove = await UserDialogs.ConfirmAsync(AppResources.HCL_CurvePointRemovalAlert);
            if (confirmRemove)
            {
                HclCurve?.DeletePoint(hclPoint);
                UpdateHclPointViewModels();
                HclCurveSaveToControllerAsync();
            }
        }

        /// <summary>
        /// The editor works on a copy, so the stored point stays unchanged until SaveHclPoint
        /// replaces it. _editedHclPoint is set only after the property change has been raised.
        /// </summary>
        async private void EditHclPoint(HclPoint hclPoint)
        {
            NewHclPoint = new HclPoint { TimeInTimeSpan = hclPoint.TimeInTimeSpan, LightLevel = hclPoint.LightLevel, ColorTemperature = hclPoint.ColorTemperature };
            IsVisiblePointEditor = true;
            await RaisePropertyChanged("NewHclPoint");

            _editedHclPoint = hclPoint;
        }

        /// <summary>
        /// Both options act on the HclPoint behind the tapped row.
        /// </summary>
        public void ShowPointOptionsMenu(HclPointViewModel param)
        {
            var config = new ActionSheetConfig
            {
                Title = AppResources.Options,
                Cancel = new ActionSheetOption(AppResources.Cancel),
                Options = new List<ActionSheetOption>
                {
                    new ActionSheetOption(
                        AppResources.Delete,
                        () => DeleteHclPoint(param.HclPoint)
                    ),
                    new ActionSheetOption(
                        AppResources.Modify,
                        () => EditHclPoint(param.HclPoint)
                    ),
                }
            };
            UserDialogs.ActionSheet(config);
        }
    }
}
