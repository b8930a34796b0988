/*
 * Declares a styled, end-aligned entry with three two-way bindable properties: a TimeSpan value, a
 * minimum in seconds and an infinity flag. The class only stores these values and gives them to
 * bindings; none of its own code reads, checks or formats them. Value starts at TimeSpan.Zero,
 * MinValueInSeconds at 0 and WithInfinity at true.
 */
using System;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class TimePickerEntry : Entry
    {
        public TimePickerEntry()
        {
            HorizontalTextAlignment = TextAlignment.End;
            TextColor = Styles.ControlTextColor;
            BackgroundColor = Styles.ControlBackgroundColor;
        }

        public TimeSpan Value
        {
            get => (TimeSpan)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public int MinValueInSeconds
        {
            get => (int)GetValue(MinValueInSecondsProperty);
            set => SetValue(MinValueInSecondsProperty, value);
        }

        public bool WithInfinity
        {
            get => (bool)GetValue(WithInfinityProperty);
            set => SetValue(WithInfinityProperty, value);
        }

        /// <summary>
        /// Two-way, so a change made through the control flows back to the bound view model
        /// property.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            "Value", typeof(TimeSpan), typeof(TimePickerEntry), default(TimeSpan),
            BindingMode.TwoWay);

        public static readonly BindableProperty MinValueInSecondsProperty = BindableProperty.Create(
            "MinValueInSeconds", typeof(int), typeof(TimePickerEntry), default(int),
            BindingMode.TwoWay);

        public static readonly BindableProperty WithInfinityProperty = BindableProperty.Create(
            "WithInfinity", typeof(bool), typeof(TimePickerEntry), true,
            BindingMode.TwoWay);
    }
}
