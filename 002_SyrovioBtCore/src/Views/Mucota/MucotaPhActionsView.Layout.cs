/*
 * Builds the actions view's controls in code: four collapsible groups (firmware update and reset,
 * passwords, profile configuration, DALI interface) stacked inside a scroll view. Every binding
 * path starts at PhActionsVm, so the view's binding context must expose that object. Each group's
 * visibility and its modified star come from view-model flags. Each switch is disabled while its
 * lock flag is true, through the one shared invert converter.
 */
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Mucota;
using Syrovio.Bt.Core.Views.Common.Controls;
using Syrovio.Bt.Core.Views.Common.Controls.Cells;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Mucota
{
    public partial class MucotaPhActionsView : ContentView
    {
        /// <summary>
        /// The password entry and profile button cells bind IsVisible to the same flag as the
        /// switch above them, so they appear only while that switch is on.
        /// </summary>
        private void InitializeComponent()
        {
            var boolInvertConverter = new BoolInvertConverter();
            var resources = new ResourceDictionary();
            resources.Add("BoolInvertConverter", boolInvertConverter);
            Resources = resources;

            // Firmware update and reset
            var fwUpdateResetCells = CreateCellStack();
            fwUpdateResetCells.Children.Add(CreateSwitchCell(
                AppResources.MucotaActsFwUpgrade,
                AppResources.MucotaActsFwUpgradeDesc,
                "PhActionsVm.FwUpgradeEnabled",
                "PhActionsVm.UpgradeSettingLocked",
                boolInvertConverter));
            fwUpdateResetCells.Children.Add(CreateSwitchCell(
                AppResources.MucotaActsResetFactoryNew,
                AppResources.MucotaActsResetFactoryNewDesc,
                "PhActionsVm.ResetToFactoryNew",
                "PhActionsVm.UpgradeSettingLocked",
                boolInvertConverter));
            fwUpdateResetCells.Children.Add(CreateSwitchCell(
                AppResources.MucotaActsSynchronizeRtc,
                AppResources.MucotaActsSynchronizeRtcDesc,
                "PhActionsVm.SynchronizeRTC",
                "PhActionsVm.UpgradeSettingLocked",
                boolInvertConverter));
            var fwUpdateResetGroup = CreateGroup(
                AppResources.MucotaActsGroupFwUpdateReset,
                "PhActionsVm.IsGroupFwUpdateResetVisible",
                "PhActionsVm.IsGroupFwUpdateResetModified",
                fwUpdateResetCells);

            // Passwords
            var passwordCells = CreateCellStack();
            passwordCells.Children.Add(CreateSwitchCell(
                AppResources.MucotaActsAdminPwdEnable,
                AppResources.MucotaActsAdminPwdEnableDesc,
                "PhActionsVm.AdminPwdEnabled",
                "PhActionsVm.AdminPwdLocked",
                boolInvertConverter));

            var adminPwdEntry = new Entry { WidthRequest = 150d, IsVisible = true };
            adminPwdEntry.SetBinding(Entry.TextProperty, "PhActionsVm.AdminPwd");
            var adminPwdCell = CreateCell(AppResources.MucotaActsAdminPwd, AppResources.MucotaActsAdminPwdDesc, adminPwdEntry);
            adminPwdCell.SetBinding(VisualElement.IsVisibleProperty, "PhActionsVm.AdminPwdEnabled");
            passwordCells.Children.Add(adminPwdCell);

            passwordCells.Children.Add(CreateSwitchCell(
                AppResources.MucotaActsUserPwdEnable,
                AppResources.MucotaActsUserPwdEnableDesc,
                "PhActionsVm.UserPwdEnabled",
                "PhActionsVm.UserPwdLocked",
                boolInvertConverter));

            var userPwdEntry = new Entry { WidthRequest = 150d, IsVisible = true };
            userPwdEntry.SetBinding(Entry.TextProperty, "PhActionsVm.UserPwd");
            var userPwdCell = CreateCell(AppResources.MucotaActsUserPwd, AppResources.MucotaActsUserPwdDescription, userPwdEntry);
            userPwdCell.SetBinding(VisualElement.IsVisibleProperty, "PhActionsVm.UserPwdEnabled");
            passwordCells.Children.Add(userPwdCell);

            var passwordGroup = CreateGroup(
                AppResources.MucotaActsGroupPassword,
                "PhActionsVm.IsGroupPasswordVisible",
                "PhActionsVm.IsGroupPasswordModified",
                passwordCells);

            // Profile configuration
            var profileCells = CreateCellStack();
            profileCells.Children.Add(CreateSwitchCell(
                AppResources.MucotaActsEnableProfile,
                AppResources.MucotaActsEnableProfileDesc,
                "PhActionsVm.EnableProfileUpload",
                "PhActionsVm.ConfigurationSettingLocked",
                boolInvertConverter));

            var selectProfileButton = new Button
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            selectProfileButton.SetBinding(Button.TextProperty, "PhActionsVm.SelectedProfileName");
            selectProfileButton.SetBinding(Button.CommandProperty, "PhActionsVm.SelectConfigurationCommand");
            var selectProfileCell = CreateCell(AppResources.MucotaActsSetProfileSelect, AppResources.MucotaActsSetProfileSelectDescription, selectProfileButton);
            selectProfileCell.SetBinding(VisualElement.IsVisibleProperty, "PhActionsVm.EnableProfileUpload");
            profileCells.Children.Add(selectProfileCell);

            var enableLrCell = CreateSwitchCell(
                AppResources.MucotaActEnableLr,
                AppResources.MucotaActEnableLrDesc,
                "PhActionsVm.EnableLr",
                "PhActionsVm.ConfigurationSettingLocked",
                boolInvertConverter);
            enableLrCell.IsVisible = false;
            profileCells.Children.Add(enableLrCell);

            var profileGroup = CreateGroup(
                AppResources.MucotaActsGroupProfileConfiguration,
                "PhActionsVm.IsGroupProfileConfigurationVisible",
                "PhActionsVm.IsGroupProfileConfigurationModified",
                profileCells);

            // DALI interface
            var daliCells = CreateCellStack();
            daliCells.Children.Add(CreateSwitchCell(
                AppResources.MucotaActUseGroupAddressOfDrivers,
                AppResources.MucotaActUseGroupAddressOfDriversDesc,
                "PhActionsVm.UseGroupAddressOfDrivers",
                "PhActionsVm.UseGroupAddressOfDriversLocked",
                boolInvertConverter));
            daliCells.Children.Add(CreateSwitchCell(
                AppResources.MucotaActUseColorTempInfoOfDrivers,
                AppResources.MucotaActUseColorTempInfoOfDriversDesc,
                "PhActionsVm.UseColorTempInfoOfDrivers",
                "PhActionsVm.UseColorTempInfoOfDriversLocked",
                boolInvertConverter));
            var daliGroup = CreateGroup(
                AppResources.MucotaActsGroupDaliInterface,
                "PhActionsVm.IsGroupDaliInterfaceVisible",
                "PhActionsVm.IsGroupDaliInterfaceModified",
                daliCells);

            var groups = new StackLayout();
            groups.Children.Add(fwUpdateResetGroup);
            groups.Children.Add(passwordGroup);
            groups.Children.Add(profileGroup);
            groups.Children.Add(daliGroup);

            var scrollView = new ScrollView { Content = groups };

            var root = new StackLayout();
            root.Children.Add(scrollView);

            Content = root;
        }

        private static StackLayout CreateCellStack()
        {
            // Zero padding with 5 units between cells.
            return new StackLayout { Padding = new Thickness(0d), Spacing = 5d };
        }

        /// <summary>
        /// Returns a collapsed, expandable group whose header star shows only while modifiedPath is
        /// true; the whole group hides while visiblePath is false.
        /// </summary>
        private static GroupContentView CreateGroup(string text, string visiblePath, string modifiedPath, StackLayout cells)
        {
            var star = new Star();
            star.SetBinding(VisualElement.IsVisibleProperty, modifiedPath);

            var group = new GroupContentView
            {
                IsExpandable = true,
                IsExpanded = false
            };
            // The title is a fixed value, not a binding.
            group.SetValue(GroupContentView.TextProperty, text);
            group.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
            group.HeaderControlView = star;
            group.CellContentView = cells;
            return group;
        }

        /// <summary>
        /// Wraps the control in a horizontal stack as the cell's parameter view; IsModified starts
        /// false and is not bound here.
        /// </summary>
        private static GroupContentCellView CreateCell(string name, string description, View parameter)
        {
            var cell = new GroupContentCellView();
            cell.SetValue(GroupContentCellView.NameProperty, name);
            cell.SetValue(GroupContentCellView.DescriptionProperty, description);
            cell.SetValue(GroupContentCellView.IsModifiedProperty, false);

            var parameterLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            parameterLayout.Children.Add(parameter);
            cell.ParameterView = parameterLayout;
            return cell;
        }

        private static GroupContentCellView CreateSwitchCell(string name, string description, string toggledPath, string lockedPath, IValueConverter invertConverter)
        {
            var toggle = new Switch
            {
                IsVisible = true,
                HorizontalOptions = LayoutOptions.End
            };
            toggle.SetBinding(Switch.IsToggledProperty, toggledPath);
            // A locked value of true becomes IsEnabled false, so a locked setting shows its state
            // but cannot be flipped.
            toggle.SetBinding(VisualElement.IsEnabledProperty, lockedPath, converter: invertConverter);
            return CreateCell(name, description, toggle);
        }
    }
}
