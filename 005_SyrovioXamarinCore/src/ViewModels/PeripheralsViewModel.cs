/*
 * Lists the peripherals of the ZigBee controller passed in as the navigation parameter, and lets
 * the user open or remove one. Loading turns each peripheral into a PeripheralItemViewModel wired
 * to this view model's select and click actions. A click wraps the chosen peripheral in a
 * PeripheralViewModel.Parameter and navigates to that page. Removal sends a remove-node command
 * that the injected factory builds from the controller's ZIndex and the peripheral's GIndex. The
 * view is marked busy while the command runs, and any result other than AllOk is reported.
 */
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class PeripheralsViewModel : ListBaseViewModel<PeripheralItemViewModel>
    {
        private readonly IParameterFactory            _parameterFactory;

        public PeripheralsViewModel(IUserDialogs userDialogs, IParameterFactory parameterFactory)
            : base(userDialogs)
        {
            _parameterFactory = parameterFactory;
        }

        protected override Func<PeripheralItemViewModel, string> ItemSortNameSelector { get; }

        protected override Func<PeripheralItemViewModel, DateTime> ItemSortDateSelector => ItemSortDateSelectorFunc;

        private DateTime ItemSortDateSelectorFunc(PeripheralItemViewModel peripheralViewModel)
        {
            return DateTime.Now;
        }

        protected override string NoItemsAvailableTxt => AppResources.NoPeriferalsAvailable;

        /// <summary>
        /// No separate message is given when a filter hides every peripheral.
        /// </summary>
        protected override string NoItemsAvailableForThisFilterTxt => string.Empty;

        protected override void ClickItemAction(ListItemViewModel selItemViewModel)
        {
            PeripheralItemViewModel peripheralItemViewModel = selItemViewModel as PeripheralItemViewModel;

            var peripheralViewModelParameter = new PeripheralViewModel.Parameter(false);
            // If the item is not a PeripheralItemViewModel, navigation still happens, but the
            // parameter's Peripheral stays null.
            if (peripheralItemViewModel != null)
            {
                peripheralViewModelParameter.Peripheral = peripheralItemViewModel.Peripheral;
            }
            ShowViewModel<PeripheralViewModel>(peripheralViewModelParameter);
        }

        protected override System.Threading.Tasks.Task<List<PeripheralItemViewModel>> LoadAllFromDataStoreAsync()
        {
            // The list is built on a thread-pool thread through Task.Run, so the item
            // constructors, including the icon conversion, run off the calling thread.
            return System.Threading.Tasks.Task.Run(() =>
            {
                Parameter parameter = ClassParameter as Parameter;
                // Without a Parameter of this type there is no controller to read, so an empty
                // list is returned instead.
                if (parameter != null)
                {
                    return parameter.ZigBeeController.Peripherals
                        .Select(peripheral => new PeripheralItemViewModel(peripheral, SelectItemAction, ClickItemAction))
                        .ToList();
                }
                else
                {
                    return new List<PeripheralItemViewModel>();
                }
            });
        }

        protected override async System.Threading.Tasks.Task RemoveItemFromDataStoreAsync(PeripheralItemViewModel item)
        {
            Parameter parameter = ClassParameter as Parameter;
            if (parameter != null)
            {
                RemoveNode removeNodeCommand = _parameterFactory.CreateRemoveNodeParameter(parameter.ZigBeeController.ZIndex, item.Peripheral.GIndex);
                try
                {
                    // IsBusy is set inside try and cleared in finally, so the busy state is reset
                    // even when the call throws.
                    IsBusy = true;
                    await removeNodeCommand.GetAsync(false);
                }
                catch (Exception)
                {

                }
                finally
                {
                    IsBusy = false;
                }
                // Exceptions from the call are caught above, so success is judged only by Result.
                // Anything other than AllOk shows the error dialog, with 3000 passed as its second
                // argument.
                if (removeNodeCommand.Result != RemoveNodeResult.AllOk)
                {
                    await _userDialogs.ShowErrorDialogAsync(AppResources.WasNotAbleToRemovePeripheral, 3000);
                }
            }
        }

        /// <summary>
        /// Carries the controller whose Peripherals are listed and whose ZIndex addresses removals.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public ZigBeeController ZigBeeController { get; set; }

            public Parameter(bool isModal) : base(isModal)
            {

            }
        }
    }
}
