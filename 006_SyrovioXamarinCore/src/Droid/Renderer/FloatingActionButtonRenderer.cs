/*
 * Renders the FloatingActionButton element as a support-library floating action button with a
 * fixed add icon, running the element's Command with a null parameter on each tap.
 */
using System;

using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

using Syrovio.Xamarin.Core.Controls;
using Android.Widget;
using Android.Content;
using Android.Views;
using Android.Support.V4.Content;

namespace Syrovio.Xamarin.Core.Droid.Renderer
{
public class FloatingActionButtonRenderer : global::Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<FloatingActionButton, Android.Support.Design.Widget.FloatingActionButton>
{
	protected override Android.Support.Design.Widget.FloatingActionButton CreateNativeControl()
	{
		var fab = new Android.Support.Design.Widget.FloatingActionButton(Context);
		fab.SetImageDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.ic_add_white));
		fab.Click += button_Click;
		return fab;
	}

	protected override void OnElementChanged(ElementChangedEventArgs<FloatingActionButton> e)
	{
		base.OnElementChanged(e);

		// No native control is made for a detached element, and an existing one is reused when a
		// new element arrives.
		if (e.NewElement == null)
		{
			return;
		}

		if (Control != null)
		{
			return;
		}

		SetNativeControl(CreateNativeControl());
	}

	void button_Click(object sender, EventArgs e)
	{
		Element?.Command?.Execute(null);
	}


	protected override void Dispose(bool disposing)
	{
		// The handler is removed before base disposal so the native button keeps no reference to
		// this renderer.
		if (Control != null)
		{
			Control.Click -= button_Click;
		}

		base.Dispose(disposing);
	}
}
}
