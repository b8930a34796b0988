/*
 * Wraps one peripheral as a list row: name and type are read straight from the peripheral, and the
 * row icon is converted from the peripheral type once, at construction. Select and click callbacks
 * are passed to the base list item.
 */
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.ViewModels.Common;
using System;
using Syrovio.Bt.Core.ControllerCommunication.Controller;

namespace Syrovio.Bt.Core.ViewModels
{
    public class PeripheralItemViewModel : ListItemViewModel
    {
        public PeripheralItemViewModel(Peripheral peripheral, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction)
            : base(selectItemAction, clickItemAction)
        {
            Peripheral = peripheral;
            ItemIconSource = (string)new PeripheralTypeToCommissioningImageValueConverter().Convert(Peripheral.Type, null, null, null);
        }

        public override string Name => Peripheral.Name;

        public Peripheral Peripheral { get; }

        public PeripheralType Type => Peripheral.Type;

        /// <summary>
        /// Identify is offered only for peripherals that are not inputs.
        /// </summary>
        public bool CanIdentify => !Peripheral.IsInput;
    }
}
