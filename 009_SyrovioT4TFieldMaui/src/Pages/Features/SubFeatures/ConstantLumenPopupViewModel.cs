/*
 * Backs a popup that edits one value of a constant-lumen setting: operating time, resettable
 * on-time, one of eight time steps or one of eight adjustment levels. ApplyPageParameters reads
 * the caller's SetConstantLumenParameter and picks the current value and the neighbouring bounds
 * shown with it. The Current setter re-runs validation, which drives the status colour and the
 * confirm button. OnConfirm routes the edited value to a setter that sends a key/value pair
 * through the parameter's UpdateValueCommand. For time and level steps, the setter also writes the
 * value into the parameter's value arrays. ApplyPageParameters must run before any lookup or
 * command, since they all read ClassParameter.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Graphics;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Pages.Features.SubFeatures;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using System;
using System.Collections.Generic;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures
{
    public partial class ConstantLumenPopupViewModel : BaseViewModel, IPageNavigation
    {
        #region Fields

        private readonly IConstantLumenFeature _constantLumenFeature;

        /// <summary>
        /// Set by ApplyPageParameters; supplies the selected step, bounds, flags, value arrays and
        /// the UpdateValueCommand that every setter sends its result through.
        /// </summary>
        public ConstantLumenViewModel.SetConstantLumenParameter ClassParameter { get; set; }

        /// <summary>
        /// Backing field of Current; OnConfirm sends this field directly.
        /// </summary>
        private int current = 0;

        [ObservableProperty]
        private Color currentTimeStatusColor;

        /// <summary>
        /// Step number 1 to 8 for time and level parameters; any other number makes the lookup and
        /// setter methods throw.
        /// </summary>
        [ObservableProperty]
        int itemSelected;
        [ObservableProperty]
        ConstantLumenViewModel.ParameteryType parameteryType;
        [ObservableProperty]
        bool cloZigzag = false;
        [ObservableProperty]
        bool nfc1 = false;
        [ObservableProperty]
        bool nfc3 = false;
        /// <summary>
        /// Lower neighbouring bound shown with Current; only ApplyPageParameters sets it.
        /// </summary>
        [ObservableProperty]
        int previousValue = 0;
        /// <summary>
        /// Upper neighbouring bound shown with Current; only ApplyPageParameters sets it.
        /// </summary>
        [ObservableProperty]
        int nextValue = 0;

        [ObservableProperty]
        bool isButtonEnabled = false;
        /// <summary>
        /// When nfc3 is set, chooses which of the caller's PreviousValue, DefaultValue or NextValue
        /// the time and level lookups return.
        /// </summary>
        public enum ValueType
        {
            PreviousValue,
            Current,
            NextValue
        }

        #endregion Fields

        #region IPageNavigation

        public void ApplyPageParameters(object parameter)
        {
            // A parameter of any other type leaves ClassParameter null. The defaults below then
            // pick step 1 of AdjustmentLevel, whose lookup throws because no level values exist.
            ClassParameter = parameter as ConstantLumenViewModel.SetConstantLumenParameter;
            // These are written to backing fields, so no change notification is raised for them.
            // They must be set before the switch because the lookups read nfc1 and nfc3.
            this.itemSelected = ClassParameter?.ItemSelected ?? 1 ;
            this.parameteryType = ClassParameter?.ParameteryType ?? ConstantLumenViewModel.ParameteryType.AdjustmentLevel;
            this.cloZigzag = ClassParameter?.CLOZigzag ?? false;
            this.nfc1 = ClassParameter?.NFC1 ?? false;
            this.nfc3 = ClassParameter?.NFC3 ?? false;
            switch (this.parameteryType)
            {
                case ConstantLumenViewModel.ParameteryType.OperatingTime:
                    // Assigning Current runs validation, which enables the confirm button.
                    Current = ClassParameter?.DefaultValue ?? 1;
                    PreviousValue = 0;
                    NextValue = ClassParameter?.MaxValue ?? 1;
                    break;
                case ConstantLumenViewModel.ParameteryType.OnTimeResetable:
                    Current = ClassParameter?.DefaultValue ?? 1;
                    PreviousValue = 0;
                    // Here the upper bound is fixed at 300 rather than taken from MaxValue.
                    NextValue = 300;
                    break;
                case ConstantLumenViewModel.ParameteryType.Time:
                    Current = GetTimeValue(this.itemSelected, ValueType.Current);
                    // Step 1 has no predecessor, so its lower bound is 0, and step 8 has no
                    // successor, so its upper bound is 255. Example: step 8 takes PreviousValue
                    // from element 7 and gets NextValue 255.
                    if (this.itemSelected != 1)
                    {
                        PreviousValue = GetTimeValue(itemSelected - 1, ValueType.PreviousValue);
                    }
                    else
                    {
                        PreviousValue = 0;
                    }
                    if (this.itemSelected != 8)
                    {
                        NextValue = GetTimeValue(this.itemSelected + 1, ValueType.NextValue);
                    }
                    else
                    {
                        NextValue = 255;
                    }
                    break;
                case ConstantLumenViewModel.ParameteryType.AdjustmentLevel:
                    {
                        // The lookup caps levels at 100. Example: elements 80, 255 and 60 with
                        // step 2 give Current 100, PreviousValue 80 and NextValue 60.
                        Current = GetAdjustmentLevelValue(this.itemSelected, ValueType.Current);

                        if (this.itemSelected == 1)
                        {
                            PreviousValue = 70;
                        }
                        else
                        {
                            // With cloZigzag the neighbours are ignored: the lower bound is 70 and
                            // the upper bound comes from MaxValue, or 1 when it is absent.
                            PreviousValue = cloZigzag ? 70 : GetAdjustmentLevelValue(this.itemSelected - 1, ValueType.PreviousValue);
                        }

                        if (this.itemSelected != 8)
                        {
                            NextValue = cloZigzag ? ClassParameter?.MaxValue ?? 1 : GetAdjustmentLevelValue(this.itemSelected + 1, ValueType.NextValue);
                        }
                        else
                        {
                            NextValue = 100;
                        }
                    }
                    break;
                default:
                    break;
            }

            // Runs after Current was assigned, so it overrides the colour that RightTimeInserted
            // chose.
            CurrentTimeStatusColor = Styles.ActivityIndicatorColor;
        }

        #endregion IPageNavigation

        #region Constructor

        public ConstantLumenPopupViewModel(IConstantLumenFeature constantLumenFeature)
        {
            _constantLumenFeature = constantLumenFeature;
        }

        #endregion Constructor

        #region Command

        /// <summary>
        /// Runs base Cleanup before closing; nothing is sent through UpdateValueCommand.
        /// </summary>
        [RelayCommand]
        void OnCancel(Popup popup)
        {
            Cleanup();
            popup.Close();
        }

        /// <summary>
        /// Sends the edited value for the active parameter type, then closes the popup. An unlisted
        /// type closes without sending.
        /// </summary>
        [RelayCommand]
        void OnConfirm(Popup popup)
        {
            switch (this.parameteryType)
            {
                case ConstantLumenViewModel.ParameteryType.OperatingTime:
                    SetOperatingTimeValue(current);
                    break;
                case ConstantLumenViewModel.ParameteryType.OnTimeResetable:
                    SetOnTimeResettableValue(current);
                    break;
                case ConstantLumenViewModel.ParameteryType.Time:
                    SetTimeValue(this.ItemSelected,current);
                    break;
                case ConstantLumenViewModel.ParameteryType.AdjustmentLevel:
                    SetAdjustmentLevelValue(this.ItemSelected, current);
                    break;
                default:
                    break;
            }
            popup.Close();
        }

        #endregion Command

        #region Methods

        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Reads the raw level of a step without the cap at 100 that GetAdjustmentLevelValue
        /// applies, so SetTimeValue can detect a stored 255. Requires AdjustmentLevelValues to be
        /// present.
        /// </summary>
        private int GetAdjustmentLevelValueFromIndex(int itemSelected, AdjustmentLevelOutput values)
        {
            switch (itemSelected)
            {
                case 1:
                    return (int)values.Element1;

                case 2:
                    return (int)values.Element2;

                case 3:
                    return (int)values.Element3;

                case 4:
                    return (int)values.Element4;

                case 5:
                    return (int)values.Element5;

                case 6:
                    return (int)values.Element6;

                case 7:
                    return (int)values.Element7;

                case 8:
                    return (int)values.Element8;

                default:
                    throw new Exception("Item Selected Error");
            }
        }

        /// <summary>
        /// Key 17 is the operating-time slot in the UpdateValueCommand key space, kept apart from
        /// keys 1 to 8 for time steps and 9 to 16 for levels.
        /// </summary>
        private void SetOperatingTimeValue(int value)
        {
            ClassParameter?.UpdateValueCommand.Execute(new KeyValuePair<int, int>(17, value));
        }

        /// <summary>
        /// Key 18 is the resettable on-time slot.
        /// </summary>
        private void SetOnTimeResettableValue(int value)
        {
            ClassParameter?.UpdateValueCommand.Execute(new KeyValuePair<int, int>(18, value));
        }

        /// <summary>
        /// Requires TimeValues even when nfc3 is set, although that branch reads only the
        /// caller-supplied bounds.
        /// </summary>
        private int GetTimeValue(int itemSelected, ValueType valueType)
        {
            TimeOuput values = ClassParameter?.TimeValues;

            if(values == null)
            {
                throw new Exception("No SetDimmingTimeParameter error");
            }
            // With nfc3 the step number is ignored. The caller's PreviousValue, DefaultValue and
            // NextValue are returned, falling back to 0, 0 and 255.
            if (nfc3 == true)
            {
                switch (valueType)
                {
                    case ValueType.PreviousValue:
                        return ClassParameter?.PreviousValue ?? 0;
                    case ValueType.Current:
                        return ClassParameter?.DefaultValue ?? 0;
                    case ValueType.NextValue:
                        return ClassParameter?.NextValue ?? 255;
                    default:
                        throw new Exception("Item Selected Error");
                }
            }
            else
            {
                switch (itemSelected)
                {
                    case 1:
                        return (int)values.Element1;

                    case 2:
                        return (int)values.Element2;

                    case 3:
                        return (int)values.Element3;

                    case 4:
                        return (int)values.Element4;

                    case 5:
                        // With nfc1, step 5 reads as 255 whatever is stored.
                        if(nfc1 == true)
                        {
                            return 255;
                        }
                        return (int)values.Element5;

                    case 6:
                        return (int)values.Element6;

                    case 7:
                        return (int)values.Element7;

                    case 8:
                        return (int)values.Element8;

                    default:
                        throw new Exception("Item Selected Error");
                }
            }
           
        }

        /// <summary>
        /// Time steps use keys 1 to 8, equal to the step number; returns the assigned value.
        /// </summary>
        private int SetTimeValue(int itemSelected, int value)
        {
            TimeOuput values = this.ClassParameter?.TimeValues;
            if (values == null)
            {
                throw new Exception("No SetConstantLumenTimeParameter error");
            }

            var adjustmetLevelValue = GetAdjustmentLevelValueFromIndex(itemSelected, ClassParameter?.AdjustmentLevelValues);

            // A level of 255 is reset to 100 before the new time is sent, unless the new time is
            // also 255. Example: step 3 with level 255 and new time 40 executes (11, 100), then
            // (3, 40).
            if(adjustmetLevelValue == 255 && value != 255)
            {
                SetAdjustmentLevelValue(itemSelected, 100);
            }
            
            ClassParameter?.UpdateValueCommand.Execute(new KeyValuePair<int, int>(itemSelected, value));

            // Keeps the parameter's TimeValues in line with the value just sent.
            switch (itemSelected)
            {
                case 1:
                    return (int)(values.Element1 = value);

                case 2:
                    return (int)(values.Element2 = value);

                case 3:
                    return (int)(values.Element3 = value);

                case 4:
                    return (int)(values.Element4 = value);

                case 5:
                    return (int)(values.Element5 = value);
                case 6:
                    return (int)(values.Element6 = value);

                case 7:
                    return (int)(values.Element7 = value);

                case 8:
                    return (int)(values.Element8 = value);

                default:
                    throw new Exception("Item Selected Error");
            }
        }


        /// <summary>
        /// Applies the same nfc3 shortcut as GetTimeValue; otherwise any stored level above 100 is
        /// reported as 100.
        /// </summary>
        private int GetAdjustmentLevelValue(int itemSelected, ValueType valueType)
        {
            AdjustmentLevelOutput values = ClassParameter?.AdjustmentLevelValues;
            if (values == null)
            {
                throw new Exception("No SetConstantLumenTimeParameter error");
            }
            if (nfc3 == true)
            {
                switch (valueType)
                {
                    case ValueType.PreviousValue:
                        return ClassParameter?.PreviousValue ?? 0;
                    case ValueType.Current:
                        return ClassParameter?.DefaultValue ?? 0;
                    case ValueType.NextValue:
                        return ClassParameter?.NextValue ?? 255;
                       
                    default:
                        throw new Exception("Item Selected Error");
                }
            }

            switch (itemSelected)
            {
                case 1:
                    return (int)(values.Element1 <= 100 ? values.Element1 : 100);

                case 2:
                    return (int)(values.Element2 <= 100 ? values.Element2 : 100);

                case 3:
                    return (int)(values.Element3 <= 100 ? values.Element3 : 100);

                case 4:
                    return (int)(values.Element4 <= 100 ? values.Element4 : 100);

                case 5:
                    // Step 5 reads as 100 when nfc1 is set or the stored level exceeds 100;
                    // otherwise it is the stored level.
                    return (int)(values.Element5 <= 100 ? nfc1 ? 100 : values.Element5 : 100);

                case 6:
                    return (int)(values.Element6 <= 100 ? values.Element6 : 100);

                case 7:
                    return (int)(values.Element7 <= 100 ? values.Element7 : 100);

                case 8:
                    return (int)(values.Element8 <= 100 ? values.Element8 : 100);

                default:
                    throw new Exception("Item Selected Error");
            }
        }

        private int SetAdjustmentLevelValue(int itemSelected, int value)
        {
            var values = ClassParameter?.AdjustmentLevelValues;
            if (values == null)
            {
                throw new Exception("No SetConstantLumenAdjustmentLevelParameter error");
            }

            // Levels use keys 9 to 16: step 1 sends 9, step 8 sends 16. The local array is updated
            // only after the command runs.
            ClassParameter.UpdateValueCommand.Execute(new KeyValuePair<int, int>(itemSelected + 8, value));

            switch (itemSelected)
            {
                case 1:
                    return (int)(values.Element1 = value);

                case 2:
                    return (int)(values.Element2 = value);

                case 3:
                    return (int)(values.Element3 = value);

                case 4:
                    return (int)(values.Element4 = value);

                case 5:
                    return (int)(values.Element5 = value);

                case 6:
                    return (int)(values.Element6 = value);

                case 7:
                    return (int)(values.Element7 = value);

                case 8:
                    return (int)(values.Element8 = value);

                default:
                    throw new Exception("Item Selected Error");
            }
        }
        /// <summary>
        /// Always returns true, so every assignment to Current takes the RightTimeInserted path.
        /// </summary>
        private bool ValidateTime()
        {
            return true;
        }

        /// <summary>
        /// Called from the Current setter on every assignment; sets the status colour and the
        /// confirm button state together.
        /// </summary>
        private void updateCurrentValue()
        {
            if (ValidateTime())
            {
                RightTimeInserted();
            }
            else
            {
                WrongTimeInserted();
            }
        }

        private void WrongTimeInserted()
        {
            CurrentTimeStatusColor = Styles.SyrovioColor;
            IsButtonEnabled = false;
        }

        private void RightTimeInserted()
        {
            CurrentTimeStatusColor = Styles.DarkGray;
            IsButtonEnabled = true;
        }

        /// <summary>
        /// Each assignment stores the value, re-runs validation, and only then raises
        /// PropertyChanged for Current.
        /// </summary>
        public int Current

        {
            get => current;
            set
            {
                current = value;
                updateCurrentValue();
                OnPropertyChanged();
            }
        }
        #endregion Methods
    }
}
