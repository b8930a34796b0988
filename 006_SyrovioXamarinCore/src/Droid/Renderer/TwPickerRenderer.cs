/*
 * Shows a TwPicker's TwValue as read-only text. A tap opens a dialog fragment, and a confirmed
 * choice is written to both the text and the element.
 */
using System.ComponentModel;

using Android.Widget;
using Android.Graphics;

using Android.Content;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Syrovio.Xamarin.Core.Controls;
using Syrovio.Xamarin.Core.Droid.Controls;
using Android.Support.V4.App;

namespace Syrovio.Xamarin.Core.Droid.Renderer
{
public class TwPickerRenderer: EntryRenderer
{
	protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
	{
		base.OnElementChanged(e);

		if (Control == null)
			return;

		// With no caret and no focus, a tap reaches the click handler instead of opening a
		// keyboard.
		Control.SetEms(4);
		Control.SetCursorVisible(false);
		Control.SetTextColor(Android.Graphics.Color.Black);
		Control.Focusable = false;
		Control.Click -= ControlOnClick;
		Control.Click += ControlOnClick;

		if (e.NewElement != null)
		{
			Control.Text = GetString(((TwPicker)Element).TwValue);
		}
	}

	protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		base.OnElementPropertyChanged(sender, e);

		if (e.PropertyName == TwPicker.TwValueProperty.PropertyName)
		{
			var value = ((TwPicker)sender).TwValue;
			Control.Text = GetString(value);
		}
	}

	async void ControlOnClick(object sender, System.EventArgs eventArgs)
	{
		var pickerCtrl = (TwPicker)Element;

		// The cast requires the host to be a FormsAppCompatActivity. The result pairs a confirm
		// flag with a step index.
		var result = await TwPickerDialogFragment.ShowAsync(((FormsAppCompatActivity)Context).SupportFragmentManager, pickerCtrl.TwValue, pickerCtrl.MinValue, pickerCtrl.MaxValue, pickerCtrl.Step);

		if (result.Item1)
		{
			// Converts the step index to a value, e.g. index 3 with step 100 and minimum 2700
			// gives 3000.
			var twValue = result.Item2 * pickerCtrl.Step + pickerCtrl.MinValue;
			Control.Text = GetString(twValue);
			((TwPicker)Element).TwValue = twValue;
		}
	}

	static string GetString(int twValue)
	{
		// Pads to width four, e.g. 300 gives " 300 K"; wider values are not cut.
		return $"{twValue,4} K";
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);

		if (Control != null)
		{
			Control.Click -= ControlOnClick;
		}
	}
}
}
