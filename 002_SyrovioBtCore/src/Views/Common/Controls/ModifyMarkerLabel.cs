/*
 * Label that switches to red text on a translucent dark-red background while its bindable
 * IsModified flag is true, and returns to its earlier colours when the flag is false.
 */
using System.Drawing;
using Xamarin.Forms;

using XColor = Xamarin.Forms.Color;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
	public class ModifyMarkerLabel : Label
	{
		/// <summary>
		/// Binds one way from the source, and each change calls SetAsModified with the new value.
		/// </summary>
		public static readonly BindableProperty IsModifiedProperty = BindableProperty.Create(
			propertyName: "IsModified",
			returnType: typeof(bool),
			declaringType: typeof(ModifyMarkerLabel),
			defaultValue: true,
			defaultBindingMode: BindingMode.OneWay,
			validateValue: null,
			propertyChanged: (bindable, value, newValue) =>
			{
				(bindable as ModifyMarkerLabel)?.SetAsModified((bool)newValue);
			}
			);

		/// <summary>
		/// Colours captured in the constructor, before XAML or bindings set any properties, and
		/// restored whenever the flag turns false.
		/// </summary>
		private readonly XColor _orginalBackgroundColor;
		private readonly XColor _orginalColor; 

		public ModifyMarkerLabel():base()
		{
			_orginalColor = TextColor;
			_orginalBackgroundColor = BackgroundColor;
			SetAsModified(IsModified);
		}

		public bool IsModified
		{
			get => (bool)GetValue(IsModifiedProperty);
			set => SetValue(IsModifiedProperty, value);
		}

		private void SetAsModified(bool isModified)
		{
			TextColor = isModified ? XColor.Red : _orginalColor;
			BackgroundColor = isModified? XColor.FromRgba(0.5, 0, 0, 0.25) : _orginalBackgroundColor;
		}

	}

}
