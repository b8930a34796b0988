/*
 * Wraps one controller peripheral as a list row whose name and type read straight from the
 * peripheral, and which offers identify only for peripherals that are not inputs.
 */
using Syrovio.Xamarin.Core.Converters;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ViewModels.Common;
using System;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class PeripheralItemViewModel : ListItemViewModel
    {
        public PeripheralItemViewModel(Peripheral peripheral, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction)
            : base(selectItemAction, clickItemAction)
        {
            Peripheral = peripheral;
            // The converter is called directly, not through a binding, so the icon is chosen once
            // from the peripheral type when the row is built.
            ItemIconSource = (string)new PeripheralTypeToCommissioningImageValueConverter().Convert(Peripheral.Type, null, null, null);
        }

        public override string Name => Peripheral.Name;

        public Peripheral Peripheral { get; }

        public PeripheralType Type => Peripheral.Type;

        public bool CanIdentify => !Peripheral.IsInput;
    }
}
