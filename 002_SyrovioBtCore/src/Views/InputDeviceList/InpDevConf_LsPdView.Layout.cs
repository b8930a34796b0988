/*
 * Builds an expandable list cell in code for a light sensor channel and a presence detector
 * channel. The header row shows an icon, a name and a description. The second row is visible only
 * while IsExpanded is true and holds one grid per channel, bound to InputDeviceChannels[0] and
 * [1]. Static helpers place views in grid cells and create the repeated icon, label and target
 * group controls.
 */
namespace Syrovio.Bt.Core.Views.InputDeviceList
{
    using global::Syrovio.Bt.Core.Converters;
    using global::Syrovio.Bt.Core.Views.Common.Controls;
    using global::Syrovio.Bt.Core.Views.Common.Controls.Cells;
    using Xamarin.Forms;

    public partial class InpDevConf_LsPdView : Views.Common.Controls.ExpandableViewCell
    {
        /// <summary>
        /// In the first channel, the enable switch and the action picker share column 2, row 0.
        /// VmBase.IsInpDevAdvancedConfigurationPdVisible shows exactly one of them, because the
        /// switch binds to it through the inverting converter.
        /// </summary>
        private void InitializeComponent()
        {
            var boolInvert = new BoolInvertConverter();
            var tgEnableToTextColor = new TargetGroupEnableToTextColorConverter();
            var tgEnableToBackColor = new TargetGroupEnableToBackColorConverter();
            var tgEnableToBorderColor = new TargetGroupEnableToBorderColorConverter();

            this.ExpandedHeight = 100;
            this.NormalHeight = 55;
            this.SetBinding(IsExpandedProperty, new Binding("IsExpanded"));

            var rootGrid = new Grid
            {
                Padding = new Thickness(5, 0, 5, 0),
                RowSpacing = 0,
                Resources = new ResourceDictionary
                {
                    { "BoolInvert", boolInvert },
                    { "TgEnableToTextColor", tgEnableToTextColor },
                    { "TgEnableToBackColor", tgEnableToBackColor },
                    { "TgEnableToBorderColor", tgEnableToBorderColor },
                },
            };
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            rootGrid.RowDefinitions.Add(new RowDefinition());

            AddToGrid(rootGrid, CreateIcon("Image"), 0, 0);

            var titleStack = new StackLayout { Padding = new Thickness(10, 5, 5, 0) };
            titleStack.SetBinding(VisualElement.BackgroundColorProperty, "BackcolorTitle");
            var nameLabel = new Label
            {
                TextColor = Styles.MainDarkTextColor,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            titleStack.Children.Add(nameLabel);
            var descriptionLabel = new Label
            {
                TextColor = Styles.SecondaryDarkTextColor,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            titleStack.Children.Add(descriptionLabel);
            AddToGrid(rootGrid, titleStack, 1, 0);

            var moreButton = new Button
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 0, 0, 0),
                Image = "more.png",
                IsVisible = false,
            };
            AddToGrid(rootGrid, moreButton, 2, 0);

            var expandedStack = new StackLayout { BackgroundColor = Styles.ExpandedCellBackground };
            expandedStack.SetBinding(VisualElement.IsVisibleProperty, "IsExpanded");

            // Light sensor channel
            var sensorGrid = new Grid { RowSpacing = 0, Padding = new Thickness(5) };
            sensorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            sensorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            sensorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            sensorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            sensorGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            sensorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            AddToGrid(sensorGrid, CreateIcon("InputDeviceChannels[0].Icon"), 0, 0, rowSpan: 2);
            AddToGrid(sensorGrid, CreateChannelNameLabel("InputDeviceChannels[0].Name"), 1, 0);

            var sensorSwitch = new Switch { HorizontalOptions = LayoutOptions.End };
            sensorSwitch.SetBinding(Switch.IsToggledProperty, "InputDeviceChannels[0].SensorEnabled");
            sensorSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("VmBase.IsInpDevAdvancedConfigurationPdVisible", converter: boolInvert));
            AddToGrid(sensorGrid, sensorSwitch, 2, 0);

            var actionPicker = new BindablePicker
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Styles.MainDarkTextColor,
            };
            actionPicker.SetBinding(VisualElement.IsVisibleProperty, "VmBase.IsInpDevAdvancedConfigurationPdVisible");
            actionPicker.SetBinding(BindablePicker.ItemsSourceProperty, "VmBase.LsPdActionsList");
            actionPicker.SetBinding(BindablePicker.SelectedItemProperty, "InputDeviceChannels[0].ActionType");
            AddToGrid(sensorGrid, actionPicker, 2, 0);

            AddToGrid(sensorGrid, CreateChannelDescriptionLabel("InputDeviceChannels[0].ChannelDescription"), 1, 1, columnSpan: 2);

