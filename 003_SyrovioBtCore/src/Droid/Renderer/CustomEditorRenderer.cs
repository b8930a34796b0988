/*
 * Renders a Forms Editor with right-aligned text and hides the native field background while the
 * editor is disabled. It also moves the caret sensibly when the text is changed from the element
 * side. The control's original background is saved when the control is attached, so it can be
 * restored when the editor is enabled again.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Color = Android.Graphics.Color;
using Math = System.Math;
using Xamarin.Forms.Platform.Android;

namespace Syrovio.Bt.Core.Droid.Renderer
{
    public class CustomEditorRenderer : EditorRenderer
    {
        private Drawable _originalBackground;

        public CustomEditorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                if (_originalBackground == null)
                    _originalBackground = Control.Background;
                Control.TextAlignment = Android.Views.TextAlignment.ViewEnd;
                Control.Gravity = GravityFlags.Right;
            }

            if (e.NewElement != null)
            {
                UpdateIsEnabled();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The caret position and the old native text are read before the base handler pushes
            // the new element text into the control. After that push, both would already reflect
            // the new text.
            var selectionStart = Control.SelectionEnd;
            var previousText = Control.Text;
            var newText = Element.Text;

            base.OnElementPropertyChanged(sender, e);
            if (newText == null)
                return;

            var totalNumberOfLines = Control.LineCount;
            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                // A caret past the end of the new text is clamped to the end. When the text got
                // shorter, the caret moves back by the number of removed characters. E.g. old
                // "12345" with the caret at 5 and new "123": 5 > 3, so the caret goes to 3. Old
                // "12345" with the caret at 4 and new "1234": 4 is not past the end, so it moves
                // to 4 - 1 = 3.
                if (selectionStart > Element.Text.Length)
                {
                    selectionStart = Element.Text.Length;
                }
                else if (newText.Length < previousText.Length && selectionStart > 0)
                {
                    selectionStart = Math.Max(0, selectionStart - (previousText.Length - newText.Length));
                }

                Control.SetSelection(selectionStart);
            }

            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
            {
                UpdateIsEnabled();
            }
        }

        private void UpdateIsEnabled()
        {
            var editor = Element;
            if (editor == null)
                return;

            if (!editor.IsEnabled)
            {
                // A transparent drawable replaces the field background, so a disabled editor shows
                // only its text.
                Control.Background = new ColorDrawable(Color.Transparent);
            }
            else
            {
                Control.Background = _originalBackground;
            }
        }
    }
}
