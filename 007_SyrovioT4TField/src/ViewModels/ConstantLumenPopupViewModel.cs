/*
 * Edits one constant-lumen value in a popup and reports it to the screen that opened it. Start
 * reads the SetConstantLumenParameter passed in as ClassParameter, fills Current with the value
 * being edited and fills PreviousValue and NextValue with the bounds shown around it. Each branch
 * uses its own rules: the step's neighbours, fixed limits or the parameter's own values. Confirm
 * writes Current through UpdateValueCommand as a key/value pair whose key names the setting, and
 * updates the shared TimeValues or AdjustmentLevelValues object. Then it closes the popup. Cancel
 * closes the popup without sending anything.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Syrovio.T4TField.ViewModels
{
    public class ConstantLumenPopupViewModel : BaseViewModel
    {
        private readonly IConstantLumenFeature _constantLumenFeature;

        private int current;
        private Color currentTimeStatusColor;

        /// <summary>
        /// One-based step index from 1 to 8. Any other value makes the step getters and setters
        /// throw "Item Selected Error".
        /// </summary>
        private int itemSelected;
        /// <summary>
        /// Chooses which branch Start and the confirm handler take, so the two must always see the
        /// same value.
        /// </summary>
        private ConstantLumenViewModel.ParameteryType parameteryType;
        /// <summary>
        /// When set, an adjustment-level step is bounded by 70 and the parameter's MaxValue, not by
        /// its neighbouring steps.
        /// </summary>
        private bool cloZigzag;
        /// <summary>
        /// When set, step 5 reads as 255 for time and 100 for level, whatever is stored.
        /// </summary>
        private bool nfc1;
        /// <summary>
        /// When set, the step getters ignore the index and return the parameter's PreviousValue,
        /// DefaultValue or NextValue, chosen by ValueType.
        /// </summary>
        private bool nfc3;

        /// <summary>
        /// Tells the step getters which of the parameter's three values to return in nfc3 mode. In
        /// the other modes the caller picks the neighbouring index itself.
        /// </summary>
        public enum ValueType
        {
            PreviousValue,
            Current,
            NextValue
        }

        public ConstantLumenPopupViewModel(IConstantLumenFeature constantLumenFeature)
        {
            _constantLumenFeature = constantLumenFeature;

            ConfirmCommand = new MvxCommand(OnConfirmCommand);
            CloseCommand = new MvxCommand(OnCancelCommand);
        }

        /// <summary>
        /// Closes the popup without calling UpdateValueCommand, so nothing is stored.
        /// </summary>
        private void OnCancelCommand()
        {
            PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Stores Current for the active parameter type before closing the popup, so the parent
        /// command runs while the popup is still open. The setters' return values are not used
        /// here.
        /// </summary>
        private void OnConfirmCommand()
        {
            switch (parameteryType)
            {
                case ConstantLumenViewModel.ParameteryType.OperatingTime:
                    SetOperatingTimeValue(Current);
                    break;
                case ConstantLumenViewModel.ParameteryType.OnTimeResetable:
                    SetOnTimeResettableValue(Current);
                    break;
                case ConstantLumenViewModel.ParameteryType.Time:
                    SetTimeValue(itemSelected, Current);
                    break;
                case ConstantLumenViewModel.ParameteryType.AdjustmentLevel:
                    SetAdjustmentLevelValue(itemSelected, Current);
                    break;
            }
            PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Must run after ClassParameter is assigned, because every value comes from it. A missing
        /// or wrong-typed parameter falls back to step 1 in AdjustmentLevel mode.
        /// </summary>
        public override void Start()
        {
            base.Start();

            itemSelected = (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.ItemSelected ?? 1;
            parameteryType =
                (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.ParameteryType ??
                ConstantLumenViewModel.ParameteryType.AdjustmentLevel;
            cloZigzag = (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.CLOZigzag ?? false;
            nfc1 = (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.NFC1 ?? false;
            nfc3 = (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.NFC3 ?? false;

            switch (parameteryType)
            {
                case ConstantLumenViewModel.ParameteryType.OperatingTime:
                    // The operating time is edited from 0 up to the parameter's MaxValue. A
                    // missing value falls back to 1.
                    Current = (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.DefaultValue ?? 1;
                    PreviousValue = 0;
                    NextValue = (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.MaxValue ?? 1;
                    break;
                case ConstantLumenViewModel.ParameteryType.OnTimeResetable:
                    Current = (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.DefaultValue ?? 1;
                    PreviousValue = 0;
                    // The resettable on-time is always bounded from 0 to 300.
                    NextValue = 300;
                    break;
                case ConstantLumenViewModel.ParameteryType.Time:
                    Current = GetTimeValue(itemSelected, ValueType.Current);
                    // A time step cannot go below the step before it. Step 1 has no earlier step,
                    // so its bound is 0; for example, editing step 3 is bounded by steps 2 and 4.
                    PreviousValue = itemSelected == 1 ? 0 : GetTimeValue(itemSelected - 1, ValueType.PreviousValue);
                    // Step 8 has no later step, so 255 is used as its upper bound.
                    NextValue = itemSelected == 8 ? 255 : GetTimeValue(itemSelected + 1, ValueType.NextValue);
                    break;
                case ConstantLumenViewModel.ParameteryType.AdjustmentLevel:
                    Current = GetAdjustmentLevelValue(itemSelected, ValueType.Current);
                    // Step 1, or any step in zigzag mode, takes 70 as its lower bound instead of
                    // the level of the previous step.
                    PreviousValue = itemSelected == 1 ? 70 : cloZigzag?70:GetAdjustmentLevelValue(itemSelected - 1, ValueType.PreviousValue);
                    // Because ?? binds tighter than ?:, zigzag mode uses MaxValue, or 1 if it is
                    // missing, as the upper bound. Step 8 is always bounded by 100.
                    NextValue = itemSelected == 8 ? 100 : cloZigzag? (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.MaxValue ?? 1 : GetAdjustmentLevelValue(itemSelected + 1, ValueType.NextValue);
                    break;
            }

            // Set after Current, so it overrides the DarkGray that the Current setter applied
            // during Start.
            CurrentTimeStatusColor = Styles.ActivityIndicatorColor;
        }

        /// <summary>
        /// Returns the raw stored level for a step without capping it at 100. SetTimeValue relies
        /// on this to detect a stored 255.
        /// </summary>
        private int GetAdjustmentLevelValueFromIndex(int itemSelected, AdjustmentLevelOutput values)
        {
            switch (itemSelected)
            {
                case 1:
                    return (int) values.Element1;

                case 2:
                    return (int) values.Element2;

                case 3:
                    return (int) values.Element3;

                case 4:
                    return (int) values.Element4;

                case 5:
                    return (int) values.Element5;

                case 6:
                    return (int) values.Element6;

                case 7:
                    return (int) values.Element7;

                case 8:
                    return (int) values.Element8;


                default: throw new Exception("Item Selected Error");
            }
        }

        /// <summary>
        /// Key 17 identifies the operating time to the parent's update command.
        /// </summary>
        private void SetOperatingTimeValue(int value)
        {
            (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.UpdateValueCommand.Execute(
                new KeyValuePair<int, int>(17, value));
        }

        /// <summary>
        /// Key 18 identifies the resettable on-time.
        /// </summary>
        private void SetOnTimeResettableValue(int value)
        {
            (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.UpdateValueCommand.Execute(
                new KeyValuePair<int, int>(18, value));
        }

        /// <summary>
        /// Throws when the parameter carries no TimeValues, even in nfc3 mode, where the array
        /// itself is not read.
        /// </summary>
        private int GetTimeValue(int itemSelected, ValueType valueType)
        {
            var values = (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.TimeValues;

            if (values == null)
                throw new Exception("No SetDimmingTimeParameter error");

            // In this mode the index is ignored. With nfc3 set, Start's Time branch still uses 0
            // for step 1 and 255 for step 8 before calling this method.
            if (nfc3)
            {return valueType == ValueType.PreviousValue ?
                     (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.PreviousValue ?? 0 :
                     valueType == ValueType.Current ?
                     (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.DefaultValue ?? 0 :
                     valueType == ValueType.NextValue ?
                     (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.NextValue ?? 255 :
                     throw new Exception("Item Selected Error");
            }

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
                        // In nfc1 mode step 5 always reports 255, whatever is stored there.
                        return nfc1?255:(int)values.Element5;
                    case 6:
                        return (int)values.Element6;
                    case 7:
                        return (int)values.Element7;
                    case 8:
                        return (int)values.Element8;
                
                
                default: throw new Exception("Item Selected Error");
            }
        }

        /// <summary>
        /// Sends the new time under keys 1 to 8, the same as the step number, and then writes it
        /// into the shared TimeValues. The parent and this object therefore stay in step.
        /// </summary>
        private int SetTimeValue(int itemSelected, int value)
        {
            var values = (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.TimeValues;

            if (values == null)
                throw new Exception("No SetConstantLumenTimeParameter error");


            var levels =
                (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.AdjustmentLevelValues;

            // Reads the uncapped stored level of the same step, so a 255 is visible here even
            // though GetAdjustmentLevelValue would report it as 100.
            var currentLevelPercentage = GetAdjustmentLevelValueFromIndex(itemSelected, levels);

            //This is needed when decreasing value when time value reaches max to 100
            if (currentLevelPercentage == 255 && value != 255)
            {
                // Sends the level update under key step+8 before the time update below. For step 4
                // that is key 12 with value 100, followed by key 4 with the new time.
                SetAdjustmentLevelValue(itemSelected,100);
            }

            (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.UpdateValueCommand.Execute(
                new KeyValuePair<int, int>(itemSelected, value));


            // Writes the value into the shared TimeValues object so that later reads see the
            // confirmed time.
            switch (itemSelected)
            {
                case 1:
                    return (int) (values.Element1 = value);
                case 2:
                    return (int) (values.Element2 = value);
                case 3:
                    return (int) (values.Element3 = value);
                case 4:
                    return (int) (values.Element4 = value);
                case 5:
                    return (int) (values.Element5 = value);
                case 6:
                    return (int) (values.Element6 = value);
                case 7:
                    return (int) (values.Element7 = value);
                case 8:
                    return (int) (values.Element8 = value);
                

                default: throw new Exception("Item Selected Error");
            }
        }


        /// <summary>
        /// Every stored level above 100 is reported as 100. For example, a stored 255 opens the
        /// editor at 100.
        /// </summary>
        private int GetAdjustmentLevelValue(int itemSelected, ValueType valueType)
        {
            var values = (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.AdjustmentLevelValues;

            if (values == null)
                throw new Exception("No SetConstantLumenTimeParameter error");

            // Same index-free nfc3 path as GetTimeValue, returning the parameter's own values.
            if (nfc3)
            {return valueType == ValueType.PreviousValue ?
                     (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.PreviousValue ?? 0 :
                         valueType == ValueType.Current ?
                             (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.DefaultValue ?? 0 :
                             valueType == ValueType.NextValue ?
                                 (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.NextValue ?? 255 :
                                 throw new Exception("Item Selected Error");
            }

            switch (itemSelected)
            {
                    case 1:
                        return (int)(values.Element1<=100?values.Element1:100);
                    case 2:
                        return (int)(values.Element2<=100?values.Element2:100);
                    case 3:
                        return (int)(values.Element3<=100?values.Element3:100);
                    case 4:
                        return (int)(values.Element4<=100?values.Element4:100);
                    case 5:
                        // For step 5 the nfc1 override applies only when the stored level is at
                        // most 100. Higher values are capped to 100 either way.
                        return (int)(values.Element5<=100?nfc1?100:values.Element5:100);
                    case 6:
                        return (int)(values.Element6<=100?values.Element6:100);
                    case 7:
                        return (int)(values.Element7<=100?values.Element7:100);
                    case 8:
                        return (int)(values.Element8<=100?values.Element8:100);
                
                
                default: throw new Exception("Item Selected Error");
            }
        }

        /// <summary>
        /// Level steps use keys 9 to 16 (step + 8), which keeps them apart from the time keys 1 to
        /// 8 and from 17 and 18. The value is stored without range checks.
        /// </summary>
        private int SetAdjustmentLevelValue(int itemSelected, int value)
        {
            var values = (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.AdjustmentLevelValues;

            if (values == null)
                throw new Exception("No SetConstantLumenAdjustmentLevelParameter error");

            (ClassParameter as ConstantLumenViewModel.SetConstantLumenParameter)?.UpdateValueCommand.Execute(
                new KeyValuePair<int, int>(
                    itemSelected + 8, value));

            // Updates the shared AdjustmentLevelValues object after the parent command has run.
            switch (itemSelected)
            {
                case 1:
                    return (int) (values.Element1 = value);
                case 2:
                    return (int) (values.Element2 = value);
                case 3:
                    return (int) (values.Element3 = value);
                case 4:
                    return (int) (values.Element4 = value);
                case 5:
                    return (int) (values.Element5 = value);
                case 6:
                    return (int) (values.Element6 = value);
                case 7:
                    return (int) (values.Element7 = value);
                case 8:
                    return (int) (values.Element8 = value);

                default: throw new Exception("Item Selected Error");
            }
        }

        private bool ValidateTime()
        {
            return true;
        }


        /// <summary>
        /// Runs on every change to Current and sets the status colour and IsButtonEnabled from
        /// ValidateTime's result.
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

        /// <summary>
        /// Uses the highlight colour and disables the confirm button through IsButtonEnabled.
        /// </summary>
        private void WrongTimeInserted()
        {
            CurrentTimeStatusColor = Styles.SyrovioColor;
            IsButtonEnabled = false;
        }

        /// <summary>
        /// Uses the neutral colour and enables the confirm button.
        /// </summary>
        private void RightTimeInserted()
        {
            CurrentTimeStatusColor = Styles.DarkGray;
            IsButtonEnabled = true;
        }

        /// <summary>
        /// The value being edited. Each set runs the status check before notifying, so the colour
        /// and button state are already current when bindings refresh.
        /// </summary>
        public int Current
        {
            get => current;
            set
            {
                current = value;
                updateCurrentValue();
                RaisePropertyChanged("Current");
            }
        }

        /// <summary>
        /// Lower bound shown next to Current. It is set only in Start.
        /// </summary>
        public int PreviousValue
        {
            get => previousValue;
            set
            {
                previousValue = value;
                RaisePropertyChanged("PreviousValue");
            }
        }

        /// <summary>
        /// Upper bound shown next to Current. It is also set only in Start.
        /// </summary>
        public int NextValue
        {
            get => nextValue;
            set
            {
                nextValue = value;
                RaisePropertyChanged("NextValue");
            }
        }

        public Color CurrentTimeStatusColor
        {
            get => currentTimeStatusColor;
            set
            {
                currentTimeStatusColor = value;
                RaisePropertyChanged("CurrentTimeStatusColor");
            }
        }

        public ICommand ConfirmCommand { get; set; }

        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// Bound to the confirm button's enabled state and changed only by the status check.
        /// </summary>
        private bool isButtonEnabled;
        public bool IsButtonEnabled
        {
            get => isButtonEnabled;
            set
            {
                isButtonEnabled = value;
                RaisePropertyChanged("IsButtonEnabled");
            }
        }

        private int previousValue;

        private int nextValue;
    }
}
