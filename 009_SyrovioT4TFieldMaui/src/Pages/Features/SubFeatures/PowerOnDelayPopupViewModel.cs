using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using System.Collections.Generic;
using System;
using Acr.UserDialogs;
using Syrovio.T4TField.Maui.Contracts;
using LocalizationResourceManager.Maui;
using CommunityToolkit.Maui.Views;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures
{
    public partial class PowerOnDelayPopupViewModel(IPowerOnDelayFeature powerOnDelayFeature) : BaseViewModel, IPageNavigation
    {
        private readonly IPowerOnDelayFeature _powerOnDelayFeature = powerOnDelayFeature;

        #region Observable Properties

        /// <summary>
        /// Parameter Enum to define the parameter type selected
        /// </summary>       
        [ObservableProperty]
        public PowerOnDelayViewModel.ParameteryType parameteryType;

        /// <summary>
        /// Current Value of the parameter, selected from UI
        /// </summary>
        [ObservableProperty]
        public int currentValue;

        /// <summary>
        /// Max Value of the parameter
        /// </summary>
        [ObservableProperty]
        public int maxValue;

        /// <summary>
        /// Min Value of the parameter
        /// </summary>
        [ObservableProperty]
        public int minValue;

        #endregion Observable Properties

        /// <summary>
        /// Set the Popup parameter (current, min and max Values)
        /// </summary>
        public PowerOnDelayViewModel.SetPowerOnDelayParameter ClassParameter { get; set; }

        /// <summary>
        /// Apply the Page parameter to the current viewmodel; called by parent view model
        /// </summary>
        /// <param name="parameter"></param>
        public void ApplyPageParameters(object parameter)
        {
            ClassParameter = parameter as PowerOnDelayViewModel.SetPowerOnDelayParameter;
            ParameteryType = ClassParameter?.ParameteryType ?? PowerOnDelayViewModel.ParameteryType.DimLevel;
            if (ParameteryType == PowerOnDelayViewModel.ParameteryType.DimLevel)
            {
                CurrentValue = ClassParameter?.DimLevelValue ?? 10;
                MaxValue = ClassParameter?.MaxValue ?? 100;
                MinValue = ClassParameter?.MinValue ?? 0;
            }
            else if (ParameteryType == PowerOnDelayViewModel.ParameteryType.Time)
            {
                CurrentValue = ClassParameter?.TimeValue ?? 0;
                MaxValue = ClassParameter?.MaxValue ?? 360;
                MinValue = ClassParameter?.MinValue ?? 0;
            }

        }

        #region Commands events       

        /// <summary>
        /// Command to Cancle the Popup
        /// </summary>
        [RelayCommand]
        private void OnCancel(Popup popup)
        {
            Cleanup();
            popup.Close();
        }

        /// <summary>
        /// Command to Confirm the Page - Set the Values and Cancel the Popup
        /// </summary>

        [RelayCommand]
        private void OnConfirm(Popup popup)
        {
            //Call the Command of the parent Page to set the Value as per the value or time set
            switch (ParameteryType)
            {
                case PowerOnDelayViewModel.ParameteryType.Time:
                    SetTimeValue(CurrentValue);
                    break;
                case PowerOnDelayViewModel.ParameteryType.DimLevel:
                    SetDimLevelValue(CurrentValue);
                    break;
            }

            //Close the Popup
            popup.Close();
        }

        #endregion Commands events

        /// <summary>
        /// Set the Time value on Confirm
        /// </summary>
        /// <param name="currentValue"></param>
        private void SetTimeValue(int currentValue)
        {
            ClassParameter?.UpdateValueCommand.Execute(new KeyValuePair<int, int>(2, currentValue));
        }

        /// <summary>
        /// Set the Dim Level value on Confirm
        /// </summary>
        /// <param name="currentValue"></param>
        private void SetDimLevelValue(int currentValue)
        {
            ClassParameter?.UpdateValueCommand.Execute(new KeyValuePair<int, int>(1, currentValue));
        }
    }
}
