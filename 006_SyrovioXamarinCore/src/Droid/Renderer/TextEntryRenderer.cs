/*
 * Entry renderer that right-aligns text, keeps the caret steady when the bound text changes, and
 * sets the background from TextEntry.IsValid: transparent when valid, and the original background
 * tinted red when invalid.
 */
using System.ComponentModel;

using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Syrovio.Xamarin.Core.Controls;

namespace Syrovio.Xamarin.Core.Droid.Renderer
{
public class TextEntryRenderer: EntryRenderer
{
	/// <summary>
	/// Kept so the invalid state can reuse the native background and tint it.
	/// </summary>
	Drawable _originalBackground;

	protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
	{
		base.OnElementChanged(e);

		if (Control != null)
		{
			_originalBackground = Control.Background;
			Control.TextAlignment = Android.Views.TextAlignment.ViewEnd;
		}

		if (e.NewElement != null)
		{
			UpdateIsValid();
		}
	}

	protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		var selectionEnd = Control.SelectionEnd;
		Control.TextAlignment = Android.Views.TextAlignment.ViewEnd;
		var controlText = Control.Text;
		var oldText = Element.Text;
		base.OnElementPropertyChanged(sender, e);

		// Clamps the caret to the new length, or moves it left by how far the native text ran
		// ahead, e.g. old "ab", native "abc" and caret 3 give caret 2.
		if (e.PropertyName == global::Xamarin.Forms.Entry.TextProperty.PropertyName && Element.Text != null)
		{
			if (selectionEnd > Element.Text.Length)
			{
				selectionEnd = Element.Text.Length;
			}
			else if ((oldText.Length < controlText.Length) && (selectionEnd > 0))
			{
				selectionEnd -= controlText.Length - oldText.Length;
			}

			Control.SetSelection(selectionEnd);
		}

		if ( e.PropertyName == TextEntry.IsValidProperty.PropertyName)
			UpdateIsValid();
	}

	void UpdateIsValid()
	{
		var textEntry = Element as TextEntry;
		if (textEntry == null)
			return;

		if (textEntry.IsValid)
		{
			Control.Background = new ColorDrawable(Android.Graphics.Color.Transparent);
		}
		else
		{
			// Mutate gives this drawable its own state, so the red filter doesn't tint other views
			// that share the same background.
			Control.Background = _originalBackground.Mutate();
			Control.Background.SetColorFilter(Android.Graphics.Color.Red, PorterDuff.Mode.SrcIn);
		}
	}
}
}
