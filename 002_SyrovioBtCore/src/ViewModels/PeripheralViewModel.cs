/*
 * Shows the details of one peripheral. Start takes the Parameter passed as ClassParameter, and
 * each exposed property reads directly from its Peripheral on every access, with nothing cached.
 * Reading these properties before Start, with a parameter of another type, or with no peripheral
 * set fails with a null reference.
 */
using Xamarin.Forms;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Bt.Core.ControllerCommunication.Controllers;
using Syrovio.Bt.Core.ControllerCommunication.Controller;

namespace Syrovio.Bt.Core.ViewModels
{
    public class PeripheralViewModel : ConnectionBaseViewModel
    {
        private Parameter _parameters;

        public PeripheralViewModel()
        {
            Title = AppResources.Peripherals;
        }

        /// <summary>
        /// Flips the flag that controls whether the help description is visible.
        /// </summary>
        void ShowHelp() { IsVisibleHelpDescription = !IsVisibleHelpDescription; }

        public bool IsVisibleHelpDescription { get; set; }

        public Parameter Parameters
        {
            protected get => _parameters;
            set { _parameters = value; }
        }

        public override void Start()
        {
            base.Start();
            // The as-cast yields null for a parameter of another type instead of throwing.
            Parameters = ClassParameter as Parameter;
        }

        public uint NodeId => Parameters.Peripheral.NodeId;

        public int GIndex => Parameters.Peripheral.GIndex;

        public int ZIndex => Parameters.Peripheral.ZIndex;

        public bool IsInput => Parameters.Peripheral.IsInput;

        public bool IsSleepy => Parameters.Peripheral.IsSleepy;

        public bool IsWired => Parameters.Peripheral.IsWired;

        /// <summary>
        /// MacAddress and ModelId are shown using their own ToString formatting.
        /// </summary>
        public string MacAddress => Parameters.Peripheral.MacAddress.ToString();

        public string Name => Parameters.Peripheral.Name;

        public string ModelId => Parameters.Peripheral.ModelId.ToString();

        public PeripheralConnectionType PeripheralConnectionType => Parameters.Peripheral.PeripheralConnectionType;

        /// <summary>
        /// Same rule as the list row: input peripherals cannot be identified.
        /// </summary>
        public bool CanIdentify => !Parameters.Peripheral.IsInput;

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public Peripheral Peripheral { get; set; }
        }
    }
}
