/*
 * Turns an Entry into a TwPicker field that shows TwValue as text and opens a picker dialog when
 * tapped. The field takes no focus and shows no cursor, so it cannot be typed into. The dialog
 * reports whether it was confirmed along with a count of steps. That count is converted back to a
 * value and written to both the text and the element.
 */
using Android.Content;
using Syrovio.Bt.Core.Droid.Controls;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Views.Common.Controls;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;

namespace Syrovio.Bt.Core.Droid.Renderer
{
    public class TwPickerRenderer : EntryRenderer
    {
        public TwPickerRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                return;
            }

            Control.SetEms(4);
            Control.SetCursorVisible(false);
            Control.SetTextColor(ColorExtensions.ToAndroid(Styles.ControlTextColor));

            // With focus disabled, a tap raises Click instead of bringing up the keyboard.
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
                var twValue = ((TwPicker)sender).TwValue;
                Control.Text = GetString(twValue);
            }
        }

        private async void ControlOnClick(object sender, EventArgs eventArgs)
        {
            var pickerCtrl = ((TwPicker)Element);
            var result = await TwPickerDialogFragment.ShowAsync(Context.GetFragmentManager(), pickerCtrl.TwValue, pickerCtrl.MinValue, pickerCtrl.MaxValue, pickerCtrl.Step);

            if (result.Item1)
            {
                // The dialog's second value counts steps from MinValue. E.g. 5 steps with Step 100
                // and MinValue 2700 gives 5 * 100 + 2700 = 3200.
                var newValue = result.Item2 * pickerCtrl.Step + pickerCtrl.MinValue;
                Control.Text = GetString(newValue);
                ((TwPicker)Element).TwValue = newValue;
            }
        }

        private static string GetString(int twValue)
        {
            // Right-aligns the value in a four-character field before the unit: 800 gives " 800 K"
            // and 2700 gives "2700 K". Longer values are not truncated.
            return string.Format("{0,4} K", twValue);
        }
    }
}
