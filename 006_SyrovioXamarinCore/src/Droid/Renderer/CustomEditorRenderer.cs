/*
 * Editor renderer that right-aligns text, keeps the caret steady when the bound text changes, and
 * makes the background transparent while the editor is disabled.
 */
using System.ComponentModel;

using Android.Graphics.Drawables;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Syrovio.Xamarin.Core.Droid.Renderer
{
public class CustomEditorRenderer : EditorRenderer
{
	/// <summary>
	/// Native background captured at creation so it can be restored when the editor is enabled
	/// again.
	/// </summary>
	Drawable _originalBackground;

	protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
	{
		base.OnElementChanged(e);

		if (Control != null)
		{
			if (_originalBackground == null)
				_originalBackground = Control.Background;
			Control.TextAlignment = Android.Views.TextAlignment.ViewEnd;
			Control.Gravity = Android.Views.GravityFlags.Right;
		}

		if (e.NewElement != null)
		{
			UpdateIsEnabled();
		}
	}

	protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// The caret, native text and bound text are read before the base call overwrites them.
		var selectionEnd = Control.SelectionEnd;
		var controlText = Control.Text;
		var oldText = Element.Text;
		base.OnElementPropertyChanged(sender, e);
		if (oldText == null) return;

		var lines = Control.LineCount;

		if (e.PropertyName == global::Xamarin.Forms.Entry.TextProperty.PropertyName)
		{
			if (selectionEnd > (Element.Text?.Length ?? 0))
			{
				selectionEnd = Element.Text?.Length ?? 0;
			}
			else if ((oldText.Length < controlText.Length) && (selectionEnd > 0))
			{
				// Moves the caret left by how far the native text ran ahead of the old bound text,
				// e.g. old "12", native "123" and caret 3 give caret 2.
				selectionEnd -= controlText.Length - oldText.Length;
			}

			Control.SetSelection(selectionEnd);
		}

		if (e.PropertyName == global::Xamarin.Forms.VisualElement.IsEnabledProperty.PropertyName)
			UpdateIsEnabled();
	}

	void UpdateIsEnabled()
	{
		var editor = Element;
		if (editor == null)
			return;

		if (!editor.IsEnabled)
		{
			Control.Background = new ColorDrawable(Android.Graphics.Color.Transparent);
		}
		else
		{
			Control.Background = _originalBackground;
		}
	}
}
}
