/*
 * Right-aligned text entry in the app's control colours that carries a bindable Percent, MinValue
 * and MaxValue bounds, and an IsMinValueShownAsDisabled flag. All four properties bind two ways by
 * default, so a bound view model also receives values that are written to the control.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Common.Controls
{ 
	public class PercentPicker : Entry
	{
		/// <summary>
		/// Defaults to 0 and is stored as an int, so fractional percentages cannot be held.
		/// </summary>
		public static readonly BindableProperty PercentProperty = BindableProperty.Create(
					propertyName: "PercentProperty",
					returnType: typeof(int),
					declaringType: typeof(PercentPicker),
					defaultValue: default(int),
					defaultBindingMode: BindingMode.TwoWay,
					validateValue: null,
					propertyChanged: null
	);
		/// <summary>
		/// Lower bound with a default of 0. Together with the MaxValue default of 100, the unbound
		/// range is 0 to 100.
		/// </summary>
		public static readonly BindableProperty MinValueProperty = BindableProperty.Create(
					propertyName: "MinValueProperty",
					returnType: typeof(int),
					declaringType: typeof(PercentPicker),
					defaultValue: default(int),
					defaultBindingMode: BindingMode.TwoWay,
					validateValue: null,
					propertyChanged: null
	);
		public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(
					propertyName: "MaxValueProperty",
					returnType: typeof(int),
					declaringType: typeof(PercentPicker),
					defaultValue: 100,
					defaultBindingMode: BindingMode.TwoWay,
					validateValue: null,
					propertyChanged: null
	);

		/// <summary>
		/// Sets right alignment and the shared control colours as local values. Attributes given in
		/// XAML are applied after construction and so replace them.
		/// </summary>
		public PercentPicker()
		{
			HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End;
			TextColor = Styles.ControlTextColor;
			BackgroundColor = Styles.ControlBackgroundColor;
		}

		public int Percent
		{
			get => (int)GetValue(PercentProperty);
			set => SetValue(PercentProperty, value);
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
		/// <summary>
		/// Flag that defaults to false. Like the other properties, it is read and written only
		/// through GetValue and SetValue.
		/// </summary>
		public static readonly BindableProperty IsMinValueShownAsDisabledProperty = BindableProperty.Create(
					propertyName: "IsMinValueShownAsDisabledProperty",
					returnType: typeof(bool),
					declaringType: typeof(PercentPicker),
					defaultValue: default(bool),
					defaultBindingMode: BindingMode.TwoWay,
					validateValue: null,
					propertyChanged: null
					);

		public bool IsMinValueShownAsDisabled
		{
			get => (bool)GetValue(IsMinValueShownAsDisabledProperty);
			set => SetValue(IsMinValueShownAsDisabledProperty, value);
		}

	}
}
