/*
 * Builds the swarm settings view in code; every cell after the enable switch appears only while
 * SwarmEnabled.Value is true.
 */
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.ConfigurationPage;
using Syrovio.Bt.Core.Views.Common.Controls;
using Syrovio.Bt.Core.Views.Common.Controls.Cells;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.ConfigurationPage {
    public partial class ConfBaseSwarmView : ContentView {
        private void InitializeComponent() {
            var boolInvertConverter = new BoolInvertConverter();
            var boolToStringConverter = new BoolToStringConverter();
            var pirToTimeSpanConverter = new PirToTimeSpanConverter();
            var timeToStringConverter = new SwitchOffDelayTimeToStringConverter();
            var pirToStringConverter = new PirToStringConverter();

            var resources = new ResourceDictionary();
            resources.Add("BoolInvertConverter", boolInvertConverter);
            resources.Add("BoolToString", boolToStringConverter);
            resources.Add("PirToTimeSpan", pirToTimeSpanConverter);
            resources.Add("TimeToString", timeToStringConverter);
            resources.Add("PirToString", pirToStringConverter);
            Resources = resources;

            var swarmCellView = new StackLayout();
            swarmCellView.Padding = new Thickness(0);
            swarmCellView.Spacing = 5;

            // Swarm enabled
            var swarmEnabledParameter = new GroupContentCellView();
            swarmEnabledParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmEnable);
            swarmEnabledParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmEnabled.IsModified");
            swarmEnabledParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmEnableDescription);
            var swarmEnabledValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmSwitch = new Switch();
            SwarmSwitch.SetBinding(Switch.IsToggledProperty, "SwarmEnabled.Value");
            SwarmSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            swarmEnabledValueView.Children.Add(SwarmSwitch);
            swarmEnabledParameter.ParameterView = swarmEnabledValueView;
            swarmCellView.Children.Add(swarmEnabledParameter);

            var swarmParametersView = new StackLayout();
            swarmParametersView.Orientation = StackOrientation.Vertical;
            swarmParametersView.Spacing = 5;
            swarmParametersView.SetBinding(VisualElement.IsVisibleProperty, "SwarmEnabled.Value");

            // Swarm area
            var swarmAreaParameter = new GroupContentCellView();
            swarmAreaParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmArea);
            swarmAreaParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmArea.IsModified");
            swarmAreaParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmAreaDescription);
            var swarmAreaValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmAreaPicker = new BindablePicker();
            SwarmAreaPicker.SetBinding(BindablePicker.ItemsSourceProperty, "BaseSwarmVM.SwarmAreaList");
            SwarmAreaPicker.WidthRequest = 60.0;
            SwarmAreaPicker.SetBinding(BindablePicker.SelectedItemProperty, "SwarmArea.Value");
            swarmAreaValueView.Children.Add(SwarmAreaPicker);
            swarmAreaParameter.ParameterView = swarmAreaValueView;
            swarmParametersView.Children.Add(swarmAreaParameter);

            // Swarm room
            var swarmRoomParameter = new GroupContentCellView();
            swarmRoomParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmRoom);
            swarmRoomParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmRoom.IsModified");
            swarmRoomParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmRoomDescription);
            var swarmRoomValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmRoomPicker = new BindablePicker();
            SwarmRoomPicker.SetBinding(BindablePicker.ItemsSourceProperty, "BaseSwarmVM.SwarmRoomList");
            SwarmRoomPicker.WidthRequest = 60.0;
            SwarmRoomPicker.SetBinding(BindablePicker.SelectedItemProperty, "SwarmRoom.Value");
            swarmRoomValueView.Children.Add(SwarmRoomPicker);
            swarmRoomParameter.ParameterView = swarmRoomValueView;
            swarmParametersView.Children.Add(swarmRoomParameter);

            // Swarm zone
            var swarmZoneParameter = new GroupContentCellView();
            swarmZoneParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmZone);
            swarmZoneParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmZone.IsModified");
            swarmZoneParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmZoneDescription);
            var swarmZoneValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmZonePicker = new BindablePicker();
            SwarmZonePicker.SetBinding(BindablePicker.ItemsSourceProperty, "BaseSwarmVM.SwarmZoneList");
            SwarmZonePicker.WidthRequest = 60.0;
            SwarmZonePicker.SetBinding(BindablePicker.SelectedItemProperty, "SwarmZone.Value");
            swarmZoneValueView.Children.Add(SwarmZonePicker);
            swarmZoneParameter.ParameterView = swarmZoneValueView;
            swarmParametersView.Children.Add(swarmZoneParameter);

            // Swarm trigger zones
            var swarmTriggerZonesParameter = new GroupContentCellView();
            swarmTriggerZonesParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmTriggerZones);
            swarmTriggerZonesParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmTriggerZones.IsModified");
            swarmTriggerZonesParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmTriggerZonesDescription);
            var swarmTriggerZonesValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmTriggerZonesButton = new Button();
            SwarmTriggerZonesButton.Text = AppResources.Configure;
            SwarmTriggerZonesButton.SetBinding(Button.CommandProperty, "OpenSwarmTriggerZoneConfiguratorCommand");
            swarmTriggerZonesValueView.Children.Add(SwarmTriggerZonesButton);
            swarmTriggerZonesParameter.ParameterView = swarmTriggerZonesValueView;
            swarmParametersView.Children.Add(swarmTriggerZonesParameter);

            // Swarm motion detector command
            var swarmMdCmdParameter = new GroupContentCellView();
            swarmMdCmdParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmMDcmd);
            swarmMdCmdParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmMdCmd.IsModified");
            swarmMdCmdParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmMDcmdDescription);
            var swarmMdCmdValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmMdCmdPicker = new BindablePicker();
            SwarmMdCmdPicker.SetBinding(BindablePicker.ItemsSourceProperty, "BaseSwarmVM.SwarmMdCmdList");
            SwarmMdCmdPicker.WidthRequest = 120.0;
            SwarmMdCmdPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            SwarmMdCmdPicker.SetBinding(BindablePicker.SelectedItemProperty, "SwarmMdCmd.Value");
            swarmMdCmdValueView.Children.Add(SwarmMdCmdPicker);
            swarmMdCmdParameter.ParameterView = swarmMdCmdValueView;
            swarmParametersView.Children.Add(swarmMdCmdParameter);

            // Swarm central on command
            var swarmCentralOnCmdParameter = new GroupContentCellView();
            swarmCentralOnCmdParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmCentralOnCmd);
            swarmCentralOnCmdParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmCentralOnCmd.IsModified");
            swarmCentralOnCmdParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmCentralOnCmdDescription);
            var swarmCentralOnCmdValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmCentralOnCmdPicker = new BindablePicker();
            SwarmCentralOnCmdPicker.SetBinding(BindablePicker.ItemsSourceProperty, "BaseSwarmVM.SwarmCentralOnCmdList");
            SwarmCentralOnCmdPicker.WidthRequest = 120.0;
            SwarmCentralOnCmdPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            SwarmCentralOnCmdPicker.SetBinding(BindablePicker.SelectedItemProperty, "SwarmCentralOnCmd.Value");
            swarmCentralOnCmdValueView.Children.Add(SwarmCentralOnCmdPicker);
            swarmCentralOnCmdParameter.ParameterView = swarmCentralOnCmdValueView;
            swarmParametersView.Children.Add(swarmCentralOnCmdParameter);

            // Swarm central off command
            var swarmCentralOffCmdParameter = new GroupContentCellView();
            swarmCentralOffCmdParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmCentralOffCmd);
            swarmCentralOffCmdParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmCentralOffCmd.IsModified");
            swarmCentralOffCmdParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmCentralOffCmdDescription);
            var swarmCentralOffCmdValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmCentralOffCmdPicker = new BindablePicker();
            SwarmCentralOffCmdPicker.SetBinding(BindablePicker.ItemsSourceProperty, "BaseSwarmVM.SwarmCentralOffCmdList");
            SwarmCentralOffCmdPicker.WidthRequest = 120.0;
            SwarmCentralOffCmdPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            SwarmCentralOffCmdPicker.SetBinding(BindablePicker.SelectedItemProperty, "SwarmCentralOffCmd.Value");
            swarmCentralOffCmdValueView.Children.Add(SwarmCentralOffCmdPicker);
            swarmCentralOffCmdParameter.ParameterView = swarmCentralOffCmdValueView;
            swarmParametersView.Children.Add(swarmCentralOffCmdParameter);

            // Swarm repeat message
            var swarmRepeatMessageParameter = new GroupContentCellView();
            swarmRepeatMessageParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmRepeatMessage);
            swarmRepeatMessageParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmRepeatMessage.IsModified");
            swarmRepeatMessageParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmRepeatMessageDescription);
            var swarmRepeatMessageValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmRepeatMessageSwitch = new Switch();
            SwarmRepeatMessageSwitch.SetBinding(Switch.IsToggledProperty, "SwarmRepeatMessage.Value");
            SwarmRepeatMessageSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            swarmRepeatMessageValueView.Children.Add(SwarmRepeatMessageSwitch);
            swarmRepeatMessageParameter.ParameterView = swarmRepeatMessageValueView;
            swarmParametersView.Children.Add(swarmRepeatMessageParameter);

            // Swarm RTC sync
            var swarmRtcSyncParameter = new GroupContentCellView();
            swarmRtcSyncParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmRtcSync);
            swarmRtcSyncParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmRtcSync.IsModified");
            swarmRtcSyncParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmRtcSyncDescription);
            swarmRtcSyncParameter.SetBinding(VisualElement.IsVisibleProperty, "IsSwarmRtcSyncEnabled");
            var swarmRtcSyncValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmRtcSyncSwitch = new Switch();
            SwarmRtcSyncSwitch.SetBinding(Switch.IsToggledProperty, "SwarmRtcSync.Value");
            SwarmRtcSyncSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            swarmRtcSyncValueView.Children.Add(SwarmRtcSyncSwitch);
            swarmRtcSyncParameter.ParameterView = swarmRtcSyncValueView;
            swarmParametersView.Children.Add(swarmRtcSyncParameter);

            // Separator
            var separator = new BoxView();
            separator.Margin = new Thickness(5, 10, 5, 0);
            separator.HeightRequest = 1.0;
            separator.HorizontalOptions = LayoutOptions.FillAndExpand;
            separator.BackgroundColor = Styles.LvTvLineSeparatorColor;
            swarmParametersView.Children.Add(separator);

            var swarmWarningLabel = new Label();
            swarmWarningLabel.Margin = new Thickness(10, 5, 10, 5);
            swarmWarningLabel.SetBinding(Label.TextProperty, "SwarmWarningParameter");
            swarmParametersView.Children.Add(swarmWarningLabel);

            // Switch-off delay
            var switchOffDelayParameter = new GroupContentCellView();
            switchOffDelayParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwitchOffDelay);
            switchOffDelayParameter.SetBinding(GroupContentCellView.DescriptionProperty, "SwitchOffDelayDescription");
            switchOffDelayParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwitchOffDelayValue.IsModified");
            var switchOffDelayValueView = new StackLayout();
            var switchOffDelayEditView = new StackLayout { Orientation = StackOrientation.Horizontal };
            switchOffDelayEditView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTestMode", converter: boolInvertConverter));
            var SwitchOffDelayEntry = new TimePickerEntry();
            SwitchOffDelayEntry.SetValue(global::Syrovio.Bt.Core.Views.Common.Controls.TimePickerEntry.MinValueInSecondsProperty, 0);
            SwitchOffDelayEntry.SetBinding(global::Syrovio.Bt.Core.Views.Common.Controls.TimePickerEntry.WithInfinityProperty, "IsInfiniteAllowedInDelayTime");
            SwitchOffDelayEntry.SetBinding(global::Syrovio.Bt.Core.Views.Common.Controls.TimePickerEntry.ValueProperty, new Binding("SwitchOffDelayValue.Value", converter: pirToTimeSpanConverter));
            SwitchOffDelayEntry.SetValue(Entry.TextColorProperty, Styles.SecondaryDarkTextColor);
            SwitchOffDelayEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            switchOffDelayEditView.Children.Add(SwitchOffDelayEntry);
            var SwitchOffDelayLabel = new Label();
            SwitchOffDelayLabel.SetBinding(VisualElement.IsVisibleProperty, "IsReadOnly");
            SwitchOffDelayLabel.SetBinding(Label.TextProperty, new Binding("SwitchOffDelayValue.Value", converter: timeToStringConverter));
            SwitchOffDelayLabel.TextColor = Styles.SecondaryDarkTextColor;
            switchOffDelayEditView.Children.Add(SwitchOffDelayLabel);
            switchOffDelayValueView.Children.Add(switchOffDelayEditView);
            var testModeLabel = new Label();
            testModeLabel.Text = AppResources.TestMode;
            testModeLabel.TextColor = Styles.SecondaryDarkTextColor;
            testModeLabel.SetBinding(VisualElement.IsVisibleProperty, "IsTestMode");
            switchOffDelayValueView.Children.Add(testModeLabel);
            switchOffDelayParameter.ParameterView = switchOffDelayValueView;
            swarmParametersView.Children.Add(switchOffDelayParameter);

            // Activate standby level
            var activateStandbyLevelParameter = new GroupContentCellView();
            activateStandbyLevelParameter.SetValue(GroupContentCellView.NameProperty, AppResources.ActivateStandbyLevel);
            activateStandbyLevelParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "ActivateStandbyLevel.IsModified");
            activateStandbyLevelParameter.SetBinding(GroupContentCellView.DescriptionProperty, "ActivateStandbyLevelDescription");
            var activateStandbyLevelValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var StandbyLevelSwitch = new Switch();
            StandbyLevelSwitch.SetBinding(Switch.IsToggledProperty, "ActivateStandbyLevel.Value");
            StandbyLevelSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            activateStandbyLevelValueView.Children.Add(StandbyLevelSwitch);
            var activateStandbyLevelLabel = new Label();
            activateStandbyLevelLabel.SetBinding(VisualElement.IsVisibleProperty, "IsReadOnly");
            activateStandbyLevelLabel.SetBinding(Label.TextProperty, new Binding("ActivateStandbyLevel.Value", converter: boolToStringConverter));
            activateStandbyLevelLabel.TextColor = Styles.SecondaryDarkTextColor;
            activateStandbyLevelValueView.Children.Add(activateStandbyLevelLabel);
            activateStandbyLevelParameter.ParameterView = activateStandbyLevelValueView;
            swarmParametersView.Children.Add(activateStandbyLevelParameter);

            var standbyLevelView = new StackLayout();
            standbyLevelView.Orientation = StackOrientation.Vertical;
            standbyLevelView.SetBinding(VisualElement.IsVisibleProperty, "ActivateStandbyLevel.Value");

            // Standby level
            var standbyLevelParameter = new GroupContentCellView();
            standbyLevelParameter.SetValue(GroupContentCellView.NameProperty, AppResources.StandbyLevelParam);
            standbyLevelParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "IsStandbyLevelGroupModified");
            standbyLevelParameter.SetBinding(VisualElement.IsVisibleProperty, "IsDimController");
            standbyLevelParameter.SetBinding(GroupContentCellView.DescriptionProperty, "StandbyLevelDescription");
            var standbyLevelValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var StandbyLevelPicker = new PercentPicker();
            StandbyLevelPicker.SetValue(PercentPicker.MinValueProperty, 0);
            StandbyLevelPicker.SetValue(PercentPicker.MaxValueProperty, 100);
            StandbyLevelPicker.SetBinding(PercentPicker.PercentProperty, "StandbyLevelBroadcastOrGroup1.Value");
            StandbyLevelPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("StandbyLevelGroupConfigurationProperty.IsExpertSettingsEnabled", converter: boolInvertConverter));
            StandbyLevelPicker.SetValue(Entry.TextColorProperty, Styles.SecondaryDarkTextColor);
            standbyLevelValueView.Children.Add(StandbyLevelPicker);
            var MoreStandbySettingsButton = new Button();
            MoreStandbySettingsButton.Text = ">";
            MoreStandbySettingsButton.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button));
            MoreStandbySettingsButton.SetBinding(VisualElement.IsVisibleProperty, "StandbyLevelGroupConfigurationProperty.IsExpertSettingsEnabled");
            MoreStandbySettingsButton.SetBinding(Button.CommandProperty, "LaunchExpertSettingsCommand");
            MoreStandbySettingsButton.CommandParameter = "StandbyLevel";
            standbyLevelValueView.Children.Add(MoreStandbySettingsButton);
            standbyLevelParameter.ParameterView = standbyLevelValueView;
            standbyLevelView.Children.Add(standbyLevelParameter);

            // Expert settings
            var expertSettingsView = new StackLayout();
            expertSettingsView.Orientation = StackOrientation.Vertical;
            expertSettingsView.Padding = new Thickness(40, 0, 0, 0);
            expertSettingsView.SetBinding(VisualElement.IsVisibleProperty, "IsGroupingActive");
            var expertSettingsSwitchParameter = new GroupContentCellView();
            expertSettingsSwitchParameter.SetValue(GroupContentCellView.NameProperty, AppResources.ExpertSettingsTitle);
            expertSettingsSwitchParameter.SetValue(GroupContentCellView.DescriptionProperty, ConfigurationBaseViewModel.StandbyLevelExpertSettingsSwitchDescription);
            var expertSettingsValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var ExpertSettingsSwitch = new Switch();
            ExpertSettingsSwitch.SetBinding(Switch.IsToggledProperty, "StandbyLevelGroupConfigurationProperty.IsExpertSettingsEnabled");
            expertSettingsValueView.Children.Add(ExpertSettingsSwitch);
            expertSettingsSwitchParameter.ParameterView = expertSettingsValueView;
            expertSettingsView.Children.Add(expertSettingsSwitchParameter);
            standbyLevelView.Children.Add(expertSettingsView);

            // Standby time
            var standByTimeParameter = new GroupContentCellView();
            standByTimeParameter.SetValue(GroupContentCellView.NameProperty, AppResources.StandByTime);
            standByTimeParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "StandByTime.IsModified");
            standByTimeParameter.SetBinding(GroupContentCellView.DescriptionProperty, "StandByTimeDescription");
            var standByTimeValueView = new StackLayout { Orientation = StackOrientation.Horizontal };
            var TimePickerEntry = new TimePickerEntry();
            TimePickerEntry.SetValue(global::Syrovio.Bt.Core.Views.Common.Controls.TimePickerEntry.MinValueInSecondsProperty, 0);
            TimePickerEntry.SetBinding(global::Syrovio.Bt.Core.Views.Common.Controls.TimePickerEntry.WithInfinityProperty, "IsInfiniteAllowedInStandByTime");
            TimePickerEntry.SetBinding(global::Syrovio.Bt.Core.Views.Common.Controls.TimePickerEntry.ValueProperty, new Binding("StandByTime.Value", converter: pirToTimeSpanConverter));
            TimePickerEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            TimePickerEntry.SetValue(Entry.TextColorProperty, Styles.SecondaryDarkTextColor);
            standByTimeValueView.Children.Add(TimePickerEntry);
            var standByTimeLabel = new Label();
            standByTimeLabel.SetBinding(VisualElement.IsVisibleProperty, "IsReadOnly");
            standByTimeLabel.SetBinding(Label.TextProperty, new Binding("StandByTime.Value", converter: pirToStringConverter));
            standByTimeLabel.TextColor = Styles.SecondaryDarkTextColor;
            standByTimeValueView.Children.Add(standByTimeLabel);
            standByTimeParameter.ParameterView = standByTimeValueView;
            standbyLevelView.Children.Add(standByTimeParameter);

            swarmParametersView.Children.Add(standbyLevelView);
            swarmCellView.Children.Add(swarmParametersView);
            Content = swarmCellView;
        }
    }
}
