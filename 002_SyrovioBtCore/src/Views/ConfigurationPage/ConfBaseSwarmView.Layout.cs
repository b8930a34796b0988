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
            var stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmSwitch = new Switch();
            SwarmSwitch.SetBinding(Switch.IsToggledProperty, "SwarmEnabled.Value");
            SwarmSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            stackLayout.Children.Add(SwarmSwitch);
            swarmEnabledParameter.ParameterView = stackLayout;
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
            var stackLayout1 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmAreaPicker = new BindablePicker();
            SwarmAreaPicker.SetBinding(BindablePicker.ItemsSourceProperty, "BaseSwarmVM.SwarmAreaList");
            SwarmAreaPicker.WidthRequest = 60.0;
            SwarmAreaPicker.SetBinding(BindablePicker.SelectedItemProperty, "SwarmArea.Value");
            stackLayout1.Children.Add(SwarmAreaPicker);
            swarmAreaParameter.ParameterView = stackLayout1;
            swarmParametersView.Children.Add(swarmAreaParameter);

            // Swarm room
            var swarmRoomParameter = new GroupContentCellView();
            swarmRoomParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmRoom);
            swarmRoomParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmRoom.IsModified");
            swarmRoomParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmRoomDescription);
            var stackLayout2 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmRoomPicker = new BindablePicker();
            SwarmRoomPicker.SetBinding(BindablePicker.ItemsSourceProperty, "BaseSwarmVM.SwarmRoomList");
            SwarmRoomPicker.WidthRequest = 60.0;
            SwarmRoomPicker.SetBinding(BindablePicker.SelectedItemProperty, "SwarmRoom.Value");
            stackLayout2.Children.Add(SwarmRoomPicker);
            swarmRoomParameter.ParameterView = stackLayout2;
            swarmParametersView.Children.Add(swarmRoomParameter);

            // Swarm zone
            var swarmZoneParameter = new GroupContentCellView();
            swarmZoneParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmZone);
            swarmZoneParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmZone.IsModified");
            swarmZoneParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmZoneDescription);
            var stackLayout3 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmZonePicker = new BindablePicker();
            SwarmZonePicker.SetBinding(BindablePicker.ItemsSourceProperty, "BaseSwarmVM.SwarmZoneList");
            SwarmZonePicker.WidthRequest = 60.0;
            SwarmZonePicker.SetBinding(BindablePicker.SelectedItemProperty, "SwarmZone.Value");
            stackLayout3.Children.Add(SwarmZonePicker);
            swarmZoneParameter.ParameterView = stackLayout3;
            swarmParametersView.Children.Add(swarmZoneParameter);

            // Swarm trigger zones
            var swarmTriggerZonesParameter = new GroupContentCellView();
            swarmTriggerZonesParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmTriggerZones);
            swarmTriggerZonesParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmTriggerZones.IsModified");
            swarmTriggerZonesParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmTriggerZonesDescription);
            var stackLayout4 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmTriggerZonesButton = new Button();
            SwarmTriggerZonesButton.Text = AppResources.Configure;
            SwarmTriggerZonesButton.SetBinding(Button.CommandProperty, "OpenSwarmTriggerZoneConfiguratorCommand");
            stackLayout4.Children.Add(SwarmTriggerZonesButton);
            swarmTriggerZonesParameter.ParameterView = stackLayout4;
            swarmParametersView.Children.Add(swarmTriggerZonesParameter);

            // Swarm motion detector command
            var swarmMdCmdParameter = new GroupContentCellView();
            swarmMdCmdParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmMDcmd);
            swarmMdCmdParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmMdCmd.IsModified");
            swarmMdCmdParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmMDcmdDescription);
            var stackLayout5 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmMdCmdPicker = new BindablePicker();
            SwarmMdCmdPicker.SetBinding(BindablePicker.ItemsSourceProperty, "BaseSwarmVM.SwarmMdCmdList");
            SwarmMdCmdPicker.WidthRequest = 120.0;
            SwarmMdCmdPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            SwarmMdCmdPicker.SetBinding(BindablePicker.SelectedItemProperty, "SwarmMdCmd.Value");
            stackLayout5.Children.Add(SwarmMdCmdPicker);
            swarmMdCmdParameter.ParameterView = stackLayout5;
            swarmParametersView.Children.Add(swarmMdCmdParameter);

            // Swarm central on command
            var swarmCentralOnCmdParameter = new GroupContentCellView();
            swarmCentralOnCmdParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmCentralOnCmd);
            swarmCentralOnCmdParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmCentralOnCmd.IsModified");
            swarmCentralOnCmdParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmCentralOnCmdDescription);
            var stackLayout6 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmCentralOnCmdPicker = new BindablePicker();
            SwarmCentralOnCmdPicker.SetBinding(BindablePicker.ItemsSourceProperty, "BaseSwarmVM.SwarmCentralOnCmdList");
            SwarmCentralOnCmdPicker.WidthRequest = 120.0;
            SwarmCentralOnCmdPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            SwarmCentralOnCmdPicker.SetBinding(BindablePicker.SelectedItemProperty, "SwarmCentralOnCmd.Value");
            stackLayout6.Children.Add(SwarmCentralOnCmdPicker);
            swarmCentralOnCmdParameter.ParameterView = stackLayout6;
            swarmParametersView.Children.Add(swarmCentralOnCmdParameter);

            // Swarm central off command
            var swarmCentralOffCmdParameter = new GroupContentCellView();
            swarmCentralOffCmdParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmCentralOffCmd);
            swarmCentralOffCmdParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmCentralOffCmd.IsModified");
            swarmCentralOffCmdParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmCentralOffCmdDescription);
            var stackLayout7 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmCentralOffCmdPicker = new BindablePicker();
            SwarmCentralOffCmdPicker.SetBinding(BindablePicker.ItemsSourceProperty, "BaseSwarmVM.SwarmCentralOffCmdList");
            SwarmCentralOffCmdPicker.WidthRequest = 120.0;
            SwarmCentralOffCmdPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            SwarmCentralOffCmdPicker.SetBinding(BindablePicker.SelectedItemProperty, "SwarmCentralOffCmd.Value");
            stackLayout7.Children.Add(SwarmCentralOffCmdPicker);
            swarmCentralOffCmdParameter.ParameterView = stackLayout7;
            swarmParametersView.Children.Add(swarmCentralOffCmdParameter);

            // Swarm repeat message
            var swarmRepeatMessageParameter = new GroupContentCellView();
            swarmRepeatMessageParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmRepeatMessage);
            swarmRepeatMessageParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmRepeatMessage.IsModified");
            swarmRepeatMessageParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmRepeatMessageDescription);
            var stackLayout8 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmRepeatMessageSwitch = new Switch();
            SwarmRepeatMessageSwitch.SetBinding(Switch.IsToggledProperty, "SwarmRepeatMessage.Value");
            SwarmRepeatMessageSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            stackLayout8.Children.Add(SwarmRepeatMessageSwitch);
            swarmRepeatMessageParameter.ParameterView = stackLayout8;
            swarmParametersView.Children.Add(swarmRepeatMessageParameter);

            // Swarm RTC sync
            var swarmRtcSyncParameter = new GroupContentCellView();
            swarmRtcSyncParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwarmRtcSync);
            swarmRtcSyncParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwarmRtcSync.IsModified");
            swarmRtcSyncParameter.SetValue(GroupContentCellView.DescriptionProperty, AppResources.SwarmRtcSyncDescription);
            swarmRtcSyncParameter.SetBinding(VisualElement.IsVisibleProperty, "IsSwarmRtcSyncEnabled");
            var stackLayout9 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var SwarmRtcSyncSwitch = new Switch();
            SwarmRtcSyncSwitch.SetBinding(Switch.IsToggledProperty, "SwarmRtcSync.Value");
            SwarmRtcSyncSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            stackLayout9.Children.Add(SwarmRtcSyncSwitch);
            swarmRtcSyncParameter.ParameterView = stackLayout9;
            swarmParametersView.Children.Add(swarmRtcSyncParameter);

            // Separator
            var boxView = new BoxView();
            boxView.Margin = new Thickness(5, 10, 5, 0);
            boxView.HeightRequest = 1.0;
            boxView.HorizontalOptions = LayoutOptions.FillAndExpand;
            boxView.BackgroundColor = Styles.LvTvLineSeparatorColor;
            swarmParametersView.Children.Add(boxView);

            var label = new Label();
            label.Margin = new Thickness(10, 5, 10, 5);
            label.SetBinding(Label.TextProperty, "SwarmWarningParameter");
            swarmParametersView.Children.Add(label);

            // Switch-off delay
            var switchOffDelayParameter = new GroupContentCellView();
            switchOffDelayParameter.SetValue(GroupContentCellView.NameProperty, AppResources.SwitchOffDelay);
            switchOffDelayParameter.SetBinding(GroupContentCellView.DescriptionProperty, "SwitchOffDelayDescription");
            switchOffDelayParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "SwitchOffDelayValue.IsModified");
            var stackLayout11 = new StackLayout();
            var stackLayout10 = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackLayout10.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTestMode", converter: boolInvertConverter));
            var SwitchOffDelayEntry = new TimePickerEntry();
            SwitchOffDelayEntry.SetValue(global::Syrovio.Bt.Core.Views.Common.Controls.TimePickerEntry.MinValueInSecondsProperty, 0);
            SwitchOffDelayEntry.SetBinding(global::Syrovio.Bt.Core.Views.Common.Controls.TimePickerEntry.WithInfinityProperty, "IsInfiniteAllowedInDelayTime");
            SwitchOffDelayEntry.SetBinding(global::Syrovio.Bt.Core.Views.Common.Controls.TimePickerEntry.ValueProperty, new Binding("SwitchOffDelayValue.Value", converter: pirToTimeSpanConverter));
            SwitchOffDelayEntry.SetValue(Entry.TextColorProperty, Styles.SecondaryDarkTextColor);
            SwitchOffDelayEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            stackLayout10.Children.Add(SwitchOffDelayEntry);
            var SwitchOffDelayLabel = new Label();
            SwitchOffDelayLabel.SetBinding(VisualElement.IsVisibleProperty, "IsReadOnly");
            SwitchOffDelayLabel.SetBinding(Label.TextProperty, new Binding("SwitchOffDelayValue.Value", converter: timeToStringConverter));
            SwitchOffDelayLabel.TextColor = Styles.SecondaryDarkTextColor;
            stackLayout10.Children.Add(SwitchOffDelayLabel);
            stackLayout11.Children.Add(stackLayout10);
            var label1 = new Label();
            label1.Text = AppResources.TestMode;
            label1.TextColor = Styles.SecondaryDarkTextColor;
            label1.SetBinding(VisualElement.IsVisibleProperty, "IsTestMode");
            stackLayout11.Children.Add(label1);
            switchOffDelayParameter.ParameterView = stackLayout11;
            swarmParametersView.Children.Add(switchOffDelayParameter);

            // Activate standby level
            var activateStandbyLevelParameter = new GroupContentCellView();
            activateStandbyLevelParameter.SetValue(GroupContentCellView.NameProperty, AppResources.ActivateStandbyLevel);
            activateStandbyLevelParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "ActivateStandbyLevel.IsModified");
            activateStandbyLevelParameter.SetBinding(GroupContentCellView.DescriptionProperty, "ActivateStandbyLevelDescription");
            var stackLayout12 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var StandbyLevelSwitch = new Switch();
            StandbyLevelSwitch.SetBinding(Switch.IsToggledProperty, "ActivateStandbyLevel.Value");
            StandbyLevelSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            stackLayout12.Children.Add(StandbyLevelSwitch);
            var label2 = new Label();
            label2.SetBinding(VisualElement.IsVisibleProperty, "IsReadOnly");
            label2.SetBinding(Label.TextProperty, new Binding("ActivateStandbyLevel.Value", converter: boolToStringConverter));
            label2.TextColor = Styles.SecondaryDarkTextColor;
            stackLayout12.Children.Add(label2);
            activateStandbyLevelParameter.ParameterView = stackLayout12;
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
            var stackLayout13 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var StandbyLevelPicker = new PercentPicker();
            StandbyLevelPicker.SetValue(PercentPicker.MinValueProperty, 0);
            StandbyLevelPicker.SetValue(PercentPicker.MaxValueProperty, 100);
            StandbyLevelPicker.SetBinding(PercentPicker.PercentProperty, "StandbyLevelBroadcastOrGroup1.Value");
            StandbyLevelPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("StandbyLevelGroupConfigurationProperty.IsExpertSettingsEnabled", converter: boolInvertConverter));
            StandbyLevelPicker.SetValue(Entry.TextColorProperty, Styles.SecondaryDarkTextColor);
            stackLayout13.Children.Add(StandbyLevelPicker);
            var MoreStandbySettingsButton = new Button();
            MoreStandbySettingsButton.Text = ">";
            MoreStandbySettingsButton.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button));
            MoreStandbySettingsButton.SetBinding(VisualElement.IsVisibleProperty, "StandbyLevelGroupConfigurationProperty.IsExpertSettingsEnabled");
            MoreStandbySettingsButton.SetBinding(Button.CommandProperty, "LaunchExpertSettingsCommand");
            MoreStandbySettingsButton.CommandParameter = "StandbyLevel";
            stackLayout13.Children.Add(MoreStandbySettingsButton);
            standbyLevelParameter.ParameterView = stackLayout13;
            standbyLevelView.Children.Add(standbyLevelParameter);

            // Expert settings
            var stackLayout14 = new StackLayout();
            stackLayout14.Orientation = StackOrientation.Vertical;
            stackLayout14.Padding = new Thickness(40, 0, 0, 0);
            stackLayout14.SetBinding(VisualElement.IsVisibleProperty, "IsGroupingActive");
            var expertSettingsSwitchParameter = new GroupContentCellView();
            expertSettingsSwitchParameter.SetValue(GroupContentCellView.NameProperty, AppResources.ExpertSettingsTitle);
            expertSettingsSwitchParameter.SetValue(GroupContentCellView.DescriptionProperty, ConfigurationBaseViewModel.StandbyLevelExpertSettingsSwitchDescription);
            var stackLayout15 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var ExpertSettingsSwitch = new Switch();
            ExpertSettingsSwitch.SetBinding(Switch.IsToggledProperty, "StandbyLevelGroupConfigurationProperty.IsExpertSettingsEnabled");
            stackLayout15.Children.Add(ExpertSettingsSwitch);
            expertSettingsSwitchParameter.ParameterView = stackLayout15;
            stackLayout14.Children.Add(expertSettingsSwitchParameter);
            standbyLevelView.Children.Add(stackLayout14);

            // Standby time
            var standByTimeParameter = new GroupContentCellView();
            standByTimeParameter.SetValue(GroupContentCellView.NameProperty, AppResources.StandByTime);
            standByTimeParameter.SetBinding(GroupContentCellView.IsModifiedProperty, "StandByTime.IsModified");
            standByTimeParameter.SetBinding(GroupContentCellView.DescriptionProperty, "StandByTimeDescription");
            var stackLayout16 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var TimePickerEntry = new TimePickerEntry();
            TimePickerEntry.SetValue(global::Syrovio.Bt.Core.Views.Common.Controls.TimePickerEntry.MinValueInSecondsProperty, 0);
            TimePickerEntry.SetBinding(global::Syrovio.Bt.Core.Views.Common.Controls.TimePickerEntry.WithInfinityProperty, "IsInfiniteAllowedInStandByTime");
            TimePickerEntry.SetBinding(global::Syrovio.Bt.Core.Views.Common.Controls.TimePickerEntry.ValueProperty, new Binding("StandByTime.Value", converter: pirToTimeSpanConverter));
            TimePickerEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            TimePickerEntry.SetValue(Entry.TextColorProperty, Styles.SecondaryDarkTextColor);
            stackLayout16.Children.Add(TimePickerEntry);
            var label3 = new Label();
            label3.SetBinding(VisualElement.IsVisibleProperty, "IsReadOnly");
            label3.SetBinding(Label.TextProperty, new Binding("StandByTime.Value", converter: pirToStringConverter));
            label3.TextColor = Styles.SecondaryDarkTextColor;
            stackLayout16.Children.Add(label3);
            standByTimeParameter.ParameterView = stackLayout16;
            standbyLevelView.Children.Add(standByTimeParameter);

            swarmParametersView.Children.Add(standbyLevelView);
            swarmCellView.Children.Add(swarmParametersView);
            Content = swarmCellView;
        }
    }
}
