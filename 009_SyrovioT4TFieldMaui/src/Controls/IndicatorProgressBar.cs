/*
 * Extends ProgressBar with a bindable Indeterminate flag that defaults to true and binds two-way
 * by default. No change callback is registered and nothing in the class reads the flag, so the
 * class only stores it.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrovio.T4TField.Maui.Controls
{
    public class IndicatorProgressBar : ProgressBar
    {
        public IndicatorProgressBar()
        {
        }
        public static readonly BindableProperty IndeterminateProperty = BindableProperty.Create(
            propertyName: "Indeterminate",
            returnType: typeof(Boolean),
            declaringType: typeof(IndicatorProgressBar),
            defaultValue: true,
            validateValue: null,
            defaultBindingMode: BindingMode.TwoWay,
              propertyChanged: null);

        /// <summary>
        /// This is a plain wrapper over IndeterminateProperty; setting it raises the usual bindable
        /// change notification and nothing else.
        /// </summary>
        public bool Indeterminate
        {
            get
            {
                return (bool)GetValue(IndeterminateProperty);
            }
            set
            {
                SetValue(IndeterminateProperty, value);
            }
        }
    }
}
