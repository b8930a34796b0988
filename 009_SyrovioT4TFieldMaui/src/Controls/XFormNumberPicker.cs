/*
 * Declares the bindable state for a number picker view: a PickerType mode, a Current value and
 * nullable Min and Max bounds, all two-way so that changes made on the control flow back to bound
 * sources. Nothing here draws, checks the range or acts on Type. The valueChange delegate is a
 * plain field, assigned in code rather than by binding.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrovio.T4TField.Maui.Controls
{
    public class XFormNumberPicker : View
    {
        public enum PickerType
        {
            Hour,
            Minutes,
            Number
        }

        /// <summary>
        /// The default mode is Hour; the value is stored but not interpreted in this class.
        /// </summary>
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(
            "Type",
            typeof(PickerType),
            typeof(XFormNumberPicker),
            defaultValue: PickerType.Hour,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: null);

        /// <summary>
        /// Current, Min and Max all default to 12, so an unbound picker starts at 12 with a range
        /// of 12..12.
        /// </summary>
        public static readonly BindableProperty CurrentProperty = BindableProperty.Create(
            "Current",
            typeof(int),
            typeof(XFormNumberPicker),
            defaultValue: 12,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: null);



        /// <summary>
        /// Typed int?, so null is accepted; nothing here says what a null bound means.
        /// </summary>
        public static readonly BindableProperty MinProperty = BindableProperty.Create(
            "Min",
            typeof(int?),
            typeof(XFormNumberPicker),
            defaultValue: 12,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: null);

        public static readonly BindableProperty MaxProperty = BindableProperty.Create(
            "Max",
            typeof(int?),
            typeof(XFormNumberPicker),
            defaultValue: 12,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: null);

        public XFormNumberPicker()
        {
        }

        public PickerType Type
        {
            get
            {
                return (PickerType)GetValue(TypeProperty);
            }

            set
            {
                // SetValue raises PropertyChanged on a change, so the explicit call makes it fire
                // twice then, and once for an unchanged value. Current, Min and Max setters behave
                // the same.
                SetValue(TypeProperty, value);
                this.OnPropertyChanged("Type");
            }
        }

        public int Current
        {
            get
            {
                return (int)GetValue(CurrentProperty);
            }

            set
            {
                SetValue(CurrentProperty, value);
                this.OnPropertyChanged("Current");
            }
        }

        public int? Min
        {
            get
            {
                return (int?)GetValue(MinProperty);
            }

            set
            {
                SetValue(MinProperty, value);
                this.OnPropertyChanged("Min");
            }
        }

        public int? Max
        {
            get
            {
                return (int?)GetValue(MaxProperty);
            }

            set
            {
                SetValue(MaxProperty, value);
                this.OnPropertyChanged("Max");
            }
        }

        /// <summary>
        /// A public field that is null until assigned, and no member here invokes it.
        /// </summary>
        public Action<int> valueChange;
    }
}
