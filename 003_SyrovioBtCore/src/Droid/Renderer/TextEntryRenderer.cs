/*
 * Entry renderer that right-aligns text, keeps the cursor in a sensible place when Forms replaces
 * the text, and shows the validity of a TextEntry. A valid entry gets a transparent background,
 * while an invalid one reuses the native background captured at creation and tints it red.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Views.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TextAlignment = Android.Views.TextAlignment;


namespace Syrovio.Bt.Core.Droid.Renderer
{
    public class TextEntryRenderer : EntryRenderer
    {
        private Drawable _originalBackground;

        public TextEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                this._originalBackground = this.Control.Background;
                Control.TextAlignment = TextAlignment.ViewEnd;
            }
            if (e.NewElement != null)
            {
                this.UpdateIsValid();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Selection and both texts are read before the base call, which may push the new Forms
            // text into the control.
            var selectionEnd = Control.SelectionEnd;
            Control.TextAlignment = TextAlignment.ViewEnd;
            var androidString = Control.Text;
            var formsString = Element.Text;
            
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Entry.TextProperty.PropertyName 
                    && Element.Text != null)
            {
                // Example: native text "abcdef" with the cursor at 3 and new Forms text "abcd"
                // moves the cursor back by 2 to 1; a cursor past the new end goes to the end.
                if (selectionEnd > Element.Text.Length)
                {
                    selectionEnd = Element.Text.Length;
                }
                else if (formsString.Length < androidString.Length && selectionEnd > 0)
                {
                    selectionEnd -= androidString.Length - formsString.Length;
                }
                // Keeps the position between 0 and the new length before SetSelection.
                selectionEnd = Utils.Utils.Clamp(selectionEnd, 0, formsString.Length);
                Control.SetSelection(selectionEnd);
            }
            if (e.PropertyName == TextEntry.IsValidProperty.PropertyName)
            {
                this.UpdateIsValid();
            }
        }

        private void UpdateIsValid()
        {
            var entry = Element as TextEntry;
            if (entry == null)
            {
                return;
            }
            
            if (entry.IsValid)
            {
                Control.Background = new ColorDrawable(Android.Graphics.Color.Transparent);
            }
            else
            {
                // Mutate gives this view its own drawable state, so the red filter does not reach
                // other views sharing the same background.
                Control.Background = this._originalBackground.Mutate();
                Control.Background.SetColorFilter(Android.Graphics.Color.Red, PorterDuff.Mode.SrcIn);
            }
        }
    }
}
