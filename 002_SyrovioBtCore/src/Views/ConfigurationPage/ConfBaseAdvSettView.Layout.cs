/*
 * Builds the advanced settings section in code: converters go into the view's resources, then a
 * vertical stack of GroupContentCellView rows is filled, each bound to paths on the inherited
 * binding context. Each editable row pairs an editor, shown while IsReadOnly is false, with a
 * read-only label shown while it is true. Light-level rows instead pair a percent picker with an
 * expert button that swaps with it on the expert flag, followed by an expert switch group.
 */
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.ConfigurationPage;
using Syrovio.Bt.Core.Views.Common.Controls;
using Syrovio.Bt.Core.Views.Common.Controls.Cells;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.ConfigurationPage
{
    public partial class ConfBaseAdvSettView : ContentView
    {
        /// <summary>
        /// The bindings below use the converter instances directly, besides registering them under
        /// keys; the max and min pickers take their opposite limit from each other's bound value.
        /// </summary>
        private void InitializeComponent()
        {
            var boolInvertConverter = new BoolInvertConverter();
            var boolToStringConverter = new BoolToStringConverter();
            var pirToStringConverter = new PirToStringConverter();
            var pirToTimeSpanConverter = new PirToTimeSpanConverter();
            var stateAfterPowerFailureToStringConverter = new StateAfterPowerFailureToStringConverter();
            var twDetectionModeToStringConverter = new ConvertTwDetectionModeValueToStringConverter();

            var resources = new ResourceDictionary();
            resources.Add("BoolInvertConverter", boolInvertConverter);
            resources.Add("BoolToString", boolToStringConverter);
            resources.Add("PirToString", pirToStringConverter);
            resources.Add("PirToTimeSpan", pirToTimeSpanConverter);
            resources.Add("StateAfterPowerFailureToString", stateAfterPowerFailureToStringConverter);
            resources.Add("ConvertTwDetectionModeValueToString", twDetectionModeToStringConverter);
            Resources = resources;

            var root = new StackLayout { Padding = new Thickness(0), Spacing = 5 };

            // Activate standby level
            var activateStandbyCell = CreateCell(AppResources.ActivateStandbyLevel, "ActivateStandbyLevel.IsModified", "ActivateStandbyLevelDescription");
            var activateStandbyParameters = CreateHorizontalLayout();
            var activateStandbySwitch = new Switch();
            activateStandbySwitch.SetBinding(Switch.IsToggledProperty, "ActivateStandbyLevel.Value");
            activateStandbySwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            activateStandbyParameters.Children.Add(activateStandbySwitch);
            activateStandbyParameters.Children.Add(CreateReadOnlyLabel("ActivateStandbyLevel.Value", boolToStringConverter, null));
            activateStandbyCell.ParameterView = activateStandbyParameters;
            root.Children.Add(activateStandbyCell);

            // Standby group
            var standbyGroup = new StackLayout { Orientation = StackOrientation.Vertical };
            standbyGroup.SetBinding(VisualElement.IsVisibleProperty, "ActivateStandbyLevel.Value");

            var standbyLevelCell = CreateCell(AppResources.StandbyLevelParam, "IsStandbyLevelGroupModified", "StandbyLevelDescription");
            standbyLevelCell.SetBinding(VisualElement.IsVisibleProperty, "IsDimController");
            var standbyLevelParameters = CreateHorizontalLayout();
            var standbyLevelPicker = new PercentPicker();
            standbyLevelPicker.SetValue(PercentPicker.MinValueProperty, 0);
            standbyLevelPicker.SetValue(PercentPicker.MaxValueProperty, 100);
            standbyLevelPicker.SetBinding(PercentPicker.PercentProperty, "StandbyLevelBroadcastOrGroup1.Value");
            standbyLevelPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("StandbyLevelGroupConfigurationProperty.IsExpertSettingsEnabled", converter: boolInvertConverter));
            standbyLevelPicker.SetValue(Entry.TextColorProperty, Styles.SecondaryDarkTextColor);
            standbyLevelParameters.Children.Add(standbyLevelPicker);
            standbyLevelParameters.Children.Add(CreateExpertSettingsButton("StandbyLevelGroupConfigurationProperty.IsExpertSettingsEnabled", "StandbyLevel"));
            standbyLevelCell.ParameterView = standbyLevelParameters;
            standbyGroup.Children.Add(standbyLevelCell);

            standbyGroup.Children.Add(CreateExpertSettingsGroup(ConfigurationBaseViewModel.StandbyLevelExpertSettingsSwitchDescription, "StandbyLevelGroupConfigurationProperty.IsExpertSettingsEnabled"));

            var standByTimeCell = CreateCell(AppResources.StandByTime, "StandByTime.IsModified", "StandByTimeDescription");
            var standByTimeParameters = CreateHorizontalLayout();
            var standByTimeEntry = new TimePickerEntry();
            standByTimeEntry.SetValue(TimePickerEntry.MinValueInSecondsProperty, 0);
            standByTimeEntry.SetBinding(TimePickerEntry.WithInfinityProperty, "IsInfiniteAllowedInStandByTime");
            standByTimeEntry.SetBinding(TimePickerEntry.ValueProperty, new Binding("StandByTime.Value", converter: pirToTimeSpanConverter));
            standByTimeEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            standByTimeEntry.SetValue(Entry.TextColorProperty, Styles.SecondaryDarkTextColor);
            standByTimeParameters.Children.Add(standByTimeEntry);
            standByTimeParameters.Children.Add(CreateReadOnlyLabel("StandByTime.Value", pirToStringConverter, null));
            standByTimeCell.ParameterView = standByTimeParameters;
            standbyGroup.Children.Add(standByTimeCell);

            root.Children.Add(standbyGroup);

            // State after power failure
            var powerFailureCell = CreateCell(AppResources.StateAfterPowerFailure, "StateAfterPowerFailure.IsModified", "StateAfterPowerFailureDescription");
            var powerFailureParameters = CreateHorizontalLayout();
            var powerFailurePicker = new BindablePicker { WidthRequest = 120 };
            powerFailurePicker.SetBinding(BindablePicker.ItemsSourceProperty, "StateAfterPowerFailureList");
            powerFailurePicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            powerFailurePicker.SetBinding(BindablePicker.SelectedItemProperty, "StateAfterPowerFailure.Value");
            powerFailureParameters.Children.Add(powerFailurePicker);
            powerFailureParameters.Children.Add(CreateReadOnlyLabel("StateAfterPowerFailure.Value", stateAfterPowerFailureToStringConverter, null));
            powerFailureCell.ParameterView = powerFailureParameters;
            root.Children.Add(powerFailureCell);

            // Max light level
            var maxLightLevelCell = CreateCell(AppResources.MaxLightLevel, "IsMaxLightLevelGroupModified", "MaxLightLevelDescription");
            maxLightLevelCell.SetBinding(VisualElement.IsVisibleProperty, "IsDimController");
            var maxLightLevelParameters = CreateHorizontalLayout();
            var maxLightLevelPicker = new PercentPicker();
            maxLightLevelPicker.SetBinding(PercentPicker.MinValueProperty, "MinLightLevelGroup1.Value");
            maxLightLevelPicker.SetValue(PercentPicker.MaxValueProperty, 100);
            maxLightLevelPicker.SetBinding(PercentPicker.PercentProperty, "MaxLightLevelBroadcastOrGroup1.Value");
            maxLightLevelPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("MaxLightLevelGroupConfigurationProperty.IsExpertSettingsEnabled", converter: boolInvertConverter));
            maxLightLevelPicker.SetValue(Entry.TextColorProperty, Styles.SecondaryDarkTextColor);
            maxLightLevelParameters.Children.Add(maxLightLevelPicker);
            maxLightLevelParameters.Children.Add(CreateExpertSettingsButton("MaxLightLevelGroupConfigurationProperty.IsExpertSettingsEnabled", "MaxLightLevel"));
            maxLightLevelCell.ParameterView = maxLightLevelParameters;
            root.Children.Add(maxLightLevelCell);

            root.Children.Add(CreateExpertSettingsGroup(ConfigurationBaseViewModel.MaxLightLevelExpertSettingsSwitchDescription, "MaxLightLevelGroupConfigurationProperty.IsExpertSettingsEnabled"));

            // Min light level
            var minLightLevelCell = CreateCell(AppResources.MinLightLevel, "IsMinLightLevelGroupModified", "MinLightLevelDescription");
            minLightLevelCell.SetBinding(VisualElement.IsVisibleProperty, "IsDimController");
            var minLightLevelParameters = CreateHorizontalLayout();
            var minLightLevelPicker = new PercentPicker();
            minLightLevelPicker.SetValue(PercentPicker.MinValueProperty, 1);
            minLightLevelPicker.SetBinding(PercentPicker.MaxValueProperty, "MaxLightLevelGroup1.Value");
            minLightLevelPicker.SetBinding(PercentPicker.PercentProperty, "MinLightLevelBroadcastOrGroup1.Value");
            minLightLevelPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("MinLightLevelGroupConfigurationProperty.IsExpertSettingsEnabled", converter: boolInvertConverter));
            minLightLevelPicker.SetValue(Entry.TextColorProperty, Styles.SecondaryDarkTextColor);
            minLightLevelParameters.Children.Add(minLightLevelPicker);
            minLightLevelParameters.Children.Add(CreateExpertSettingsButton("MinLightLevelGroupConfigurationProperty.IsExpertSettingsEnabled", "MinLightLevel"));
            minLightLevelCell.ParameterView = minLightLevelParameters;
            root.Children.Add(minLightLevelCell);

            root.Children.Add(CreateExpertSettingsGroup(ConfigurationBaseViewModel.MinLightLevelExpertSettingsSwitchDescription, "MinLightLevelGroupConfigurationProperty.IsExpertSettingsEnabled"));

            // Tunable white detection mode
            var twDetectionCell = CreateCell(AppResources.TwDetectionMode, "TwDetectionMode.IsModified", "TwDetectionModeDescription");
            twDetectionCell.SetBinding(VisualElement.IsVisibleProperty, "SupportTunableWhite");
            var twDetectionParameters = CreateHorizontalLayout();
            var twDetectionPicker = new BindablePicker { WidthRequest = 120 };
            twDetectionPicker.SetBinding(BindablePicker.ItemsSourceProperty, "TwDetectionModeList");
            twDetectionPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            twDetectionPicker.SetBinding(BindablePicker.SelectedItemProperty, "TwDetectionMode.Value");
            twDetectionParameters.Children.Add(twDetectionPicker);
            twDetectionParameters.Children.Add(CreateReadOnlyLabel("TwDetectionMode.Value", twDetectionModeToStringConverter, null));
            twDetectionCell.ParameterView = twDetectionParameters;
            root.Children.Add(twDetectionCell);

            // Tunable white limits
            var twLevelsGroup = new StackLayout { Orientation = StackOrientation.Vertical };
            twLevelsGroup.SetBinding(VisualElement.IsVisibleProperty, "AreMinMaxTwShown");

            var maxTwCell = CreateCell(AppResources.MaxTwLevel, "MaxTwLevel.IsModified", "MaxTwLevelDescription");
            var maxTwParameters = CreateHorizontalLayout();
            var maxTwPicker = new TwPicker();
            maxTwPicker.SetValue(TwPicker.StepProperty, 100);
            maxTwPicker.SetBinding(TwPicker.MinValueProperty, "MinTwLevel.Value");
            maxTwPicker.SetValue(TwPicker.MaxValueProperty, 10000);
            maxTwPicker.SetBinding(TwPicker.TwValueProperty, "MaxTwLevel.Value");
            maxTwPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            maxTwPicker.SetValue(Entry.TextColorProperty, Styles.SecondaryDarkTextColor);
            maxTwParameters.Children.Add(maxTwPicker);
            maxTwParameters.Children.Add(CreateReadOnlyLabel("MaxTwLevel.Value", null, "{0}K"));
            maxTwCell.ParameterView = maxTwParameters;
            twLevelsGroup.Children.Add(maxTwCell);

            var minTwCell = CreateCell(AppResources.MinTwLevel, "MinTwLevel.IsModified", "MinTwLevelDescription");
            var minTwParameters = CreateHorizontalLayout();
            var minTwPicker = new TwPicker();
            minTwPicker.SetValue(TwPicker.StepProperty, 100);
            minTwPicker.SetValue(TwPicker.MinValueProperty, 2000);
            minTwPicker.SetBinding(TwPicker.MaxValueProperty, "MaxTwLevel.Value");
            minTwPicker.SetBinding(TwPicker.TwValueProperty, "MinTwLevel.Value");
            minTwPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: boolInvertConverter));
            minTwPicker.SetValue(Entry.TextColorProperty, Styles.SecondaryDarkTextColor);
            minTwParameters.Children.Add(minTwPicker);
            minTwParameters.Children.Add(CreateReadOnlyLabel("MinTwLevel.Value", null, "{0}K"));
            minTwCell.ParameterView = minTwParameters;
            twLevelsGroup.Children.Add(minTwCell);

            root.Children.Add(twLevelsGroup);

            Content = root;
        }

        private static StackLayout CreateHorizontalLayout()
        {
            return new StackLayout { Orientation = StackOrientation.Horizontal };
        }

        /// <summary>
        /// The name is fixed text, while the modified marker and the description follow the given
        /// paths on the context.
        /// </summary>
        private static GroupContentCellView CreateCell(string name, string isModifiedPath, string descriptionPath)
        {
            var cell = new GroupContentCellView();
            cell.SetValue(GroupContentCellView.NameProperty, name);
            cell.SetBinding(GroupContentCellView.IsModifiedProperty, isModifiedPath);
            cell.SetBinding(GroupContentCellView.DescriptionProperty, descriptionPath);
            return cell;
        }

        /// <summary>
        /// Visible only while IsReadOnly is true, the opposite of the editors; for example,
        /// MaxTwLevel.Value 6500 with the format "{0}K" shows 6500K.
        /// </summary>
        private static Label CreateReadOnlyLabel(string path, IValueConverter converter, string stringFormat)
        {
            var label = new Label { TextColor = Styles.SecondaryDarkTextColor };
            label.SetBinding(VisualElement.IsVisibleProperty, "IsReadOnly");
            label.SetBinding(Label.TextProperty, new Binding(path, converter: converter, stringFormat: stringFormat));
            return label;
        }

        /// <summary>
        /// Shown only while the expert flag is true; pressing it runs LaunchExpertSettingsCommand
        /// with the setting name, for example "StandbyLevel", as its parameter.
        /// </summary>
        private static Button CreateExpertSettingsButton(string expertSettingsPath, string commandParameter)
        {
            var button = new Button
            {
                Text = ">",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                CommandParameter = commandParameter
            };
            button.SetBinding(VisualElement.IsVisibleProperty, expertSettingsPath);
            button.SetBinding(Button.CommandProperty, "LaunchExpertSettingsCommand");
            return button;
        }

        /// <summary>
        /// The switch writes the expert flag back, since IsToggled binds two-way by default; the
        /// row is indented 40 on the left.
        /// </summary>
        private static StackLayout CreateExpertSettingsGroup(string description, string expertSettingsPath)
        {
            var cell = new GroupContentCellView();
            cell.SetValue(GroupContentCellView.NameProperty, AppResources.ExpertSettingsTitle);
            cell.SetValue(GroupContentCellView.DescriptionProperty, description);
            var parameters = CreateHorizontalLayout();
            var expertSwitch = new Switch();
            expertSwitch.SetBinding(Switch.IsToggledProperty, expertSettingsPath);
            parameters.Children.Add(expertSwitch);
            cell.ParameterView = parameters;

            var group = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(40, 0, 0, 0)
            };
            // The group depends only on IsGroupingActive, not on the flag that its own switch
            // edits.
            group.SetBinding(VisualElement.IsVisibleProperty, "IsGroupingActive");
            group.Children.Add(cell);
            return group;
        }
    }
}