            var targetLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = global::Syrovio.Bt.Core.Resources.AppResources.PbTarget,
                TextColor = Styles.SecondaryDarkTextColor,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };
            targetLabel.SetBinding(VisualElement.IsVisibleProperty, "VmBase.IsInpDevAdvancedConfigurationPdVisible");
            AddToGrid(sensorGrid, targetLabel, 0, 2, columnSpan: 2);

            var targetGroupStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            targetGroupStack.SetBinding(VisualElement.IsVisibleProperty, "VmBase.IsInpDevAdvancedConfigurationPdVisible");
            targetGroupStack.SetBinding(VisualElement.IsEnabledProperty, "InputDeviceChannels[0].SensorEnabled");

            var targetGroupGrid = new Grid();
            targetGroupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            targetGroupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            targetGroupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            targetGroupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            targetGroupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            AddToGrid(targetGroupGrid, CreateTargetGroupButton("1", 38, "IsTargetGroup01Enabled", tgEnableToTextColor, tgEnableToBackColor, tgEnableToBorderColor), 0, 0);
            AddToGrid(targetGroupGrid, CreateTargetGroupButton("2", 38, "IsTargetGroup02Enabled", tgEnableToTextColor, tgEnableToBackColor, tgEnableToBorderColor), 1, 0);
            AddToGrid(targetGroupGrid, CreateTargetGroupButton("3", 38, "IsTargetGroup03Enabled", tgEnableToTextColor, tgEnableToBackColor, tgEnableToBorderColor), 2, 0);
            AddToGrid(targetGroupGrid, CreateTargetGroupButton("4", 38, "IsTargetGroup04Enabled", tgEnableToTextColor, tgEnableToBackColor, tgEnableToBorderColor), 3, 0);
            AddToGrid(targetGroupGrid, CreateTargetGroupButton("All", 48, "IsTargetGroupAllEnabled", tgEnableToTextColor, tgEnableToBackColor, tgEnableToBorderColor), 4, 0);

            targetGroupStack.Children.Add(targetGroupGrid);
            AddToGrid(sensorGrid, targetGroupStack, 2, 2);
            expandedStack.Children.Add(sensorGrid);

            var separator = new BoxView
            {
                Margin = new Thickness(5),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Styles.LvTvLineSeparatorColor,
            };
            expandedStack.Children.Add(separator);

            // Presence detector channel
            var detectorGrid = new Grid { RowSpacing = 0, Padding = new Thickness(5) };
            detectorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            detectorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            detectorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            detectorGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            detectorGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });

            AddToGrid(detectorGrid, CreateIcon("InputDeviceChannels[1].Icon"), 0, 0, rowSpan: 2);
            AddToGrid(detectorGrid, CreateChannelNameLabel("InputDeviceChannels[1].Name"), 1, 0);

            var detectorSwitch = new Switch();
            detectorSwitch.SetBinding(Switch.IsToggledProperty, "InputDeviceChannels[1].SensorEnabled");
            AddToGrid(detectorGrid, detectorSwitch, 2, 0);

            AddToGrid(detectorGrid, CreateChannelDescriptionLabel("InputDeviceChannels[1].ChannelDescription"), 1, 1, columnSpan: 2);
            expandedStack.Children.Add(detectorGrid);

            AddToGrid(rootGrid, expandedStack, 0, 1, columnSpan: 3);

            this.View = rootGrid;
        }

        /// <summary>
        /// Sets column, row and both spans before adding the view, so callers that omit spans get a
        /// 1 by 1 cell. For example, the expanded stack goes at column 0, row 1 and spans all 3
        /// root columns.
        /// </summary>
        private static void AddToGrid(Grid grid, View view, int column, int row, int columnSpan = 1, int rowSpan = 1)
        {
            Grid.SetColumn(view, column);
            Grid.SetRow(view, row);
            Grid.SetColumnSpan(view, columnSpan);
            Grid.SetRowSpan(view, rowSpan);
            grid.Children.Add(view);
        }

        /// <summary>
        /// The ContentView wrapper is the element placed in the grid, so rowSpan applies to it and
        /// not to the 32 by 32 image.
        /// </summary>
        private static ContentView CreateIcon(string sourcePath)
        {
            var image = new Image
            {
                HeightRequest = 32,
                WidthRequest = 32,
                Aspect = Aspect.AspectFit,
            };
            image.SetBinding(Image.SourceProperty, sourcePath);
            return new ContentView { Content = image };
        }

        private static Label CreateChannelNameLabel(string textPath)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Styles.MainDarkTextColor,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };
            label.SetBinding(Label.TextProperty, textPath);
            return label;
        }

        private static Label CreateChannelDescriptionLabel(string textPath)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                TextColor = Styles.SecondaryDarkTextColor,
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };
            label.SetBinding(Label.TextProperty, textPath);
            return label;
        }

        private static RoundButton2 CreateTargetGroupButton(
            string text,
            int diameter,
            string enabledProperty,
            IValueConverter textColorConverter,
            IValueConverter backColorConverter,
            IValueConverter borderColorConverter)
        {
            // Each target group button binds its colours to a flag on channel 0. For example,
            // IsTargetGroup02Enabled yields InputDeviceChannels[0].IsTargetGroup02Enabled.
            var enabledPath = "InputDeviceChannels[0]." + enabledProperty;
            var button = new RoundButton2
            {
                VerticalOptions = LayoutOptions.End,
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                BorderWidth = 1,
                Diameter = diameter,
                Text = text,
                CommandParameter = text,
            };
            // All five buttons share one toggle command and are told apart by CommandParameter,
            // which equals their text, such as "1" or "All".
            button.SetBinding(Button.CommandProperty, "InputDeviceChannels[0].TargetGroupToggleCommand");
            button.SetBinding(Button.TextColorProperty, new Binding(enabledPath, converter: textColorConverter));
            button.SetBinding(VisualElement.BackgroundColorProperty, new Binding(enabledPath, converter: backColorConverter));
            button.SetBinding(Button.BorderColorProperty, new Binding(enabledPath, converter: borderColorConverter));
            return button;
        }
    }
}
