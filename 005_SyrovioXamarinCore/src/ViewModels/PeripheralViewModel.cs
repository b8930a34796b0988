/*
 * Shows the details of one peripheral handed over through the navigation parameter. Start reads
 * the base ClassParameter as a Parameter, and every read-only property then reads straight from
 * its Peripheral, so none of them can be read before Start runs. A help toggle and a lazily
 * created identify command are exposed for the page.
 */
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Commands;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ViewModels.Common;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class PeripheralViewModel : ConnectionBaseViewModel
    {
        private readonly IUserDialogs           _userDialogs;

        private Parameter _parameters;

        private ICommand _identifyPeripheralCommand;

        public PeripheralViewModel(IUserDialogs userDialogs)
        {
            _userDialogs = userDialogs;
            Title = Resources.AppResources.Peripherals;
        }

        private void ShowHelp()
        {
            // Each call flips the flag, so the help text alternates between shown and hidden.
            IsVisibleHelpDescription = !IsVisibleHelpDescription;
        }

        public bool IsVisibleHelpDescription { get; set; }

        public Parameter Parameters
        {
            // The getter is protected, so outside code can set the parameter but only this class
            // and subclasses can read it.
            protected get => _parameters;
            set => _parameters = value;
        }

        public override void Start()
        {
            base.Start();

            // The as-cast yields null when the navigation parameter is missing or of another type,
            // and the properties below then throw NullReferenceException on first read.
            Parameters = ClassParameter as Parameter;
        }

        public uint NodeId => Parameters.Peripheral.NodeId;

        public int GIndex => Parameters.Peripheral.GIndex;

        public int ZIndex => Parameters.Peripheral.ZIndex;

        public bool IsInput => Parameters.Peripheral.IsInput;

        public bool IsSleepy => Parameters.Peripheral.IsSleepy;

        public bool IsWired => Parameters.Peripheral.IsWired;
         
        public string MacAddress => Parameters.Peripheral.MacAddress.ToString();

        public string Name => Parameters.Peripheral.Name;

        public string ModelId => Parameters.Peripheral.ModelId.ToString();

        public PeripheralConnectionType PeripheralConnectionType => Parameters.Peripheral.PeripheralConnectionType;

        public bool CanIdentify => !Parameters.Peripheral.IsInput;

        /// <summary>
        /// The command is built on first access and cached in the field, so every reader gets the
        /// same instance.
        /// </summary>
        public ICommand IdentifyPeripheralCommand => _identifyPeripheralCommand ?? (_identifyPeripheralCommand = new Command(async () => await IdentifyPeripheralAsync()));

        private async Task IdentifyPeripheralAsync()
        {
        }

        public class Parameter : BaseViewModelParameter
        {
            public Peripheral Peripheral { get; set; }

            public Parameter(bool isModal) : base(isModal)
            {
            }
        }
    }
}
