/*
 * Declares a styled, end-aligned entry with four two-way bindable integers: a value, a minimum, a
 * maximum and a step. They default to 4000, 2000, 10000 and 1, so the starting value sits inside
 * the default range. The class only stores these numbers for bindings; its code clamps nothing and
 * applies no step. The string passed as each property name ends in "Property", so bindings are
 * registered under that exact string.
 */
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class TwPicker : Entry
    {
        public TwPicker()
        {
            HorizontalTextAlignment = TextAlignment.End;
            TextColor = Styles.ControlTextColor;
            BackgroundColor = Styles.ControlBackgroundColor;
        }

        public int TwValue
        {
            get => (int)GetValue(TwValueProperty);
            set => SetValue(TwValueProperty, value);
        }

        public int MinValue
        {
            get => (int)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public int MaxValue
        {
            get => (int)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public int Step
        {
            get => (int)GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }

        public static readonly BindableProperty TwValueProperty = BindableProperty.Create(
            "TwValueProperty", typeof(int), typeof(TwPicker), 4000,
            BindingMode.TwoWay);

        /// <summary>
        /// Together with MaxValueProperty this gives a default span of 2000 to 10000, with Step 1
        /// between allowed values.
        /// </summary>
        public static readonly BindableProperty MinValueProperty = BindableProperty.Create(
            "MinValueProperty", typeof(int), typeof(TwPicker), 2000,
            BindingMode.TwoWay);

        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(
            "MaxValueProperty", typeof(int), typeof(TwPicker), 10000,
            BindingMode.TwoWay);

        public static readonly BindableProperty StepProperty = BindableProperty.Create(
            "StepProperty", typeof(int), typeof(TwPicker), 1,
            BindingMode.TwoWay);
    }
}
