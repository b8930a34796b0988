/*
 * Picks a per-item view template for a device list and switches device identification on or off
 * when items are tapped. When the binding context changes, the page reads the view model's
 * advanced-list flag and installs the template selector once. The selector then chooses a template
 * for each item from its device type and the app configuration's features. Tap handling depends on
 * a flag that the selection event sets, and each handled tap clears it.
 */
using System;
using MvvmCross.Base;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.ViewModels;
using Syrovio.Bt.Core.Views.Common;
using Syrovio.Bt.Core.Views.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.InputDeviceList;

namespace Syrovio.Bt.Core.Views.InputDeviceList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InputDeviceListView : BaseView
    {
        /// <summary>
        /// Set by OnItemSelected and cleared at the end of each OnItemTapped call, so it marks a
        /// tap that also changed the selection.
        /// </summary>
        private bool _selected = false;

        public InputDeviceListView()
        {
            InitializeComponent();

            InDevListView.BindingContextChanged += OnBindingContextChanged;
            InDevListView.ItemSelected += OnItemSelected;
            InDevListView.ItemTapped += OnItemTapped;
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();

            // The cast throws if the context is not an IMvxDataConsumer; a missing view model
            // turns the advanced flag off through the ?? fallback.
            var viewModel = ((IMvxDataConsumer)BindingContext).DataContext as InputDeviceListViewModel;
            bool advancedViewEnabled = viewModel?.IsInpDevAdvancedListViewSupported ?? false;

            // The selector is built only on the first context change, so later changes keep the
            // advanced flag captured then.
            if (InDevListView.ItemTemplate is null)
            {
                InDevListView.ItemTemplate = new InputDeviceTemplateSelector(advancedViewEnabled)
                {
                    TemplateDefault = new DataTemplate(() => new InpDevConf_DefaultView()),
                    TemplateIpb = new DataTemplate(() => new InpDevConf_PbcView()),
                    TemplatePbc = new DataTemplate(() => new InpDevConf_PbcView()),
                    TemplateLs = new DataTemplate(() => new InpDevConf_LsView()),
                    TemplatePd = new DataTemplate(() => new InpDevConf_PdView()),
                    TemplateLsPd = new DataTemplate(() => new InpDevConf_LsPdView()),
                };
            }
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // to filter out multiple calls of OnItemTapped
            _selected = true;
        }

        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!(sender is null))
            {
                // e.g. there is dogpawz problem on Android - clicking on Options item triggers this event which causes identificationmode to be on
                // not so drastic on iOS 
                var viewModel = ((IMvxDataConsumer)BindingContext).DataContext as InputDeviceListViewModel;

                InputDeviceListItemViewModel item = null;

                // Android takes the item from the list's current selection and iOS from the event;
                // on any other platform the item stays null, so the selected branch does nothing
                // and the final branch clears the selection.
                if (Device.RuntimePlatform == Device.Android)
                {
                    item = (sender as ListView)?.SelectedItem as InputDeviceListItemViewModel;
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    item = e.Item as InputDeviceListItemViewModel;
                }

                if (_selected)
                {
                    // dogpawz or external single prime mode
                    if ((viewModel != null) && (item != null))
                    {
                        // Worked example: an item already in identification mode gives false, so
                        // the tap turns identification off.
                        bool identifyOnOff = !item.IsInIdentificationMode;
                        await viewModel.SendIdentify(item, identifyOnOff);
                    }
                }
                else if ((item != null) && item.IsSelected && item.IsInIdentificationMode)
                {
                    // turn off identification mode for a single
                    if ((viewModel != null) && (item != null))
                    {
                        // This branch runs only when the tap did not change the selection and the
                        // item is already selected and identifying, so it only switches
                        // identification off.
                        await viewModel.SendIdentify(item, false);
                    }
                }
                else
                {
                    ((ListView)sender).SelectedItem = null;
                }

                // Clearing the flag means the next tap that changes no selection falls through to
                // the other branches.
                _selected = false;
            }
        }
    }

    #region InputDeviceTemplateSelector

    public class InputDeviceTemplateSelector : Xamarin.Forms.DataTemplateSelector
    {
        bool _advancedViewMode;

        public DataTemplate TemplateDefault { get; set; }
        public DataTemplate TemplateIpb { get; set; }
        public DataTemplate TemplatePbc { get; set; }
        public DataTemplate TemplateLs { get; set; }
        public DataTemplate TemplatePd { get; set;}
        public DataTemplate TemplateLsPd { get; set; }

        /// <summary>
        /// The service is looked up again on every access, including each template choice.
        /// </summary>
        private static IAppConfigurationService AppConfigurationService => ServiceUtils.GetService<IAppConfigurationService>();

        public InputDeviceTemplateSelector(bool advancedViewMode = false)
        {
            _advancedViewMode = advancedViewMode;
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Read for every item, although only the MultiLsPd case uses it.
            bool featureEnabled = AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.InputDevicesListAdvanced);
            // The cast throws if a list item is not an InputDeviceListItemViewModel.
            switch(((InputDeviceListItemViewModel)item).FuncMultiType)
            {
                case InputDeviceType.MultiPushButton:
                    return TemplatePbc;
                case InputDeviceType.MultiIntegrated:
                    // Integrated devices get the push-button template only when the integrated
                    // advanced configuration feature is on, otherwise the default one.
                    if (AppConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.IntegratedInputDeviceAdvancedConfiguration))
                    {
                        return TemplatePbc;
                    }
                    return TemplateDefault;
                case InputDeviceType.MultiLsPd:
                    // For example, a MultiLsPd item with the advanced list feature off gets the
                    // default template.
                    return featureEnabled ? TemplateLsPd : TemplateDefault;
                case InputDeviceType.Unknown:
                default:
                    return TemplateDefault;
            }
        }
    }
    #endregion
}
