/*
 * Lists the peripherals of the ZigBee controller passed in the Parameter and lets the user open or
 * remove one. LoadAllFromDataStoreAsync builds one row per peripheral on a worker thread. Each row
 * is wired to the base selection callback and to ClickItemAction, which opens PeripheralViewModel
 * for that peripheral. Removal sends a remove-node request built from the controller's ZIndex and
 * the peripheral's GIndex and reports failure in a dialog.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.Controllers;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ControllerCommunication.Controller;

namespace Syrovio.Bt.Core.ViewModels
{
    public class PeripheralsViewModel : ListBaseViewModel<PeripheralItemViewModel>
    {
        private readonly IParameterFactory _parameterFactory;

        public PeripheralsViewModel(IUserDialogs userDialogs, IParameterFactory parameterFactory) : base(userDialogs)
        {
            _parameterFactory = parameterFactory;
        }

        /// <summary>
        /// No name sort key is supplied; the date key below is the time of the call, not a value
        /// taken from the peripheral.
        /// </summary>
        protected override Func<PeripheralItemViewModel, string> ItemSortNameSelector => null;

        protected override Func<PeripheralItemViewModel, DateTime> ItemSortDateSelector => ItemSortDateSelectorFunc;

        private DateTime ItemSortDateSelectorFunc(PeripheralItemViewModel peripheralViewModel)
        {
            return DateTime.Now;
        }

        protected override string NoItemsAvailableTxt => AppResources.NoPeriferalsAvailable;

        protected override string NoItemsAvailableForThisFilterTxt => string.Empty;

        protected override void ClickItemAction(ListItemViewModel selItemViewModel)
        {
            var newItemPeripheralViewModel = selItemViewModel as PeripheralItemViewModel;

            PeripheralViewModel.Parameter parameter = new PeripheralViewModel.Parameter(false);
            // A row that is not a PeripheralItemViewModel still opens the detail screen, with
            // Peripheral left null.
            if (newItemPeripheralViewModel != null)
            {
                parameter.Peripheral = newItemPeripheralViewModel.Peripheral;
            }

            ShowViewModel<PeripheralViewModel>(parameter);
        }

        protected override Task<List<PeripheralItemViewModel>> LoadAllFromDataStoreAsync()
        {
            return Task.Run(() =>
            {
                // Without a Parameter the list is empty rather than failing; rows are rebuilt from
                // the controller's current Peripherals on each load.
                if (ClassParameter is Parameter parameter)
                {
                    return parameter.ZigBeeController.Peripherals.Select(peripheral => new PeripheralItemViewModel(peripheral, SelectItemAction, ClickItemAction)).ToList();
                }
                else
                {
                    return new List<PeripheralItemViewModel>();
                }
            });
        }

        /// <summary>
        /// Nothing happens when ClassParameter is not a Parameter.
        /// </summary>
        protected override async Task RemoveItemFromDataStoreAsync(PeripheralItemViewModel item)
        {
            if (ClassParameter is Parameter parameter)
            {
                var removeNodeCommand = _parameterFactory.CreateRemoveNodeParameter(parameter.ZigBeeController.ZIndex, item.Peripheral.GIndex);

                // Any exception from the request is discarded, and IsBusy is reset in finally
                // either way.
                try
                {
                    IsBusy = true;
                    await removeNodeCommand.GetAsync(false);
                }
                catch (Exception) { }
                finally
                {
                    IsBusy = false;
                }

                // Success is judged only from the command's Result; any value other than Ok shows
                // the error dialog.
                if (removeNodeCommand.Result != ControllerCommunication.BleParameters.Network.RemoveNodeResult.Ok)
                {
                    await _userDialogs.ShowErrorDialogAsync(AppResources.WasNotAbleToRemovePeripheral);
                }
            }
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public ZigBeeController ZigBeeController { get; set; }
        }
    }
}
