/*
 * End-aligns the selected text of every picker rendered through it, once its native control
 * exists.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Android.Views;
using Android.Widget;

namespace Syrovio.Xamarin.Core.Droid.Renderer
{
public class BindablePickerRenderer : PickerRenderer
{
	protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
	{
		base.OnElementChanged(e);

		if (Control != null)
		{
			Control.Gravity = GravityFlags.End;
		}
	}
}
}
