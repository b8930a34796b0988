/*
 * Presents the settings of one light-regulation group on the configuration page. It wraps
 * configuration properties handed in by its creator, derives visibility flags and localized texts
 * from them, and opens a dialog to pick the switch-on level. The derived properties have no
 * backing fields, so one method re-raises change notifications for all of them. That method runs
 * after a switch-on mode change, after the level dialog closes, and whenever a
 * RaiseDayLightRegulationGroupsPropertyChangedEvent is published. The group 1 daylight flag, the
 * first HCL curve and the motion-sensor getter are read live on every get.
 */
namespace Syrovio.Bt.Core.ViewModels.ConfigurationPage
{
    using Events;
    using Models.Enums;
    using Models.HCL;
    using Prism.Events;
    using Resources;
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Utils;
    using ViewModels.Common;
    using Xamarin.Forms;

    public class ConfBaseLrGroupsViewModel : BaseViewModel
    {
        /// <summary>
        /// Group number used in the resource texts, and cast to GroupIdType as the target group of
        /// the level dialog.
        /// </summary>
        private readonly int _groupNumber;
        private readonly BroadcastOrGroup1ModifyProperty<bool> _group1DayLightRegulationActive;
        private readonly ConfigurationModifyProperty<HclCurve> _hclCurve1;
        /// <summary>
        /// Queried on every visibility check rather than cached, so each refresh reflects the
        /// sensor state at that moment.
        /// </summary>
        private readonly Func<bool> _hasMotionSensor;

        public ConfBaseLrGroupsViewModel(int groupNumber, BroadcastOrGroup1ModifyProperty<bool> group1DayLightRegulationActive,
                ConfigurationModifyProperty<bool> thisGroupDayLightRegulationActive, 
                ConfigurationModifyProperty<byte> dayLightRegulationOffset, 
                ConfigurationModifyProperty<HclCurve> hclCurve1,
                ConfigurationModifyProperty<byte> switchOnMode, IList<PickerItemViewModel> switchOnModeList,
                ConfigurationModifyProperty<byte> switchOnLevel, Func<bool> hasMotionSensorGetter)
        {
            _groupNumber = groupNumber;
            _group1DayLightRegulationActive = group1DayLightRegulationActive;
            DayLightRegulationActive = thisGroupDayLightRegulationActive;
            DayLightRegulationOffset = dayLightRegulationOffset;
            _hclCurve1 = hclCurve1;
            SwitchOnMode = switchOnMode;
            SwitchOnModeList = switchOnModeList;
            SwitchOnLevel = switchOnLevel;

            _hasMotionSensor = hasMotionSensorGetter;

            // The handler runs on the publisher's thread, and each published event refreshes every
            // derived binding of this group.
            EventAggregator.Subscribe<RaiseDayLightRegulationGroupsPropertyChangedEvent>(OnRaiseDayLightRegulationGroupsPropertyChangedEvent,
                ThreadOption.PublisherThread, false);
        }
        public ConfigurationModifyProperty<byte> DayLightRegulationOffset { get; }
        public ConfigurationModifyProperty<bool> DayLightRegulationActive { get; }
        public ConfigurationModifyProperty<byte> SwitchOnMode { get; }
        public ConfigurationModifyProperty<byte> SwitchOnLevel { get; }

        public IList<PickerItemViewModel> SwitchOnModeList { get; }

        /// <summary>
        /// Shown only when group 1 has daylight regulation on and a motion sensor is reported; a
        /// null property or a null getter counts as false.
        /// </summary>
        public bool IsDayLightRegulationSwitchVisible => (_group1DayLightRegulationActive?.Value ?? false) && (_hasMotionSensor?.Invoke() ?? false);
        public bool IsDayLightRegulationOffsetVisible => DayLightRegulationActive?.Value ?? false;

        /// <summary>
        /// True only when the mode equals the Level state, which is when the manual level button
        /// applies.
        /// </summary>
        public bool IsVisibleSetManuallySwitchOnLevel => SwitchOnMode.Value == (byte)ControllerCommunication.BleParameters.Configuration.SwitchOnModeState.Level;

