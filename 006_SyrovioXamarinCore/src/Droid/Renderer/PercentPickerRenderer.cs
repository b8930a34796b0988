/*
 * Shows a PercentPicker's Percent as read-only text. A tap opens a dialog fragment bounded by the
 * element's MinValue and MaxValue, and a confirmed value is written to the text and the element.
 */
using System.ComponentModel;

using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Syrovio.Xamarin.Core.Controls;
using Syrovio.Xamarin.Core.Droid.Controls;
using Android.Support.V4.App;

namespace Syrovio.Xamarin.Core.Droid.Renderer
{
public class PercentPickerRenderer : EntryRenderer
{
	protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
	{
		base.OnElementChanged(e);

		if (Control == null)
			return;

		// Four ems wide, with no caret and no focus, so a tap reaches ControlOnClick instead of
		// opening a keyboard.
		Control.SetEms(4);
		Control.SetCursorVisible(false);
		Control.SetTextColor(Android.Graphics.Color.Black);
		Control.Focusable = false;
		Control.Click -= ControlOnClick;
		Control.Click += ControlOnClick;

		if (e.NewElement != null)
		{
			Control.Text = GetString(((PercentPicker)Element).Percent);
		}
	}

	protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		base.OnElementPropertyChanged(sender, e);

		if (e.PropertyName == PercentPicker.PercentProperty.PropertyName)
		{
			var value = ((PercentPicker)sender).Percent;
			Control.Text = GetString(value);
		}
	}

	async void ControlOnClick(object sender, System.EventArgs eventArgs)
	{
		var pickerCtrl = (PercentPicker)Element;

		var result = await PercentPickerDialogFragment.ShowAsync(((FormsAppCompatActivity)Context).SupportFragmentManager, pickerCtrl.Percent, pickerCtrl.MinValue, pickerCtrl.MaxValue);

		// A result is applied only when its first item is true, and the second item is used as the
		// percent as it is, with no step mapping.
		if (result.Item1)
		{
			Control.Text = GetString(result.Item2);
			((PercentPicker)Element).Percent = result.Item2;
		}
	}

	static string GetString(int percent)
	{
		// Pads to width three, e.g. 5 gives "  5 %" and 100 gives "100 %".
		return $"{percent,3} %";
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
