/*
 * Runs a popup for entering a tuning value within optional limits. Start reads the initial value,
 * the minimum, the maximum and a callback from a SetTuningFactorPopupParameter. Each Value change
 * enables or disables the confirm button against the limits. Confirm passes Value to the callback
 * and then closes the popup. Start must run before confirm, because the callback is set only
 * there.
 */
using MvvmCross.Commands;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Syrovio.T4TField.Resources;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Syrovio.TFTBackend.Connector.Contracts;
using Rg.Plugins.Popup.Services;

namespace Syrovio.T4TField.ViewModels
{
    public class TuningFactorPopupViewModel : BaseViewModel
    {
        private readonly ITuningFactorFeature _tuningFactorFeature;
        private readonly IOperatingCurrentData _operatingCurrentFeature;
        private Action<int> _setValue;

        private int _value;

        public ICommand ConfirmValueCommand { get; set; }
        public ICommand CloseValueCommand { get; set; }
        public Layout ValueContainer { get; set; }
        /// <summary>
        /// Limits are inclusive, and a null limit leaves that side open. With limits 50 and 100,
        /// the values 50 and 100 enable the button, while 49 and 101 disable it. Value itself
        /// raises no change notification.
        /// </summary>
        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                if (MinValue.HasValue && _value < MinValue)
                {
                    IsButtonEnabled = false;
                }
                else if (MaxValue.HasValue && _value > MaxValue)
                {
                    IsButtonEnabled = false;
                }
                else
                    IsButtonEnabled = true;
            }
        }
        public int? MinValue { get; set; }
        public int? MaxValue { get; set; }

        private bool isButtonEnabled;
        public TuningFactorPopupViewModel(ITuningFactorFeature tuningFactorFeature, IOperatingCurrentData operatingCurrentFeature)
        {
            _tuningFactorFeature = tuningFactorFeature;
            _operatingCurrentFeature = operatingCurrentFeature;

            ConfirmValueCommand = new MvxCommand(OnConfirmValueCommand);
            CloseValueCommand = new MvxCommand(OnCancelValueCommand);
        }

        private void OnCancelValueCommand()
        {
            PopupNavigation.Instance.PopAsync(true);
        }

        private void OnConfirmValueCommand()
        {
            // Calls the callback taken from the parameter, then closes the popup with animation.
            _setValue(Value);
            PopupNavigation.Instance.PopAsync(true);
        }

        private void SetOutputValue()
        {
            (ClassParameter as TuningFactorViewModel.SetTuningFactorPopupParameter).Value = Value;
        }

        public override void Start()
        {
            base.Start();

            MinValue = (int?)(ClassParameter as TuningFactorViewModel.SetTuningFactorPopupParameter)?.MinValue;
            MaxValue = (int?)(ClassParameter as TuningFactorViewModel.SetTuningFactorPopupParameter)?.MaxValue;
            // The cast to int throws InvalidOperationException when ClassParameter is missing or
            // of another type, because the null-conditional then yields a null int?. Set after the
            // limits, so that it is checked against them.
            Value = (int)(ClassParameter as TuningFactorViewModel.SetTuningFactorPopupParameter)?.Value;
            _setValue = (ClassParameter as TuningFactorViewModel.SetTuningFactorPopupParameter)?.SetValue;
        }

        public bool IsButtonEnabled
        {
            get { return isButtonEnabled; }
            set
            {
                isButtonEnabled = value;
                RaisePropertyChanged(nameof(IsButtonEnabled));
            }
        }
    }
}
