/*
 * Backs a popup for editing one integer. ApplyPageParameters copies the starting value, optional
 * bounds and a result callback from the caller's parameter object. Each change to CurrentValue
 * re-checks the bounds to set IsButtonEnabled. The confirm command passes CurrentValue to that
 * callback and then closes the popup, while cancel closes it without reporting anything.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Maui.Views;
using Syrovio.T4TField.Maui.Controls.SliderWheel;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using System.Diagnostics.CodeAnalysis;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures
{
    public partial class TuningFactorPopupViewModel : BaseViewModel, IPageNavigation
    {
        private readonly ITuningFactorFeature _tuningFactorFeature;
        private readonly IOperatingCurrentFeature _operatingCurrentFeature;
        private Action<int> _setValue;

        [ObservableProperty] private int currentValue;
        [ObservableProperty] public int? minValue;
        [ObservableProperty] public int? maxValue;
        private bool isButtonEnabled;

        public TuningFactorViewModel.SetTuningFactorPopupParameter ClassParameter { get; set; }
        public Layout ValueContainer { get; set; }

        public void ApplyPageParameters(object parameter)
        {
            ClassParameter = parameter as TuningFactorViewModel.SetTuningFactorPopupParameter;
            CurrentValue = (int)ClassParameter?.Value;
            MinValue = ClassParameter?.MinValue is { } min ? (int)min : null;
            MaxValue = ClassParameter?.MaxValue is { } max ? (int)max : null;
            // CurrentValue is assigned before the bounds, so its generated change hook saw the old
            // bounds, or did not fire at all if the value was unchanged; calling it again checks
            // the value against the new bounds.
            OnCurrentValueChanging(CurrentValue);
            _setValue = ClassParameter?.SetValue;
        }

        public TuningFactorPopupViewModel(
            ITuningFactorFeature tuningFactorFeature,
            IOperatingCurrentFeature operatingCurrentFeature)
        {
            _tuningFactorFeature = tuningFactorFeature;
            _operatingCurrentFeature = operatingCurrentFeature;
        }

        [RelayCommand]
        public void OnCancel(Popup popup) => popup.Close();

        [RelayCommand]
        private void OnConfirm(Popup popup)
        {
            // Hands the chosen value back through the callback stored by ApplyPageParameters,
            // which must have run first.
            _setValue(CurrentValue);
            popup.Close();
        }

        private void SetOutputValue()
        {
            ClassParameter.Value = CurrentValue;
        }

        public override void Start()
        {
            base.Start();
        }

        public bool IsButtonEnabled
        {
            get => isButtonEnabled;
            set
            {
                isButtonEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Runs before the field is updated, so it checks the incoming value, and a null bound is
        /// skipped. With bounds 10 and 200, a value of 5 or 250 disables the button and 150 enables
        /// it.
        /// </summary>
        partial void OnCurrentValueChanging(int value)
        {
            if (MinValue != null && value < MinValue)
            {
                IsButtonEnabled = false;
            }
            else if (MaxValue != null && value > MaxValue)
            {
                IsButtonEnabled = false;
            }
            else
            {
                IsButtonEnabled = true;
            }
        }
    }
}