        /// <summary>
        /// A level of 75 gives "75% &gt;".
        /// </summary>
        public string SwitchOnLevelButtonText => $"{SwitchOnLevel.Value}% >";

        public string LightRegulationGroupName => string.Format(AppResources.LightRegulationGroupName, _groupNumber.ToString());
        public string LightRegulationGroupDescription
        {
            get
            {
                string retVal = string.Format(AppResources.LightRegulationGroupDescription, _groupNumber.ToString());
                // When the first HCL curve is enabled and this group's daylight regulation is off,
                // a note is appended on a new line.
                if (_hclCurve1.Value.Enabled && !DayLightRegulationActive.Value)
                    retVal = $"{retVal}\n{AppResources.LightRegulationGroupsStartWithNotAvailableNote}";

                return retVal;
            }
        }
        public string LightRegulationGroupOffsetDescription => string.Format(AppResources.LightRegulationGroupOffsetDescription, _groupNumber.ToString());
        public string LightRegulationGroupStartWithDescription => string.Format(AppResources.LightRegulationStartWithGroup, _groupNumber.ToString());

        /// <summary>
        /// Hidden whenever HCL curve 1 is enabled. Otherwise it is hidden only when group 1 and
        /// this group both have daylight regulation on and a motion sensor exists. Example: curve
        /// off, both flags on and no sensor gives true, so the selection shows.
        /// </summary>
        public bool IsStartWithSelectionVisible => !_hclCurve1.Value.Enabled &&
                !(_group1DayLightRegulationActive.Value && DayLightRegulationActive.Value && _hasMotionSensor.Invoke());

        public int SelectedSwitchOnMode
        {
            get => SwitchOnMode.Value;
            set
            {
                // The picker's int is narrowed with an unchecked cast that keeps only its low
                // eight bits. An unchanged value writes nothing and raises nothing.
                byte newValue = (byte)value;
                if (SwitchOnMode.Value != newValue)
                {
                    SwitchOnMode.Value = newValue;
                    OnRaiseDayLightRegulationGroupsPropertyChangedEvent();
                }
            }
        }

        /// <summary>
        /// A new Command is built on every read of this property.
        /// </summary>
        public ICommand SetManuallyCommand => new Command(SetManuallySwitchOnLevel);
        private void SetManuallySwitchOnLevel()
        {
            // The dialog starts at the current level and targets this group. Its close callback
            // refreshes the bindings whether or not anything changed.
            LightLevelViewModel.Parameter parameter = new LightLevelViewModel.Parameter(false)
            {
                TargetGroupId = (GroupIdType)_groupNumber,
                StartDimmingLevel = SwitchOnLevel.Value,
                OnClose = OnSetManuallySwitchOnLevelClose
            };

            ShowViewModel<SwitchOnLevelViewModel>(parameter);
        }
        private void OnSetManuallySwitchOnLevelClose(bool bChanged)
        {
            OnRaiseDayLightRegulationGroupsPropertyChangedEvent();
        }

        /// <summary>
        /// Re-raises every computed property, because none of these getters notify on their own
        /// when their inputs change.
        /// </summary>
        private void OnRaiseDayLightRegulationGroupsPropertyChangedEvent()
        {
            RaisePropertyChanged(() => IsDayLightRegulationSwitchVisible);
            RaisePropertyChanged(() => IsDayLightRegulationOffsetVisible);
            RaisePropertyChanged(() => SwitchOnModeList);

            RaisePropertyChanged(() => IsVisibleSetManuallySwitchOnLevel);
            RaisePropertyChanged(() => SwitchOnLevelButtonText);

            RaisePropertyChanged(() => LightRegulationGroupName);
            RaisePropertyChanged(() => LightRegulationGroupDescription);
            RaisePropertyChanged(() => LightRegulationGroupOffsetDescription);
            RaisePropertyChanged(() => LightRegulationGroupStartWithDescription);
            RaisePropertyChanged(() => IsStartWithSelectionVisible);
            RaisePropertyChanged(() => SelectedSwitchOnMode);
        }
    }
}
